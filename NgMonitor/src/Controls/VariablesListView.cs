/*
 * Builds a two-column grid view in the constructor, bound to the Name and VarType properties of
 * each item.
 */
using System.Windows.Controls;
using System.Windows.Data;

namespace NgMonitor.Controls
{
    /// <summary>
    /// Lists project variables with their name and type.
    /// </summary>
    public class VariablesListView : ListView
    {
        public VariablesListView()
        {
            GridView view = new GridView();
            // The bindings go by property name, so an item without these properties shows an empty
            // cell.
            view.Columns.Add(new GridViewColumn { Header = "Name", DisplayMemberBinding = new Binding("Name") });
            view.Columns.Add(new GridViewColumn { Header = "Type", DisplayMemberBinding = new Binding("VarType") });
            this.View = view;
        }
    }
}

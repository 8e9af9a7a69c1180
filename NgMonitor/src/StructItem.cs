/*
 * Wraps a PxDebugStructItem with a Selected flag for list binding. PropertyChanged is raised on
 * every assignment to Item or Selected, even when the value is unchanged.
 */
using System.ComponentModel;

using Velrazo.Debug.Data;

namespace NgMonitor
{
	public class StructItem : INotifyPropertyChanged
	{
		//--- DATA -------------------------------------------------
		protected PxDebugStructItem _item;
		protected bool _selected;
		//----------------------------------------------------------

		//--- PROPERTY ---------------------------------------------
		public PxDebugStructItem Item {
			get { return this._item; }
			// Only the constructor sets Item, and no handler can be attached yet at that point, so
			// the notification raised here reaches nobody.
			private set {
				this._item = value;
				this.OnPropertyChanged("Item");
			}
		}
		public bool Selected {
			get { return this._selected; }
			set {
				this._selected = value;
				this.OnPropertyChanged("Selected");
			}
		}
		//----------------------------------------------------------

		//--- PUBLIC METHODS ---------------------------------------
		public override string ToString() {
			// A wrapper built around a null item shows as "/" instead of throwing.
			if(this.Item == null)
				return "/";
			return this.Item.Name;
		}
		//----------------------------------------------------------

		//--- CONSTRUCTOR ------------------------------------------
		public StructItem(PxDebugStructItem it) {
			this.Item = it;
			// Selected is already false by default; like Item above, this assignment notifies
			// nobody.
			this.Selected = false;
		}

		public event PropertyChangedEventHandler PropertyChanged;
		protected void OnPropertyChanged(string name) {
			if(this.PropertyChanged != null)
				this.PropertyChanged(this, new PropertyChangedEventArgs(name));
		}
	}
}

/*
 * Base for the debugger's observable lists; adds nothing to ObservableCollection.
 */
using System.Collections.ObjectModel;

namespace Velrazo.Debug.Data
{
  public class PxDebugObservableCollection<T> : ObservableCollection<T>
  {
    public PxDebugObservableCollection()
      : base()
    {
    }
  }
}

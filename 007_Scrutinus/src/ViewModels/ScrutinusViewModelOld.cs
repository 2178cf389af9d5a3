/*
 * Abstract view model base: subclasses supply SaveData and CanSave, and call RaiseEvent to notify
 * bindings, which does nothing while no handler is attached.
 */
using System.ComponentModel;

namespace Scrutinus.ViewModels
{
  public abstract class ScrutinusViewModelOld : INotifyPropertyChanged
  {
    public abstract void SaveData();
    public abstract bool CanSave();

    #region INotifyPropertyChanged Members 
 
    public event PropertyChangedEventHandler PropertyChanged; 
    public void RaiseEvent(string property) 
    { 
      if (PropertyChanged != null) 
        PropertyChanged(this, new PropertyChangedEventArgs(property)); 
    } 
    #endregion
  }
}

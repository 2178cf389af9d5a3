using GalaSoft.MvvmLight;

namespace Scrutinus.ViewModel {
  /// <summary>
  /// Inherits change notification from MvvmLight's ViewModelBase; holds no state or commands yet.
  /// </summary>
  public class MainViewModel : ViewModelBase {
    public MainViewModel() {
    }
  }
}

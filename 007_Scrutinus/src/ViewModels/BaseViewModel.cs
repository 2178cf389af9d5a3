using DataModel.Models;
using GalaSoft.MvvmLight;

namespace Scrutinus.ViewModels
{
    /// <summary>
    /// Each view model opens its own ScrutinusContext, unless a derived constructor assigns tl as
    /// DefineHeatViewModel does.
    /// </summary>
    public abstract class BaseViewModel : ViewModelBase
    {
        protected ScrutinusContext tl = new ScrutinusContext();

        public BaseViewModel()
        {
            DoRaiseEvents = true;
        }

        /// <summary>
        /// When false, some handlers skip their property-change notifications.
        /// </summary>
        public bool DoRaiseEvents { get; set; }

        public virtual bool IsVisible { get; set; }

        public virtual void SaveData()
        {
            tl.SaveChanges();
        }

        public abstract bool Validate();
    }
}

using DataModel.Models;
using GalaSoft.MvvmLight;

namespace Scrutinus.ViewModels
{
    /// <summary>
    /// Each view model opens its own ScrutinusContext, unless a derived constructor assigns context as
    /// DefineHeatViewModel does.
    /// </summary>
    public abstract class BaseViewModel : ViewModelBase
    {
        protected ScrutinusContext context = new ScrutinusContext();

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
            context.SaveChanges();
        }

        public abstract bool Validate();
    }
}

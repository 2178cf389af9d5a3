/*
 * A three-value holder whose items can be replaced after construction; each setter raises a
 * property change through the MvvmLight ViewModelBase so bindings to Item1, Item2 or Item3 update.
 */
using GalaSoft.MvvmLight;

namespace Scrutinus.ViewModels
{
    public class WriteableTuple<T1, T2, T3> : ViewModelBase
    {
        /// <summary>
        /// The constructor goes through the setters, so each item raises one notification while
        /// nothing is bound yet.
        /// </summary>
        public WriteableTuple(T1 item1, T2 item2, T3 item3)
        {
            Item1 = item1;
            Item2 = item2;
            Item3 = item3;
        }

        private T1 item1;
        public T1 Item1
        {
            get
            {
                return item1;
            }
            set
            {
                item1 = value; RaisePropertyChanged(() => Item1);
            }
        }
        
        private T2 item2;
        public T2 Item2
        {
            get { return item2; }
            set
            {
                item2 = value; 
                RaisePropertyChanged(() => Item2);
            }
        }

        private T3 item3;
        public T3 Item3
        {
            get
            {
                return item3;
            }
            set
            {
                item3 = value;
                RaisePropertyChanged(() => Item3);
            }
        }
    }
}

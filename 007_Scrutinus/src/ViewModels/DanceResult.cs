/*
 * Holds one participant's place and sum in one dance, keyed by DanceId and ParticipantId.
 */
using System.ComponentModel;

namespace Scrutinus.ViewModels
{
    public class DanceResult : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaiseEvent(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        private double _place;

        public int DanceId { get; set; }
        public int ParticipantId { get; set; }

        /// <summary>
        /// Only this property raises PropertyChanged. Bindings to Sum or the ids do not refresh
        /// when those values are set.
        /// </summary>
        public double Place
        {
            get
            {
                return _place;
            }
            set
            {
                _place = value;
                RaiseEvent("Place");
            }
        }
        public double Sum { get; set; }
    }
}

/*
 * Holds a couple's total and place range and raises change notifications for them. Place is
 * derived from PlaceFrom and PlaceTo, so setting either end also notifies Place.
 */
using System.ComponentModel;
using DataModel.Models;

namespace Scrutinus.ViewModels
{
    /// <summary>
    /// A couple's total over all dances of a round and the places it gives (e.g. "2-3" for a tie).
    /// </summary>
    public class TotalViewModel : INotifyPropertyChanged
    {
        private double total;
        private int placeFrom;
        private int placeTo;

        public event PropertyChangedEventHandler PropertyChanged;

        public Participant Participant { get; set; }

        public double Total
        {
            get { return total; }
            set { total = value; OnPropertyChanged(nameof(Total)); }
        }

        public int PlaceFrom
        {
            get { return placeFrom; }
            // Place has no setter of its own and is only refreshed through these notifications.
            set { placeFrom = value; OnPropertyChanged(nameof(PlaceFrom)); OnPropertyChanged(nameof(Place)); }
        }

        public int PlaceTo
        {
            get { return placeTo; }
            set { placeTo = value; OnPropertyChanged(nameof(PlaceTo)); OnPropertyChanged(nameof(Place)); }
        }

        public string Place
        {
            // PlaceFrom 2 and PlaceTo 3 give "2-3". Equal ends give a single number, and two unset
            // ends give "0".
            get { return PlaceFrom == PlaceTo ? PlaceFrom.ToString() : PlaceFrom + "-" + PlaceTo; }
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

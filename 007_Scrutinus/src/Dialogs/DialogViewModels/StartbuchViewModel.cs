/*
 * Holds every field of a start book, plus the classes to choose from, as a plain settable
 * property. None of the properties raise PropertyChanged, so a bound view does not see values
 * changed in code after binding. AvailableClasses fills the choices for Class and NextClass.
 */
using System.Collections.Generic;
using DataModel.Models;
using GalaSoft.MvvmLight;

namespace Scrutinus.Dialogs.DialogViewModels
{
    /// <summary>
    /// An editable copy of a couple's start book ("Startbuch"), so that changes can be cancelled.
    /// </summary>
    public class StartbuchViewModel : ViewModelBase
    {
        public int Id { get; set; }

        public Couple Couple { get; set; }

        public Section Section { get; set; }

        public AgeGroup AgeGroup { get; set; }

        public Class Class { get; set; }

        public Class NextClass { get; set; }

        public int OriginalPoints { get; set; }

        public int OriginalPlacings { get; set; }

        public int TargetPoints { get; set; }

        public int TargetPlacings { get; set; }

        public int MinimumPoints { get; set; }

        public int PlacingsUpto { get; set; }

        public bool PrintLaufzettel { get; set; }

        public List<Class> AvailableClasses { get; set; }
    }
}

/*
 * The constructor copies each start book into a StartbuchViewModel, and the dialog edits only
 * these copies. Save copies Class, OriginalPoints and OriginalPlacings back onto the book with the
 * same Id and saves the context. Section, AgeGroup and Couple are shown but never written back.
 * Cancel closes without touching the books.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using DataModel.Models;
using Scrutinus;
using Scrutinus.Dialogs.DialogViewModels;

namespace CheckIn.View
{
    /// <summary>
    /// Edits the start books of a couple on copies; Save writes them back through the context.
    /// </summary>
    public partial class EditStartbuchDialog
    {
        private readonly ScrutinusContext context;

        public EditStartbuchDialog(ScrutinusContext context, Couple couple)
        {
            this.context = context;
            Couple = couple;
            // Loaded once, so every row offers its class from the same list.
            var classes = context.Classes.ToList();
            Startbucher = couple.Startbooks.Select(b => new StartbuchViewModel
            {
                Id = b.Id,
                Couple = b.Couple,
                Section = b.Section,
                AgeGroup = b.AgeGroup,
                Class = b.Class,
                OriginalPoints = b.OriginalPoints,
                OriginalPlacings = b.OriginalPlacings,
                AvailableClasses = classes
            }).ToList();
            // Both properties are set before DataContext because they raise no change
            // notification, and bindings made earlier would not see them.
            InitializeComponent();
            DataContext = this;
        }

        public Couple Couple { get; private set; }

        public List<StartbuchViewModel> Startbucher { get; private set; }

        private void Save_OnClick(object sender, RoutedEventArgs e)
        {
            foreach (var startbuch in Startbucher)
            {
                // Single throws when no book has this Id. The rows come from this same collection,
                // so one matches unless it changed while the dialog was open.
                var target = Couple.Startbooks.Single(b => b.Id == startbuch.Id);
                target.Class = startbuch.Class;
                target.OriginalPoints = startbuch.OriginalPoints;
                target.OriginalPlacings = startbuch.OriginalPlacings;
            }

            // Saves everything the passed-in context tracks, not only these books.
            context.SaveChanges();
            MainWindow.MainWindowHandle.CloseDialog();
        }

        private void Cancel_OnClick(object sender, RoutedEventArgs e)
        {
            MainWindow.MainWindowHandle.CloseDialog();
        }
    }
}

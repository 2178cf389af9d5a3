/*
 * Asks for the first start number and one of six sort orders for numbering couples. The dialog
 * only records the choice in FirstStartNumber and SortOrder, and Result tells the caller whether
 * OK closed it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Scrutinus.Dialogs
{
    /// <summary>
    /// The order in which start numbers are handed out.
    /// </summary>
    public enum SortOrders
    {
        FirstNameMan,
        LastNameMan,
        FirstNameWoman,
        LastNameWoman,
        Club,
        None
    }

    public class SortOrderItem
    {
        public SortOrders SortOrder { get; set; }

        public string Display { get; set; }
    }

    /// <summary>
    /// Asks for the first start number and the order of the couples; the caller numbers them when
    /// the dialog closes with Result set.
    /// </summary>
    public partial class SetStartNumberDialog
    {
        public SetStartNumberDialog()
        {
            // List order is display order, so None ("As listed") comes first and is the default
            // picked below. The Dialogs. prefix is needed because the SortOrders property hides
            // the enum's name inside this class.
            SortOrders = new List<SortOrderItem>
            {
                new SortOrderItem { SortOrder = Dialogs.SortOrders.None, Display = "As listed" },
                new SortOrderItem { SortOrder = Dialogs.SortOrders.LastNameMan, Display = "Last name of the man" },
                new SortOrderItem { SortOrder = Dialogs.SortOrders.FirstNameMan, Display = "First name of the man" },
                new SortOrderItem { SortOrder = Dialogs.SortOrders.LastNameWoman, Display = "Last name of the woman" },
                new SortOrderItem { SortOrder = Dialogs.SortOrders.FirstNameWoman, Display = "First name of the woman" },
                new SortOrderItem { SortOrder = Dialogs.SortOrders.Club, Display = "Club" }
            };
            SortOrder = SortOrders.First();
            // Numbering starts at 1 unless the user enters another value.
            FirstStartNumber = 1;
            InitializeComponent();
            DataContext = this;
        }

        public int FirstStartNumber { get; set; }

        public List<SortOrderItem> SortOrders { get; private set; }

        public SortOrderItem SortOrder { get; set; }

        /// <summary>
        /// Stays false when Cancel closes the dialog, so the caller renumbers nothing.
        /// </summary>
        public bool Result { get; private set; }

        private void Ok_OnClick(object sender, RoutedEventArgs e)
        {
            Result = true;
            MainWindow.MainWindowHandle.CloseDialog();
        }

        private void Cancel_OnClick(object sender, RoutedEventArgs e)
        {
            MainWindow.MainWindowHandle.CloseDialog();
        }
    }
}

/*
 * Child window for editing one couple. Save calls SaveChanges on the context it was given and
 * closes. Cancel hands the couple to the context's Refresh and closes. The context is passed in
 * rather than created here, so both act on the caller's context.
 */
using System.Windows.Input;
using DataModel.Models;
using GalaSoft.MvvmLight.Command;
using MahApps.Metro.SimpleChildWindow;

namespace Scrutinus.Dialogs
{
    /// <summary>
    /// Interaction logic for EditCoupleDialog.xaml
    /// </summary>
    public partial class EditCoupleDialog : ChildWindow
    {
        private readonly ScrutinusContext context;
        #region Properties
        public Couple Couple { get; set; }

        public ICommand SaveCommand { get; set; }
        public ICommand CancelCommand { get; set; }
        #endregion

        #region Construction

        public EditCoupleDialog(Couple couple, ScrutinusContext context)
        {
            // These plain properties raise no change notification, so they are assigned before
            // InitializeComponent, where bindings may first read them.
            CancelCommand = new RelayCommand(Cancel, false);
            SaveCommand = new RelayCommand(Save, false);
            this.context = context;
            Couple = couple;
            InitializeComponent();
        }
        #endregion

        #region Methods

        private void Save()
        {
            context.SaveChanges();
            Close();
        }

        private void Cancel()
        {
            context.Refresh(Couple);
            Close();
        }
        #endregion
    }
}

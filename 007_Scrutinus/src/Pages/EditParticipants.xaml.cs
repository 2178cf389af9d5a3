/*
 * Lets the user edit existing couples: the constructor takes its view model from the DataContext
 * and attaches a change handler, which OnNextInternal detaches again; leaving is always allowed,
 * moving next never is.
 */
using MahApps.Metro.Controls.Dialogs;
using NLog;
using Scrutinus.Properties;
using Scrutinus.ViewModels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Scrutinus.Pages
{
    /// <summary>
    /// Page, um vorhandene Paare zu editieren.
    /// </summary>
    public partial class EditParticipants : ScrutinusPage
    {
        private readonly System.ComponentModel.PropertyChangedEventHandler viewModelChangedEventHandler;
        private readonly EditParticipantsViewModel viewModel;

        public EditParticipants(int competitionId, int roundId) : base(competitionId, roundId, false)
        {
            InitializeComponent();
            // Bound numbers and dates are formatted using the current thread's culture.
            this.Language = XmlLanguage.GetLanguage(System.Threading.Thread.CurrentThread.CurrentCulture.Name);

            // Mappen des viewmodels
            viewModel = DataContext as EditParticipantsViewModel;
            // Throws if DataContext is not an EditParticipantsViewModel, because the cast above
            // then yields null.
            viewModel.PropertyChanged += viewModelChangedEventHandler;
        }

        /// <summary>
        /// Left empty because the view model is read from DataContext in the constructor.
        /// </summary>
        protected override void SetViewModel()
        {
        }

        public override bool AllowToLeave()
        {
            return true;
        }

        public override bool CanMoveNext()
        {
            return false;
        }

        protected override void OnNextInternal()
        {
            viewModel.PropertyChanged -= viewModelChangedEventHandler;
        }
    }
}

using System;
using System.Linq;
using System.Security.Policy;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DataModel.Models;
using Helpers;
using Scrutinus.ViewModels;

namespace Scrutinus.Pages
{
    /// <summary>
    /// Basis Klasse für alle Seiten die über PageFrame (in WFTT) angezeigt werden
    /// </summary>
    public abstract class ScrutinusPage : Page, IDisposable
    {
        /// <summary>
        /// Some pages do not need the current Round, like when editing
        /// Be warned when using this constructor - Page must not use CurrentRound!
        /// </summary>
        public ScrutinusPage()
        {
            context = new ScrutinusContext();
            ShowsNavigationUI = false;
        }

        /// <summary>
        /// allow implicit overriding of next button
        /// </summary>
        /// <returns>false if the current page is not allowed to move to the next page</returns>
        public abstract bool AllowToLeave();

        public abstract bool CanMoveNext();

        /// <summary>
        /// do all the work needed when leaving the page - mostly filling back the data to data model
        /// </summary>
        protected abstract void OnNextInternal();

        public Competition Competition
        {
            get
            {
                // A null result is not cached, so a missing competition is queried again on every
                // access.
                if (competition == null)
                {
                    competition = GetCompetition();
                }

                return competition;
            }
        }

        protected abstract void SetViewModel();

        #region IDisposable Support

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        protected virtual void Dispose(bool disposing)
        {
            // The cached entities belong to the disposed context, so they are cleared with it.
            if (disposing && context != null)
            {
                context.Dispose();
                context = null;
                competition = null;
                round = null;
            }
        }

        protected ScrutinusPage(int competitionId, int roundId, bool doNotCallSetViewModel=false)
        {
            this.competitionId = competitionId;
            currentRoundId = roundId;
            context = new ScrutinusContext();

            // This runs inside the base constructor, before the derived constructor body. The ids
            // and context are assigned first so the override can use them. Pass true when it needs
            // fields the derived constructor sets.
            if (!doNotCallSetViewModel)
                SetViewModel();
        }

        protected Competition GetCompetition()
        {
            return context?.Competitions.SingleOrDefault(c => c.Id == competitionId);
        }

        protected Round GetCurrentRound()
        {
            return context.Rounds.SingleOrDefault(r => r.Id == currentRoundId);
        }

        public Round CurrentRound
        {
            get
            {
                return round ?? (round = GetCurrentRound());
            }
        }
        public bool IsPageVisible
        {
            get { return isVisible; }
            set
            {
                // The value is stored even without a view model. A view model assigned later does
                // not receive it here.
                isVisible = value;
                if (ViewModel != null)
                {
                    ViewModel.IsVisible = value;
                }
            }
        }

        protected virtual BaseViewModel ViewModel { get; set; }

        /// <summary>
        /// allow child pages to overwrite the frame alignment
        /// </summary>
        public virtual VerticalAlignment FrameVerticalContentAllignment
        {
            get { return VerticalAlignment.Stretch; }
        }

        /// <summary>
        /// allowing child classes to do custom unwinding - e.g. deleting not touched couples
        /// </summary>
        public virtual void OnLeft()
        {
        }

        /// <summary>
        /// Stores the page's data; false when another workstation changed the competition's state
        /// meanwhile (network mode), and nothing is stored.
        /// </summary>
        public bool OnNext()
        {
            if (context != null && Competition != null && MainWindow.IsInNetworkMode)
            {
                // A separate short-lived context reads the current row, because the page's own
                // context could return its cached, possibly stale competition. Single throws if
                // the competition was removed.
                using (ScrutinusContext scrutinusContext = new ScrutinusContext())
                {
                    // read the competition data
                    Competition competitionDb =
                        scrutinusContext.Competitions.Single(c => c.Id == Competition.Id);

                    // did somebody get in between?
                    if (competitionDb.State != Competition.State)
                    {
                        // Another workstation changed the state, so the page stays put.
                        // OnNextInternal is skipped, and the context and cached entities are kept.
                        return false;
                    }
                }
            }

            OnNextInternal();
            // The context is closed; afterwards Competition returns null, since GetCompetition
            // tolerates a null context.
            context?.Dispose();
            context = null;
            competition = null;
            round = null;
            return true;
        }

        protected int competitionId;
        protected ScrutinusContext context;
        protected int currentRoundId;
        private Competition competition;
        private Round round;
        private bool isVisible;
    }
}

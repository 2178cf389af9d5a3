/*
 * A ScrutinusPage built with base arguments 0, 0 and false whose overrides set no view model,
 * always allow leaving and moving on, and do nothing when moving next.
 */
using System.Windows.Controls;
using Scrutinus.Pages;

namespace Scrutinus.Dialogs
{
    /// <summary>
    /// Interaction logic for DefineResultService.xaml
    /// </summary>
    public partial class DefineResultService : ScrutinusPage
    {
        public DefineResultService() : base(0, 0, false) 
        {
            InitializeComponent();
        }

        protected override void SetViewModel()
        {
            return;
        }

        public override bool AllowToLeave()
        {
            return true;
        }

        public override bool CanMoveNext()
        {
            return true;
        }

        protected override void OnNextInternal()
        {
            return;
        }
    }
}

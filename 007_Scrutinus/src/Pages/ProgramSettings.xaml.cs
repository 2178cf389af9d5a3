/*
 * Hosts a settings hub page made of commands, each of which opens a dialog, a child window or a
 * page. The constructor creates all of the commands and then makes the page its own DataContext,
 * so the XAML binds straight to the command properties and to ProgramVersion. The tablet server
 * command and the SQL Server wizard command can run only when the matching flag on
 * MainWindow.License is set. The page has no view model and no next step.
 */
using Scrutinus.Dialogs;
using Scrutinus.Dialogs.SettingsDialogs;
using Scrutinus.Localization;
using GalaSoft.MvvmLight.Command;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Input;
using DataModel.Model.Settings;
using Settings = Scrutinus.Dialogs.SettingsDialogs.ProgramSettings;

namespace Scrutinus.Pages
{
	/// <summary>
	/// Interaction logic for ProgramSettings.xaml
	/// </summary>
	[SuppressMessage("Microsoft.Usage", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable", Justification = "<Ausstehend>")]
	public partial class ProgramSettings
	{
		#region Constructors

		/// <summary>
		/// Not tied to any competition or round, hence the zero ids.
		/// </summary>
		public ProgramSettings() : base(0, 0, false)
		{
			InitializeComponent();
			ShowEjudgeSettingsCommand = new RelayCommand(ShowEjudgeSettings);
			ShowProgramSettingsCommand = new RelayCommand(ShowProgramSettings);
			ShowDefineCollectedReportsCommand = new RelayCommand(ShowDefineCollectedReports);
			ShowWinnerCertificateDesignerCommand = new RelayCommand(ShowWinnerCertificateDesigner);
			ShowAboutCommand = new RelayCommand(ShowAbout);
			// The license flag is checked each time the command's ability to run is re-evaluated,
			// not only once here.
			ShowNancyControlCommand = new RelayCommand(ShowNancyControl, () => MainWindow.License.TabletServer);
			SqlServerWizardCommand = new RelayCommand(SqlServerWizard, () => MainWindow.License.SQLServer);
			ShowPrintManagerCommand = new RelayCommand(ShowPrintManager);
			// Set after the commands exist, so the bindings find them populated.
			DataContext = this;
		}

		#endregion

		#region Properties

		public string ProgramVersion
		{
			get
			{
				// Takes the file version attribute of the running assembly. If none is present, a
				// fixed fallback string is returned.
				System.Collections.Generic.IEnumerable<AssemblyFileVersionAttribute> attributes =
					Assembly.GetExecutingAssembly().GetCustomAttributes(false).Where(t => t is AssemblyFileVersionAttribute).Cast<AssemblyFileVersionAttribute>();
				if (attributes.Any())
				{
					return attributes.First().Version;
				}

				return "#1.2.0";
			}
		}

		public ICommand ShowAboutCommand { get; set; }

		public ICommand ShowDefineCollectedReportsCommand { get; set; }

		public ICommand ShowEjudgeSettingsCommand { get; set; }

		public ICommand ShowNancyControlCommand { get; set; }

		public ICommand ShowProgramSettingsCommand { get; set; }

		public ICommand ShowWinnerCertificateDesignerCommand { get; set; }

		public ICommand SqlServerWizardCommand { get; set; }

		public ICommand ShowPrintManagerCommand { get; set; }

		#endregion

		#region Methods: public Methods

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
		}

		protected override void SetViewModel()
		{
		}

		private void ShowAbout()
		{
			AboutDialog dialog = new AboutDialog();
			MainWindow.MainWindowHandle.ShowDialog(dialog);
		}

		private void ShowDefineCollectedReports()
		{
			DefineResultService dialog = new DefineResultService();
			MainWindow.MainWindowHandle.ShowDialog(dialog);
		}

		private void ShowEjudgeSettings()
		{
			eJudgeSettings dialog = new eJudgeSettings();
			MainWindow.MainWindowHandle.ShowDialog(dialog);
		}

		private void ShowNancyControl()
		{
			NancyControl dialog = new NancyControl();
			MainWindow.MainWindowHandle.ShowDialog(dialog);
		}

		private void ShowProgramSettings()
		{
			Settings dialog = new Settings();
			MainWindow.MainWindowHandle.ShowDialog(dialog);
		}

		private void ShowWinnerCertificateDesigner()
		{
			DesignWinnerCertificate dialog = new DesignWinnerCertificate();
			// The certificate designer replaces the active page rather than opening as a modal
			// dialog.
			MainWindow.MainWindowHandle.SetActivePage(dialog);
		}

		private void SqlServerWizard()
		{
			SqlServerWizardDialog dialog = new SqlServerWizardDialog();
			MainWindow.MainWindowHandle.ShowDialog(dialog);
		}

		private void ShowPrintManager()
		{
			PrintManager dialog = new PrintManager();
			// Opened as a child window with a localized title.
			MainWindow.MainWindowHandle.ShowChildWindow(dialog, LocalizationService.Resolve<string>(() => Text.PrintManager));
		}
		#endregion
	}
}

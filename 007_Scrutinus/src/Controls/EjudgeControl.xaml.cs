/*
 * Manages the electronic judging devices of one round in a WPF control. Setting either dependency
 * property, the round or the database context, rebuilds the Devices list when that round has
 * eJudge enabled; a new round only does so while the control is visible. The bound commands either
 * pass the current round to ScrutinusCommunicationHandler or open a child dialog. Each dialog's
 * close command hands the dialog back to a method that checks its result before acting. Changes
 * are kept by calling SaveChanges on the bound context, and LogCompleteMarking writes a JSON copy
 * of a finished marking into the configured log folder.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CsQuery.ExtensionMethods.Internal;
using DataModel.Models;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using MobileControlLib;
using MobileControlLib.EjudgeMessages;
using MobileControlLib.Helper;
using Newtonsoft.Json;
using NLog;
using Scrutinus.Dialogs;
using Scrutinus.Dialogs.EjudgeDialogs;
using mobileControl.Helper;
using Scrutinus.Properties;

namespace Scrutinus.Controls
{
    /// <summary>
    ///     Interaction logic for EjudgeControl.xaml
    /// </summary>
    public partial class EjudgeControl : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Every set calls RoundChanged, which may rebuild Devices and always raises a change
        /// notice for EjudgeEnabled, because that property reads its value from the round.
        /// </summary>
        public static readonly DependencyProperty RoundToJudgeProperty =
            DependencyProperty.Register("RoundToJudge", typeof (Round), typeof (EjudgeControl),
                new FrameworkPropertyMetadata(RoundChanged));

        /// <summary>
        /// Every set calls ContextChanged, which rebuilds Devices for an enabled round whether or
        /// not the control is visible.
        /// </summary>
        public static readonly DependencyProperty ScrutinusContextProperty =
            DependencyProperty.Register("ScrutinusContext", typeof (ScrutinusContext), typeof (EjudgeControl),
                new FrameworkPropertyMetadata(ContextChanged));

        /// <summary>
        ///     Konstruktor
        /// </summary>
        public EjudgeControl()
        {
            // The collection is created before the property callbacks or XAML bindings can reach
            // it, and it is refilled in place afterwards, since the Devices property raises no
            // change notice.
            Devices = new ObservableCollection<EjudgeData>();
            // The commands raise no change notice, so they are assigned before the buttons bind
            // to them.
            SendDataCommand = new RelayCommand(SendData);
            OpenJudgeDetailsCommand = new RelayCommand(ShowJudgeDetails);
            RequestDataFromDevicesCommand = new RelayCommand(RequestResults);
            ClearDevicesCommand = new RelayCommand(SendClear);
            ShutdownCommand = new RelayCommand(Shutdown);
            SetHeatCommand = new RelayCommand(SetHeat);
            ChangeNumberOfMarksCommand = new RelayCommand(SetMarks);
            RecoverMarkingCommand = new RelayCommand(RecoverMarkingFromLog);
            InitializeComponent();
            // The default messenger delivers every NewDeviceMessage to OnNewDevice, which attaches
            // the device to the entry with the same DeviceId.
            Messenger.Default.Register<NewDeviceMessage>(this, OnNewDevice);
        }

        #region Properties  ******************************************

        public Round RoundToJudge
        {
            get { return (Round) GetValue(RoundToJudgeProperty); }
            set { SetValue(RoundToJudgeProperty, value); }
        }

        public ScrutinusContext ScrutinusContext
        {
            get { return (ScrutinusContext) GetValue(ScrutinusContextProperty); }
            set { SetValue(ScrutinusContextProperty, value); }
        }


        /// <summary>
        /// Reads false when no round is set. The setter expects both RoundToJudge and
        /// ScrutinusContext to be set: it writes the flag to the round, rebuilds the list when the
        /// flag is true, saves, and then notifies.
        /// </summary>
        public bool EjudgeEnabled
        {
            get
            {
                if (RoundToJudge == null)
                {
                    return false;
                }
                return RoundToJudge.EjudgeEnabled;
            }
            set
            {
                RoundToJudge.EjudgeEnabled = value;
                EjudgeEnabledChanged();
                ScrutinusContext.SaveChanges();
                RaisePropertyChanged("EjudgeEnabled");
            }
        }


        public ObservableCollection<EjudgeData> Devices { get; set; }


        /// <summary>
        /// Raises no change notice, so it only carries the selection from the UI; ShowJudgeDetails
        /// checks it for null.
        /// </summary>
        public EjudgeData SelectedDevice { get; set; }

        #endregion

        #region Commands*********************************************

        public ICommand SendDataCommand { get; set; }
        public ICommand SetHeatCommand { get; set; }
        public ICommand RequestDataFromDevicesCommand { get; set; }
        public ICommand OpenJudgeDetailsCommand { get; set; }
        public ICommand ChangeNumberOfMarksCommand { get; set; }
        public ICommand ClearDevicesCommand { get; set; }
        public ICommand RecoverMarkingCommand { get; set; }
        public ICommand ShutdownCommand { get; set; }

        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        ///     Writes the completely marked heat to a file. Used as backup, as long as there is no communication
        ///     to ensure all markings are written to the database.
        /// </summary>
        /// <param name="message"></param>
        public static void LogCompleteMarking(CompleteMarkingMessage message)
        {
            // Serialization runs outside the try block, so an error here reaches the caller; only
            // the file steps below are caught and logged.
            var serializedObject = JsonConvert.SerializeObject(message);
            try
            {
                // When the folder does not exist, nothing is written and nothing is logged.
                if (Directory.Exists(Settings.Default.EJudgeLogPath))
                {
                    // This gives the full folder path with exactly one trailing separator, for
                    // example C:\logs becomes C:\logs\, so the prefix test below cannot match a
                    // sibling folder such as C:\logs2.
                    var logDirectory = Path.GetFullPath(Settings.Default.EJudgeLogPath)
                        .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) +
                                       Path.DirectorySeparatorChar;
                    // The name is built from the message, for example RoundCode R1 and Sender J3
                    // give R1_J3.json. A later marking from the same round and sender overwrites
                    // the file, and GetFullPath resolves any ..\ parts coming from those values.
                    var filePath =
                        Path.GetFullPath(Path.Combine(logDirectory,
                            message.RoundCode + "_" + message.Sender + ".json"));

                    // A resolved path that leaves the log folder is logged and skipped. The
                    // comparison ignores case, so C:\Logs\ and c:\logs\ count as the same folder.
                    if (!filePath.StartsWith(logDirectory, StringComparison.OrdinalIgnoreCase))
                    {
                        LogManager.GetCurrentClassLogger()
                            .Log(NLog.LogLevel.Error, "Marking log file name is not within the log folder: " + filePath);
                        return;
                    }

                    File.WriteAllText(filePath, serializedObject);
                }
            }
            catch (Exception exception)
            {
                // The error is only logged, so the caller goes on as if the backup had been
                // written.
                LogManager.GetCurrentClassLogger().Log(NLog.LogLevel.Error, exception, exception.Message);
            }
        }

        /// <summary>
        ///     Called when <see cref="RoundToJudgeProperty" /> is changed
        /// </summary>
        /// <param name="dependencyObject"></param>
        /// <param name="dependencyPropertyChangedEventArgs"></param>
        private static void RoundChanged(DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var ejudgeControl = dependencyObject as EjudgeControl;
            if (ejudgeControl == null) return;
            // A hidden control does not rebuild its list when the round changes; it needs the
            // context and an enabled round as well.
            if (ejudgeControl.IsVisible && ejudgeControl.ScrutinusContext != null && ejudgeControl.RoundToJudge != null &&
                ejudgeControl.RoundToJudge.EjudgeEnabled)
            {
                ejudgeControl.FillEjudgeList();
            }
            // Raised in every case, because the EjudgeEnabled getter depends on which round is
            // set.
            ejudgeControl.RaisePropertyChanged("EjudgeEnabled");
        }

        /// <summary>
        ///     Called when <see cref="ScrutinusContextProperty" /> is changed.
        /// </summary>
        /// <param name="dependencyObject"></param>
        /// <param name="dependencyPropertyChangedEventArgs"></param>
        private static void ContextChanged(DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var ejudgeControl = dependencyObject as EjudgeControl;
            if (ejudgeControl.ScrutinusContext != null && ejudgeControl.RoundToJudge != null &&
                ejudgeControl.RoundToJudge.EjudgeEnabled)
            {
                ejudgeControl.FillEjudgeList();
            }

            ejudgeControl.RaisePropertyChanged("EjudgeEnabled");
        }


        /// <summary>
        ///     Open's a dialog with details for the selected <see cref="SelectedDevice" />
        /// </summary>
        private void ShowJudgeDetails()
        {
            // Without a selected device the user gets a message and no dialog opens.
            if (SelectedDevice == null)
            {
                MainWindow.MainWindowHandle.ShowMessageAsync(
                    Localization.LocalizationService.Resolve(() => Localization.Text.SelectJudgeMessage),
                    Localization.LocalizationService.Resolve(() => Localization.Text.SelectJudgeCaption));
                return;
            }
            var detailDialog = new EJudgeDetailsDialog(ScrutinusContext, SelectedDevice);
            // The dialog is passed as its own close-command parameter. On closing,
            // JudgeDetailsClosed saves the shared context whatever the dialog's result, which
            // keeps any edits made to the selected data.
            detailDialog.CloseButtonCommand =
                new RelayCommand<EJudgeDetailsDialog>(JudgeDetailsClosed);
            detailDialog.CloseButtonCommandParameter = detailDialog;
            MainWindow.MainWindowHandle.ShowChildWindow(detailDialog);
        }

        private void RecoverMarkingFromLog()
        {
            // On closing, the dialog is passed to InternalRecoverMarkingsFromLog, which sends on
            // the messages chosen in it.
            var detailDialog = new RecoverDataFromLog(RoundToJudge);
            detailDialog.CloseButtonCommand = new RelayCommand<RecoverDataFromLog>(InternalRecoverMarkingsFromLog);
            detailDialog.CloseButtonCommandParameter = detailDialog;
            MainWindow.MainWindowHandle.ShowChildWindow(detailDialog);
        }

        private void JudgeDetailsClosed(EJudgeDetailsDialog dialog)
        {
            ScrutinusContext.SaveChanges();
        }


        private void InternalRecoverMarkingsFromLog(RecoverDataFromLog dialog)
        {
            // Cancel, None and a null selection end here; any other result lets the chosen
            // messages be sent on.
            if (dialog.Result == System.Windows.Forms.DialogResult.Cancel ||
                dialog.Result == System.Windows.Forms.DialogResult.None || dialog.SelectedMessages == null)
            {
                return;
            }

            foreach (var heat in dialog.SelectedMessages)
            {
                // Each logged message goes out again through the default messenger as an
                // EjudgeMessage, so receivers handle it as if it had come from a device.
                Messenger.Default.Send<EjudgeMessage>(heat);
            }
        }


        /// <summary>
        ///     Is called when <see cref="EjudgeEnabled" /> is changed. Fills or clears the <see cref="Devices" /> list.
        /// </summary>
        private void EjudgeEnabledChanged()
        {
            // When eJudge is off or no round is set, the list is left as it is and nothing is
            // saved.
            if (!EjudgeEnabled || RoundToJudge == null)
            {
                return;
            }
            RoundToJudge.EjudgeEnabled = true;
            Devices.Clear();
            // The entries are built from the context, the round and the main window view model's
            // device list.
            var list = DeviceHelper.CreateEjudgeData(ScrutinusContext, RoundToJudge,
                MainWindow.MainWindowHandle.ViewModel.Devices);
            Devices.AddRange(list);

            // All entries get the same flags value from the eJudge settings.
            var flags = GetFlags();
            foreach (var ejudgeData in Devices)
            {
                ejudgeData.Flags = flags;
            }
            ScrutinusContext.SaveChanges();
        }

        /// <summary>
        ///     Request eJudge's to save results to Scrutinus.
        /// </summary>
        private void RequestResults()
        {
            ScrutinusCommunicationHandler.SendSaveCmd(RoundToJudge);
        }

        /// <summary>
        ///     Sends <see cref="EjudgeFullDataMessage" /> and <see cref="EjudgeStartMarkingMessage" />
        /// </summary>
        private void SendData()
        {
            // The full round data is sent before the start command.
            ScrutinusCommunicationHandler.SendData(RoundToJudge);
            ScrutinusCommunicationHandler.SendStart(RoundToJudge);
        }

        /// <summary>
        /// This rebuilds the list without checking EjudgeEnabled, so the callers check it first.
        /// </summary>
        private void FillEjudgeList()
        {
            // Cleared first, so a new round or a second call does not keep or repeat devices.
            Devices.Clear();
            Devices.AddRange(DeviceHelper.CreateEjudgeData(ScrutinusContext, RoundToJudge,
                MainWindow.MainWindowHandle.ViewModel.Devices));

            var flags = GetFlags();
            foreach (var ejudgeData in Devices)
            {
                ejudgeData.Flags = flags;
            }

            ScrutinusContext.SaveChanges();
        }

        private void SetHeat()
        {
            var dialog = new SetJudgeToHeatDialog(RoundToJudge);
            dialog.CloseButtonCommand = new RelayCommand<SetJudgeToHeatDialog>(SetHeatExecute);
            dialog.CloseButtonCommandParameter = dialog;
            MainWindow.MainWindowHandle.ShowChildWindow(dialog);
        }

        private void OnNewDevice(NewDeviceMessage message)
        {
            // Only the first entry with a matching DeviceId is updated; a device with no match is
            // ignored.
            var ejudgeData = Devices.FirstOrDefault(d => d.DeviceId == message.Device.DeviceId);

            if (ejudgeData != null)
            {
                ejudgeData.Device = message.Device;
            }
        }

        private void SetHeatExecute(SetJudgeToHeatDialog dlg)
        {
            // Only OK moves the judges. The dance's SortOrder and the first element of the
            // selected heat tuple are passed on.
            if (dlg.Result != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }
            ScrutinusCommunicationHandler.MoveJudges(RoundToJudge, dlg.SeletedDance.SortOrder, dlg.SelectedHeat.Item1);
        }

        private void SetMarks()
        {
            var dialog = new ChangeNumberOfMarksDialog(RoundToJudge);
            dialog.CloseButtonCommand = new RelayCommand<ChangeNumberOfMarksDialog>(SetMarksExecute);
            dialog.CloseButtonCommandParameter = dialog;
            MainWindow.MainWindowHandle.ShowChildWindow(dialog);
        }

        private void SetMarksExecute(ChangeNumberOfMarksDialog dlg)
        {
            if (dlg.Result != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }

            // The new configuration goes to the devices before the context is saved.
            ScrutinusCommunicationHandler.SendConfig(RoundToJudge);
            ScrutinusContext.SaveChanges();
        }

        private void SendClear()
        {
            ScrutinusCommunicationHandler.ClearDevices(RoundToJudge);
        }

        /// <summary>
        /// Clears the devices, turns eJudge off and detaches every device from this round's judge
        /// data. Rows stored in the database that carry the same device ids are also cleared,
        /// through a new context.
        /// </summary>
        private void Shutdown()
        {
            ScrutinusCommunicationHandler.ClearDevices(RoundToJudge);

            RoundToJudge.EjudgeEnabled = false;
            // The setter saves the context and raises the change notice. EjudgeEnabledChanged
            // returns early because the value is false, so the list is not rebuilt.
            EjudgeEnabled = false;
            ScrutinusContext.SaveChanges();
            // A separate context loads the stored rows, so these updates are saved apart from the
            // bound context.
            var context = new ScrutinusContext();
            foreach (var ejudgeData in RoundToJudge.EjudgeData)
            {
                // The id is kept in a local before it is cleared, because the query below needs
                // the old value; only the first stored row with that id is cleared.
                var deviceId = ejudgeData.DeviceId;
                ejudgeData.DeviceId = null;
                ejudgeData.Device = null;
                var storedEjudgeData = context.EjudgeDatas.FirstOrDefault(d => d.DeviceId == deviceId);

                if (storedEjudgeData!=null)
                {
                    storedEjudgeData.DeviceId = null;
                }
            }
            context.SaveChanges();
            
        }


        private void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// The flags are read from the eJudge settings on each call.
        /// </summary>
        private int GetFlags()
        {
            return Dialogs.SettingsDialogs.eJudgeSettings.GetEjudgeFlags();
        }
    }
}

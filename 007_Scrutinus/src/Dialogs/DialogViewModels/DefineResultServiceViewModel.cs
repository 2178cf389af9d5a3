/*
 * Lets the user edit the NumberOfCopiesCollectedReports definition and stores it in the
 * application settings. The object is kept as a base64 string of BinaryFormatter output. Load runs
 * in the constructor, and Save writes the setting back and closes the dialog.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Windows.Input;
using DataModel.Models;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Scrutinus.MessageDialogs;
using Scrutinus.Properties;

namespace Scrutinus.Dialogs.DialogViewModels
{
    internal class DefineResultServiceViewModel : ViewModelBase
    {
        public DefineResultServiceViewModel()
        {
            Load();
            SaveCommand = new RelayCommand(Save);
            CancelCommand = new RelayCommand(Cancel);
        }

        public ICommand CancelCommand { get; set; }
        public NumberOfCopiesCollectedReports CollectedReportDefinition { get; set; }

        public ICommand SaveCommand { get; set; }

        private void Cancel()
        {
            MainWindow.MainWindowHandle.CloseDialog();
        }

        /// <summary>
        /// An empty setting decodes to zero bytes, which gives a fresh default definition rather
        /// than a deserialization attempt.
        /// </summary>
        private void Load()
        {
            var data = Convert.FromBase64String(Settings.Default.CollectedReportDefinition);
            if (data.Length == 0)
            {
                CollectedReportDefinition = new NumberOfCopiesCollectedReports();
                return;
            }
            var stream = new MemoryStream(data);
            var formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            CollectedReportDefinition = (NumberOfCopiesCollectedReports) formatter.Deserialize(stream);
        }

        /// <summary>
        /// If serialization throws, Save returns before touching the settings, and the dialog stays
        /// open.
        /// </summary>
        private void Save()
        {
            var ms = new MemoryStream();
            var bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            try
            {
                bf.Serialize(ms, CollectedReportDefinition);
            }
            catch (Exception)
            {
                return;
            }
            var buffer = ms.GetBuffer();
            // The settings are persisted at once, so the next Load in a new dialog reads this
            // definition.
            Settings.Default.CollectedReportDefinition = Convert.ToBase64String(buffer);
            Settings.Default.Save();

            MainWindow.MainWindowHandle.CloseDialog();            
        }
    }
}

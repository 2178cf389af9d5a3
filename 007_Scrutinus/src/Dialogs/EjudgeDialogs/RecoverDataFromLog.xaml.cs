/*
 * Reads the complete-marking messages of one round from the eJudge log folder and lets the user
 * choose which ones to hand back. The constructor loads all matching files before the list is
 * built. OK copies the selection into SelectedMessages and sets Result. The caller reads these two
 * after the dialog closes.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using DataModel.Models;
using MahApps.Metro.SimpleChildWindow;
using MobileControlLib.EjudgeMessages;
using Newtonsoft.Json;
using Scrutinus.Properties;

namespace Scrutinus.Dialogs.EjudgeDialogs
{
    /// <summary>
    /// Lists the complete markings of the round that EjudgeControl.LogCompleteMarking wrote to the eJudge
    /// log folder (RoundCode_Sender.json); the chosen ones are handed back to be sent again.
    /// </summary>
    public partial class RecoverDataFromLog : ChildWindow
    {
        public RecoverDataFromLog(Round round)
        {
            // A missing folder gives an empty list. Files match by round name, so for a round
            // named "X" the file "X_1.json" is read but "X1.json" is not. A file that does not
            // deserialize makes the constructor throw.
            Messages = Directory.Exists(Settings.Default.EJudgeLogPath)
                ? Directory.GetFiles(Settings.Default.EJudgeLogPath, round.EjudgeName + "_*.json")
                    .Select(f => JsonConvert.DeserializeObject<CompleteMarkingMessage>(File.ReadAllText(f))).ToList()
                : new List<CompleteMarkingMessage>();
            InitializeComponent();
        }

        public List<CompleteMarkingMessage> Messages { get; }

        public DialogResult Result { get; private set; }

        public IEnumerable<EjudgeMessage> SelectedMessages { get; private set; }

        private void Ok_OnClick(object sender, RoutedEventArgs e)
        {
            // The selection is copied into a list while the control still exists, so it stays
            // readable after the dialog closes.
            SelectedMessages = MessageList.SelectedItems.Cast<EjudgeMessage>().ToList();
            Finish(DialogResult.OK);
        }

        private void Cancel_OnClick(object sender, RoutedEventArgs e)
        {
            Finish(DialogResult.Cancel);
        }

        private void Finish(DialogResult result)
        {
            Result = result;
            // The command set by the caller runs before the window closes, and it runs only if the
            // caller set one.
            CloseButtonCommand?.Execute(CloseButtonCommandParameter);
            Close();
        }
    }
}

using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using DataModel.Models;

namespace mobileControl.Helper
{
    /// <summary>
    /// Commands to the tablets of a round. A tablet fetches its data from the web server, so each command
    /// waits, as a line in the format above, in the outbox of every device linked to the round until the
    /// server takes it for that device (TakeCommands):
    ///   SAVE;round id                      send all marks now
    ///   DATA;...                           the round's data again (the lines of GetDataForJudge, joined by '|')
    ///   START;round id                     start marking
    ///   CONFIG;round id;marks from;marks to;flags
    ///   CLEAR                              drop the round's data
    ///   MOVE;dance sort order;heat         go to this dance and heat
    ///   REMOVE;couple number;dance sort order
    ///   ADD;couple number;dance sort order;heat
    /// </summary>
    public static partial class ScrutinusCommunicationHandler
    {
        private static readonly ConcurrentDictionary<string, ConcurrentQueue<string>> Outbox =
            new ConcurrentDictionary<string, ConcurrentQueue<string>>();

        public static void SendSaveCmd(Round round)
        {
            Send(round, data => Line("SAVE", round.Id));
        }

        public static void SendData(Round round)
        {
            Send(round, data => "DATA;" + GetDataForJudge(round, data).TrimEnd('\n').Replace('\n', '|'));
        }

        public static void SendStart(Round round)
        {
            Send(round, data => Line("START", round.Id));
        }

        public static void SendConfig(Round round)
        {
            Send(round, data => Line("CONFIG", round.Id, round.MarksFrom, round.MarksTo, data.Flags));
        }

        public static void ClearDevices(Round round)
        {
            Send(round, data => "CLEAR");
        }

        public static void MoveJudges(Round round, int danceSortOrder, int heat)
        {
            Send(round, data => Line("MOVE", danceSortOrder, heat));
        }

        public static void RemoveCouple(Round round, string number, int danceSortOrder)
        {
            Send(round, data => Line("REMOVE", number, danceSortOrder));
        }

        public static void AddCouple(Round round, string number, int danceSortOrder, int heat)
        {
            Send(round, data => Line("ADD", number, danceSortOrder, heat));
        }

        /// <summary>
        /// The commands waiting for a device, oldest first; they are removed from its outbox.
        /// </summary>
        public static IList<string> TakeCommands(string deviceId)
        {
            var commands = new List<string>();
            ConcurrentQueue<string> queue;
            if (deviceId != null && Outbox.TryGetValue(deviceId, out queue))
            {
                string command;
                while (queue.TryDequeue(out command))
                {
                    commands.Add(command);
                }
            }

            return commands;
        }

        private static void Send(Round round, System.Func<EjudgeData, string> command)
        {
            foreach (var data in (round.EjudgeData ?? new List<EjudgeData>()).Where(e => !string.IsNullOrEmpty(e.DeviceId)))
            {
                Outbox.GetOrAdd(data.DeviceId, id => new ConcurrentQueue<string>()).Enqueue(command(data));
            }
        }

        private static string Line(params object[] fields)
        {
            var text = new System.Text.StringBuilder();
            AppendLine(text, fields);
            return text.ToString().TrimEnd('\n');
        }
    }
}

/*
 * Serves the HTTP endpoints a judging device uses to log on with a judge's PIN and fetch its round
 * data. GetData finds the PIN's unbound entries in rounds with ejudging enabled; with several it
 * returns them as JSON, with one it binds the device to it. SetDevice binds the device for an
 * explicitly given round id. Both binding paths store the device id, publish a JudgeLogonMessage
 * and reply with pipe-separated text. GetCommands hands over the device's queued commands.
 */
using System.Linq;
using DataModel.Models;
using GalaSoft.MvvmLight.Messaging;
using MobileControlLib.EjudgeMessages;
using mobileControl.Helper;
using Nancy;
using Nancy.Extensions;

namespace NancyServer.Modules
{
    public class EjudgeModule : NancyModule
    {
        public EjudgeModule()
        {
            Get["/GetData/{Pin}"] = parameters =>
            {
                string pin = parameters.Pin.ToString();
                var device = Request.Query["device"];
                using (var db = new ScrutinusContext())
                {

                    // Only rows with an empty or null DeviceId count, so a judge whose row is
                    // already bound to a device gets NotFound here.
                    var matches = db.EjudgeDatas.Where(e => e.Judge.PinCode == pin && (e.DeviceId == "" || e.DeviceId == null) && e.Round.EjudgeEnabled);

                    // No match:
                    if (!matches.Any())
                    {
                        return HttpStatusCode.NotFound;
                    }

                    // More than one match:
                    if (matches.Count() > 1)
                    {
                        // All candidate rows go back as JSON and no device is bound in this case.
                        return Response.AsJson(new RoundList(matches), HttpStatusCode.OK);
                    }

                    // Just one match:
                    Round round = matches.First().Round;
                    Official judge = matches.First().Judge;
                    if (round == null || judge == null)
                    {
                        return HttpStatusCode.NotFound;
                    }
                    EjudgeData eJudgeData = round.EjudgeData.FirstOrDefault(r => r.Judge.Id == judge.Id);
                    if (eJudgeData == null)
                    {
                        eJudgeData = new EjudgeData {DeviceId = device, Judge = judge, Round = round};
                        db.EjudgeDatas.Add(eJudgeData);
                    }
                    // Set for an existing row too; once stored, the row has a device id and no
                    // longer matches the unbound filter above.
                    eJudgeData.DeviceId = device;
                    db.SaveChanges();

                    // Send the container data back:
                    string judgeData = ScrutinusCommunicationHandler.GetDataForJudge(round, eJudgeData).Replace('|', '-');

                    // Send the marks for this judge
                    string judgeMarks = ScrutinusCommunicationHandler.GetMarksForJudge(round, judge);
                    // Sent after SaveChanges, so the binding is already stored when subscribers
                    // receive the message.
                    Messenger.Default.Send(new JudgeLogonMessage {Sender = device, DeviceId = device, Judge = judge, Round = round});
                    // Reply is name|data|marks; judgeData had '|' replaced by '-' so it cannot add
                    // separators of its own.
                    return round.EjudgeName + "|" + judgeData + "|" + judgeMarks;
                }
            };

            Get["/SetDevice/{PIN}"] = parameters =>
            {
                string pin = parameters.Pin.ToString();
                var device = Request.Query["device"];
                // int.Parse throws on a missing or non-numeric roundid, and Single below throws if
                // no round has that id.
                int roundId = int.Parse((string)Request.Query["roundid"]);

                using (var db = new ScrutinusContext())
                {
                    Round round = db.Rounds.Single(r => r.Id == roundId);

                    // Unlike GetData, this does not check EjudgeEnabled or an existing binding, so
                    // a device already set on the row is overwritten.
                    Official judge = round.Competition.GetJudges().FirstOrDefault(j => j.PinCode == pin);

                    if (judge == null) return HttpStatusCode.NotFound;

                    EjudgeData eJudgeData = round.EjudgeData.FirstOrDefault(r => r.Judge.Id == judge.Id);
                    if (eJudgeData == null)
                    {
                        eJudgeData = new EjudgeData { DeviceId = device, Judge = judge, Round = round };
                        db.EjudgeDatas.Add(eJudgeData);
                    }
                    eJudgeData.DeviceId = device;
                    db.SaveChanges();

                    // Send the container data back:
                    string judgeData = ScrutinusCommunicationHandler.GetDataForJudge(round, eJudgeData).Replace('|', '-');

                    // Send the marks for this judge
                    string judgeMarks = ScrutinusCommunicationHandler.GetMarksForJudge(round, judge);
                    Messenger.Default.Send(new JudgeLogonMessage { Sender = device, DeviceId = device, Judge = judge, Round = round });
                    return round.EjudgeName + "|" + judgeData + "|" + judgeMarks;
                }
            };

            // The commands the program sent to this device since it last asked, one per line.
            Get["/GetCommands"] = _ => string.Join("\n", ScrutinusCommunicationHandler.TakeCommands((string)Request.Query["device"]));
    
        }
    }
}

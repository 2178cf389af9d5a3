/*
 * Turns EjudgeData entries into two parallel arrays: one "competition title / round name" label
 * per entry, and that round's id at the same index.
 */
using System.Collections.Generic;
using System.Linq;
using System.Data.Entity;
using DataModel.Models;
using DataModel.ViewModels;

namespace NancyServer.Modules
{
    public class RoundList
    {
        public RoundList(IEnumerable<EjudgeData> data)
        {
            roundNames = data.Select(d => d.Round.Competition.Title + " / " + d.Round.Name).ToArray();
            roundIds = data.Select(d => d.Round.Id).ToArray();
        }

        public string[] roundNames { get; set; }
        public int[] roundIds { get; set; }
    }
}

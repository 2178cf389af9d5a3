using DataModel.Models;
using System.Collections.Generic;

namespace DataModel.ReportModels
{
    public class MarkingV2Model
    {
        /// <summary>
        /// Holds the marking sheets grouped under a string key, such as a dance.
        /// </summary>
        public Dictionary<string, List<MarkingV2PrintModel>> Markings { get; set; }

    }
}

/*
 * Property bags read by the presentation views. They hold references to data-model entities such
 * as rounds, dances and participants, and PresentationViewModelFactory fills them.
 */
using System.Collections.Generic;
using DataModel.Models;

namespace NancyServer.ViewModels.Presentation
{
    public class GeneralViewModel
    {
        public string Title { get; set; }

        public string Body { get; set; }
    }

    public class EventViewModel
    {
        public Event Event { get; set; }
    }

    public class RoundViewModel
    {
        public Competition Competition { get; set; }

        public Round Round { get; set; }
    }

    public class HeatViewModel
    {
        public Round Round { get; set; }

        public Dance Dance { get; set; }

        /// <summary>
        /// One-based heat number, set by the factory to the heat index plus one.
        /// </summary>
        public int HeatNumber { get; set; }

        public List<Participant> Heat { get; set; }
    }

    public class QualifiedCouplesViewModel
    {
        public Round Round { get; set; }

        public List<Participant> Qualified { get; set; }
    }
}

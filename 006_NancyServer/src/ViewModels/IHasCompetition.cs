/*
 * Gives views one competition and a settable list of running ones.
 */
using System.Collections.Generic;
using DataModel.Models;

namespace NancyServer.ViewModels
{
    public interface IHasCompetition
    {
        Competition Competition { get; }
        IEnumerable<Competition> RunningCompetitions { get; set; }
    }
}

/*
 * Checks the participants of formation and JMD competitions against the competition's starter
 * limits. Other competition types pass at once, as do competitions missing either a minimum or a
 * maximum starter count. Every participant's couple must be a Team. The first failed check shows a
 * German message in the main window and returns false, so each call reports at most one problem.
 */
using System.Linq;
using DataModel.Models;

namespace Scrutinus.Helper
{
    public static class TeamHelper
    {
        /// <summary>
        /// Checks the Teams against the competition valid for starters
        /// </summary>
        public static bool CheckTeamsAreValid(Competition competition)
            {
                if (!competition.CompetitionType.IsFormation && !competition.CompetitionType.IsJMD)
                {
                    return true;
                }
                if (!competition.MinStarters.HasValue || !competition.MaxStarters.HasValue)
                {
                    return true;
                }

                foreach (var participant in competition.Participants)
                {
                    // check if it is really a team
                    if (!(participant.Couple is Team team))
                    {
                        MainWindow.MainWindowHandle.ShowMessageAsync(participant.NiceNameWithNumber + " ist KEIN Team!");
                        return false;
                    }

                    if (competition.CompetitionType.IsFormation)
                    {
                        // For formations both limits apply to each gender separately. With
                        // MinStarters 4 and MaxStarters 8, a team of 5 W and 3 M fails the minimum
                        // check, 9 W and 5 M fails the maximum check, and 6 W and 6 M passes.
                        if (team.TeamMembers.Count(p => p.Gender == Gender.W) < competition.MinStarters.Value ||
                            team.TeamMembers.Count(p => p.Gender == Gender.M) < competition.MinStarters.Value)
                        {
                            MainWindow.MainWindowHandle.ShowMessageAsync(team.NiceName + " hat nicht genug Starter!");
                            return false;
                        }
                    }

                    if (competition.CompetitionType.IsFormation)
                    {
                        if (team.TeamMembers.Count(p => p.Gender == Gender.W) > competition.MaxStarters.Value ||
                            team.TeamMembers.Count(p => p.Gender == Gender.M) > competition.MaxStarters.Value)
                        {
                            MainWindow.MainWindowHandle.ShowMessageAsync(team.NiceName + " hat zuviele Starter!");
                            return false;
                        }
                    }

                    if (competition.CompetitionType.IsJMD)
                    {
                        // For JMD both limits apply to the whole team regardless of gender. With
                        // MinStarters 3, a team of 2 members fails.
                        if (team.TeamMembers.Count() < competition.MinStarters.Value)
                        {
                            MainWindow.MainWindowHandle.ShowMessageAsync(team.NiceName + " hat nicht genug Starter!");
                            return false;
                        }
                    }

                    if (competition.CompetitionType.IsJMD)
                    {
                        if (team.TeamMembers.Count() > competition.MaxStarters.Value)
                        {
                            MainWindow.MainWindowHandle.ShowMessageAsync(team.NiceName + " hat zuviele Starter!");
                            return false;
                        }
                    }

                    // The foreign limit is optional and applies to both competition types. Every
                    // member whose Nationality is not exactly "GER", including a null nationality,
                    // counts as foreign.
                    if (competition.MaxForeignStarters.HasValue)
                    {
                        var noOfForeignStarters = team
                            .TeamMembers.Count(t => t.Nationality != "GER");

                        if (noOfForeignStarters > competition.MaxForeignStarters.Value)
                        {
                            MainWindow.MainWindowHandle.ShowMessageAsync(
                                team.NiceName + " hat zuviele ausländiche Starter!");
                            return false;
                        }
                    }
                }

                return true;
            }        
    }
}

using DataModel.Models;
using System.Collections.Generic;

namespace General.Drawing
{
    public interface IRoundDrawer
    {
        /// <summary>
        /// Create the drawing. The string key is the tag "sorting", i.e. for the Chacha A, the string is ChaChaA
        /// </summary>
        Dictionary<string,List<List<Participant>>> CreateDrawing(List<Participant> Participants, List<DanceInRound> dances, int HeatCount);
    }
}

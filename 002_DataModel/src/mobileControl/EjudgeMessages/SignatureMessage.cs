using System;
using System.Collections.Generic;

namespace MobileControlLib.EjudgeMessages
{
    /// <summary>
    /// A judge's signature as lines: X1, Y1, X2, Y2.
    /// </summary>
    public class SignatureMessage : EjudgeMessage
    {
        public IEnumerable<Tuple<double, double, double, double>> Coordinates { get; set; }
    }
}

using System;

namespace com.obvevo.XD_Server
{
    /// <summary>
    /// Body of the MSMQ messages exchanged with the TPS program (XML serialized).
    /// </summary>
    public class TMQeJSMsg
    {
        public int TargetId { get; set; }

        public string DoCmd { get; set; }

        public string MsgData { get; set; }

        public string Sender { get; set; }

        public string Receiver { get; set; }

        public string ReceiverIP { get; set; }

        public int ResponseId { get; set; }

        public DateTime TimeStamp { get; set; }
    }
}

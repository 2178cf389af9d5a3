/*
 * A message whose eight fields match those of TMQeJSMsg one by one with an F prefix and the same
 * types, carrying TPS command data; its constructor sets the TPS AppID.
 */
using System;

namespace com.obvevo.Common
{
    public class TPSMessage : COMMessage
    {
        public TPSMessage()
        {
            this.AppID = (int) COMAppId.TPS;
        }

        public string FDoCmd { get; set; }

        public string FMsgData { get; set; }

        public string FSender { get; set; }

        public string FReceiver { get; set; }

        public string FReceiverIP { get; set; }

        public int FResponseId { get; set; }

        public int FTargetId { get; set; }

        public DateTime FTimeStamp { get; set; }
    }
}

/*
 * Wraps a COMMessage. One constructor parses raw JSON into the concrete type chosen by the AppID,
 * and the other takes a message that has already been parsed.
 */
using System;
using com.obvevo.Common;

namespace com.obvevo.XD_Server
{
    public class MessageEventArgs : EventArgs
    {
        public MessageEventArgs(int appId, byte[] data)
        {
            // Message stays null for an AppID other than Logon, String or TPS. Neither constructor
            // sets User.
            switch (appId)
            {
                case ((int) COMAppId.Logon):
                    Message = COMMessage.FromJson<LogonMessage>(data);
                    break;

                case ((int)COMAppId.String):
                    Message = COMMessage.FromJson<StringMessage>(data);
                    break;

                    case ((int) COMAppId.TPS):
                    Message = COMMessage.FromJson<TPSMessage>(data);
                    break;
            }
        }

        public  MessageEventArgs(COMMessage message)
        {
            this.Message = message;
        }

        public COMMessage Message { get; set; }
        public string User { get; set; }
    }
}

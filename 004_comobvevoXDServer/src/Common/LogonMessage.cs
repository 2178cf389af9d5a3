/*
 * A message carrying a user name that marks itself with the Logon AppID when constructed.
 */
namespace com.obvevo.Common
{
    public class LogonMessage : COMMessage
    {
        public LogonMessage()
        {
            this.AppID = (int) COMAppId.Logon;
        }

        public string User { get; set; }
    }
}

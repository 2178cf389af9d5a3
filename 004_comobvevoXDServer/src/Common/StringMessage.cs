/*
 * A message carrying one text that marks itself with the String AppID when constructed.
 */
namespace com.obvevo.Common
{
    public class StringMessage : COMMessage
    {
        public StringMessage()
        {
            this.AppID = (int) COMAppId.String;
        }

        public string Message { get; set; }
    }
}

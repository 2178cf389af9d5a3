/*
 * Numbers for the AppID field that each message subclass sets in its constructor to tell message
 * kinds apart.
 */
namespace com.obvevo.Common
{
    public enum COMAppId
    {
        Logon = 1,
        String = 2,
        TPS = 3
    }
}

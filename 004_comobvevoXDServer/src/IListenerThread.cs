/*
 * Defines the contract ServerCore uses to send messages and pings to a user's device, and to start
 * listening.
 */
using com.obvevo.Common;

namespace com.obvevo.XD_Server
{
    public interface IListenerThread
    {
        int SendMessage(COMMessage msg, string user);
        int SendPing(string user);

        void Start();
    }
}

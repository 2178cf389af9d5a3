/*
 * Checks every 10 seconds that each logged-on user still answers a ping, on a background thread
 * started by the constructor. Any user whose ping fails is removed from UserManager. A message
 * with TargetId 3 naming that user is then put on the outgoing queue.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace com.obvevo.XD_Server
{
    class PingThread
    {
        public PingThread()
        {
            new Thread(Run) { IsBackground = true }.Start();
        }

        private static void Run()
        {
            ServerCore.WriteLine("PingThread started");

            while (true)
            {
                Thread.Sleep(10000);

                // Works on a copy of the user list, so the Logoff calls below do not change the
                // list being iterated.
                var users = new List<string>(UserManager.GetAllUser());

                foreach (var user in users)
                {
                    // A successful ping also makes ServerCore send that user any messages that are
                    // waiting for them.
                    if (ServerCore.Instance.SendPingToMobile(user) != 0) 
                    {
                        var tps = new TMQeJSMsg
                        {
                            TargetId = 3,
                            DoCmd = "",
                            MsgData = user,
                            TimeStamp = DateTime.Now,
                            Sender = user
                        };

                        UserManager.Logoff(user);
                        ServerCore.Instance.SendMessageToQueue(tps);
                    }
                }
            }
        }
    }
}

/*
 * Central hub, reached through the static Instance property. The constructor starts the TCP
 * listener on a Task, then the UDP auto-config thread, then the message-queue reader, and then the
 * ping thread. Messages from the queue go to devices through SendMessageToMobile. A message that
 * cannot be delivered is kept in a per-user FIFO, which is flushed the next time that user answers
 * a ping. WriteLine writes to the console and raises NewLogMessageEvent. Other classes reach the
 * queue through SendMessageToQueue.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using com.obvevo.Common;
using log4net;
using System.Reflection;

namespace com.obvevo.XD_Server
{
    public class ServerCore
    {
        protected static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public delegate void NewLogMessageEventHandler(object sender, string message);

        private AutoConfigThread autoConfigThread;
        private readonly IListenerThread listenerThread;
        private readonly MSQueueThread queueThread;

        /// <summary>
        /// Holds undelivered messages for each receiver name. It is also the lock that guards the
        /// queues.
        /// </summary>
        private readonly Dictionary<string, Queue<TPSMessage>> messages;

        private PingThread pingThread;

        public ServerCore(int port, int autoConfigPort, string accessPoints, string devicesFile, string inQueue, string outQueue, IPAddress address)
        {
            // Must be set first, because WriteLine and the threads started below all go through
            // Instance.
            Instance = this;

            WriteLine("XD Server Version 2.3.230");
            Log.Error("Start of Server ... Log initialized");
            AppDomain.CurrentDomain.FirstChanceException += CurrentDomain_FirstChanceException;
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

            messages = new Dictionary<string, Queue<TPSMessage>>();

            listenerThread = new ListenerThreadEx(address, port);
            // Start blocks in its accept loop, so it runs on a pool task.
            Task.Factory.StartNew(() => listenerThread.Start());
            autoConfigThread = new AutoConfigThread(address, autoConfigPort, accessPoints, devicesFile);

            queueThread = new MSQueueThread(inQueue, outQueue);
            // Run only arms an asynchronous receive and returns. If opening the queue throws, the
            // exception propagates out of this constructor.
            queueThread.Run();

            pingThread = new PingThread();
        }

        void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            if (e.ExceptionObject is Exception)
            {
                var exception = (Exception) e.ExceptionObject;
                WriteLine("Unhandlelt Exception: \r\n{0}\r\n{1}", exception.Message, exception.StackTrace);
                Log.Error("Unhandelt Exception: " + exception.Message);
                Log.Error(exception.StackTrace);
            }
        }

        private void CurrentDomain_FirstChanceException(object sender, FirstChanceExceptionEventArgs e)
        {
        }

        public void SendMessageToMobile(TPSMessage msg)
        {
            // Any nonzero result (10 for an unknown address, 1 for a failed send) queues the
            // message under its receiver, in arrival order.
            if (listenerThread.SendMessage(msg, msg.FReceiver) != 0)
            {
                lock (messages)
                {
                    Queue<TPSMessage> queue;
                    if (!messages.ContainsKey(msg.FReceiver))
                    {
                        queue = new Queue<TPSMessage>();
                        messages.Add(msg.FReceiver, queue);
                    }
                    else
                    {
                        queue = messages[msg.FReceiver];
                    }

                    queue.Enqueue(msg);
                }
            }
        }

        public int SendPingToMobile(string user)
        {
            var error = listenerThread.SendPing(user);
            if (error == 0)
            {
                lock(messages)
                {
                    if (messages.ContainsKey(user))
                    {
                        var queue = messages[user];
                        // Peek is followed by Dequeue only after a send succeeds. A failure leaves
                        // that message first in line, and the rest stay behind it.
                        while (queue.Count > 0)
                        {
                            var msg = queue.Peek();

                            if (listenerThread.SendMessage(msg, user) != 0)
                            {
                                break;
                            }

                            queue.Dequeue();
                        }

                        // An emptied queue is removed, so the dictionary only holds users who have
                        // pending messages.
                        if (queue.Count == 0)
                        {
                            messages.Remove(user);
                        }
                    }
                }
            }

            // Returns the ping result, not the result of flushing the queue.
            return error;
        }


        /// <summary>
        /// Builds a message with the same shape as the logoff message below, except that TargetId
        /// is 2.
        /// </summary>
        public void SendLogonMessage(string user)
        {
            TMQeJSMsg tps = new TMQeJSMsg();
            tps.TargetId = 2; 
            tps.DoCmd = "";
            tps.MsgData = user;
            tps.TimeStamp = DateTime.Now;
            tps.Sender = user;
            
            SendMessageToQueue(tps);
        }
                
        public void SendLogoffMessage(string user)
        {
            var tps = new TMQeJSMsg();
            tps.TargetId = 3;
            tps.DoCmd = "";
            tps.MsgData = user;
            tps.TimeStamp = DateTime.Now;
            tps.Sender = user;
      
            SendMessageToQueue(tps);
        }

        public void SendMessageToQueue(TMQeJSMsg msg)
        {
            queueThread.SendMessage(msg);
        }

        public static ServerCore Instance { get; set; }

        public event NewLogMessageEventHandler NewLogMessageEvent;

        public static void WriteLine(string format, params object[] parameter)
        {
            var message = string.Format(format, parameter);
            // The console receives the format string and its arguments, while event subscribers
            // receive the already formatted text.
            Console.WriteLine(format, parameter);
            // Dereferences Instance, so calling this before a ServerCore has been constructed
            // throws.
            if (Instance.NewLogMessageEvent != null)
                Instance.NewLogMessageEvent(Instance, message);
        }
    }
}

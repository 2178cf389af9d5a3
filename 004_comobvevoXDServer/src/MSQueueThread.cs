/*
 * Connects the server to two message queues. Run opens the queue whose name was given as outQueue,
 * sets an XML formatter for TMQeJSMsg, and starts an asynchronous receive. Each completed receive
 * drains further messages with 5-second waits, converts each one to a TPSMessage, and hands it to
 * ServerCore for delivery to a mobile device. The receive is then armed again. SendMessage writes
 * TMQeJSMsg messages to the queue whose name was given as inQueue.
 */
using System;
using System.Messaging;
using System.Threading.Tasks;
using com.obvevo.Common;

namespace com.obvevo.XD_Server
{
    public class MSQueueThread
    {
        private MessageQueue outQueue;
        private MessageQueue queue;

        private readonly string inQueueName;
        private readonly string outQueueName;

        /// <summary>
        /// Serialises Send calls on the outgoing queue across the threads that report messages.
        /// </summary>
        private readonly object outQueueLock = new Object();

        public MSQueueThread(string inQueue, string outQueue)
        {
            inQueueName = inQueue;
            outQueueName = outQueue;
        }

        public void Run()
        {
            try
            {
                queue = new MessageQueue(outQueueName);

                queue.Formatter = new XmlMessageFormatter(new Type[] {typeof (TMQeJSMsg)});
                ServerCore.WriteLine("MS Queue Thread started");
                // Mono's System.Messaging raises no ReceiveCompleted event; the callback works on both
                queue.BeginReceive(MessageQueue.InfiniteTimeout, null, QueueReceiveCompleted);
            }
            catch (Exception e)
            {
                ServerCore.WriteLine("{0}", e.Message);
                // A failure while opening the queue is logged and then rethrown, so it escapes the
                // ServerCore constructor.
                throw;
            }
        }

        /// <summary>
        /// Replaces null text fields with empty strings and copies the message into a TPSMessage.
        /// ReceiverIP is copied as it is.
        /// </summary>
        private static void ProcessMessage(TMQeJSMsg tps)
        {
            if (tps == null)
                return;

            if (tps.Sender == null)
                tps.Sender = "";

            if (tps.DoCmd == null)
                tps.DoCmd = "";

            if (tps.MsgData == null)
                tps.MsgData = "";

            if (tps.Receiver == null)
                tps.Receiver = "";

            var msg = new TPSMessage
            {
                FDoCmd = tps.DoCmd,
                FMsgData = tps.MsgData,
                FResponseId = tps.ResponseId,
                FSender = tps.Sender,
                FTargetId = tps.TargetId,
                FTimeStamp = tps.TimeStamp,
                FReceiverIP = tps.ReceiverIP,
                FReceiver = tps.Receiver
            };

            if (msg.FDoCmd == null)
                msg.FDoCmd = "";

            if (msg.FMsgData == null)
                msg.FMsgData = "";

            if (msg.FSender == null)
                msg.FSender = "";

            // Delivery runs on a pool task, so a slow or failing TCP send does not hold up reading
            // the queue.
            Task.Factory.StartNew(() => ServerCore.Instance.SendMessageToMobile(msg));
        }

        private void QueueReceiveCompleted(IAsyncResult asyncResult)
        {
            try
            {
                var msg = queue.EndReceive(asyncResult);

                // A body of any other type is dropped. The receive is still armed again below.
                if (msg.Body is TMQeJSMsg)
                {
                    var tps = (TMQeJSMsg) msg.Body;
                    ProcessMessage(tps);
                    var timeout = new TimeSpan(0, 0, 0, 5);
 
                    // Keeps taking messages directly until a wait of 5 seconds produces nothing,
                    // or a body is not a TMQeJSMsg, which makes tps null.
                    while (tps != null)
                    {
                        msg = queue.Receive(timeout);
                        if (msg == null)
                        {
                            break;
                        }

                        tps = msg.Body as TMQeJSMsg;
                        ProcessMessage(tps);
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions whose message contains "Timeout" are not logged. Everything else is
                // written out.
                if (!ex.Message.Contains("Timeout"))
                {
                    ServerCore.WriteLine("{0}", ex.Message);
                }
            }

            // The receive is armed again after every callback, whether it succeeded or threw, so
            // the queue keeps being read.
            queue.BeginReceive(MessageQueue.InfiniteTimeout, null, QueueReceiveCompleted);
        }

        public void SendMessage(TMQeJSMsg msg)
        {
            if (outQueue == null)
            {
                // The outgoing queue is opened on the first send.
                outQueue = new MessageQueue(inQueueName);
                var xmlOut = new XmlMessageFormatter(new Type[] {typeof (TMQeJSMsg)});
                queue.Formatter = xmlOut;
            }

            try
            {
                lock (outQueueLock)
                {
                    outQueue.Send(msg);
                }
            }
            catch (Exception ex)
            {
                ServerCore.WriteLine("{0}", ex.Message);
            }
        }
    }
}

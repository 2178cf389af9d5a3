/*
 * Serves a length-prefixed TCP protocol in both directions. Start blocks while accepting clients,
 * and each client runs on a Task that reads frames until ReceiveMessage returns false. A frame is
 * a 4-byte length followed by UTF-8 JSON, or a bare length of 1 for a ping. Each frame is
 * acknowledged with one byte. Logon frames update UserManager. String and TPS frames, and frames
 * with an unknown AppID, are turned into a TMQeJSMsg and handed to ServerCore's outgoing queue.
 * SendPing and SendMessage open a new connection to the user's address, send one frame, and wait
 * for the one-byte acknowledgement.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using com.obvevo.Common;
using log4net;
using System.Reflection;

namespace com.obvevo.XD_Server
{
    /// <summary>
    /// Declares a handler signature that takes a MessageEventArgs.
    /// </summary>
    public delegate void MessageReceivedDelegate(object sender, MessageEventArgs e);

    class ListenerThreadEx : IListenerThread
    {
        protected static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private static readonly Encoding Encoding = Encoding.UTF8;

        private readonly int port;

        private readonly TcpListener tcpListener;

        public ListenerThreadEx(IPAddress address, int port)
        {
            this.port = port;

            // The listener is only created here. Nothing listens until Start is called.
            this.tcpListener = new TcpListener(address, this.port);
        }

        public void Start()
        {
            try
            {
                // If the port cannot be opened, Start returns at once and no connections are
                // accepted.
                this.tcpListener.Start();
            }
            catch (SocketException)
            {
                return;
            }
            // This loop never ends, which is why ServerCore runs Start on its own Task.
            while (true)
            {
                var acceptTcpClient = this.tcpListener.AcceptTcpClient();
                var task = new Task(obj => ReceiveMessageMulti(obj as TcpClient), acceptTcpClient);
                task.Start();
            }
        }

        public int SendPing(string user)
        {
            var tcpClient = new TcpClient();
            // A user with no known address leads to an exception when the endpoint is built. The
            // catch turns it into a return of 1, which PingThread treats as a failed ping.
            var address = UserManager.GetAddress(user);
            try
            {
                tcpClient.Connect(new IPEndPoint(address, this.port));
                using (NetworkStream networkStream = tcpClient.GetStream())
                {
                    // Sends a length of 1 and then the byte 1. ReceiveMessage treats any prefix of
                    // 1 as a ping.
                    var pingMessageBuffer = BitConverter.GetBytes(1);
                    networkStream.Write(pingMessageBuffer, 0, pingMessageBuffer.Length); // message length = 1
                    networkStream.WriteByte(1);
                    networkStream.Flush();

                    var answer = networkStream.ReadByte();
                    if (answer == -1)
                    {
                        return 1;
                    }
                }
            }
            catch (Exception ex)
            {
                ServerCore.WriteLine("Could not Ping User {0}: {1}", user, ex.Message);
                return 1;
            }
            finally
            {
                tcpClient.Close();
            }

            return 0;
        }

        public int SendMessage(COMMessage msg, string user)
        {
            var tcpClient = new TcpClient();
            var address = UserManager.GetAddress(user);
            if(address == null)
            {
                ServerCore.WriteLine("Could not find address for device {0} please restart ejudge on this device", user);
                // 10 means no address is known. The result 1 means the connection failed or was
                // closed without an acknowledgement.
                return 10;
            }
            try
            {
                tcpClient.Connect(new IPEndPoint(address, this.port));
                using (NetworkStream networkStream = tcpClient.GetStream())
                {                    
                    var messageBuffer = Encoding.GetBytes(msg.ToJson());
                    var lengthbuf = BitConverter.GetBytes(messageBuffer.Length);
                    networkStream.Write(lengthbuf, 0, lengthbuf.Length); //  message length
                    networkStream.Write(messageBuffer, 0, messageBuffer.Length);
                    networkStream.Flush();

                    var answer = networkStream.ReadByte();
                    if (answer == -1)
                    {
                        return 1;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                Log.Error(ex.StackTrace);
                return 1;
            }
            finally
            {
                tcpClient.Close();
            }

            return 0;
        }

        public void Stop()
        {
            lock (this.tcpListener)
                this.tcpListener.Stop();
        }

        private static void ReceiveMessageMulti(TcpClient tcpClient)
        {
            // The loop continues while ReceiveMessage returns true. A ping, a closed stream, a
            // timeout or any error ends it and closes the client.
            var nrMessages = 0;
            while (true)
            {
                if (!ReceiveMessage(tcpClient))
                    break;

                ++nrMessages;
            }
            tcpClient.Close();
        }

        private static bool ReceiveMessage(TcpClient tcpClient)
        {
            try
            {
                var networkStream = tcpClient.GetStream();
                // A client that sends nothing for 15 seconds causes a read error, and the catch
                // then ends the connection.
                networkStream.ReadTimeout = 15000;

                var read = 0;
                var lengthbuf = new byte[4];
                // Only a return of 0 bytes, meaning the peer has closed, ends the read here.
                if (networkStream.Read(lengthbuf, 0, 4) == 0)
                {
                    return false;
                }

                // A negative length makes the array allocation below throw. The catch then returns
                // false, which closes the connection.
                var length = BitConverter.ToInt32(lengthbuf, 0);
                // The buffer grows with the bytes that arrive, not with the length the prefix claims.
                var messageBuffer = new byte[Math.Min(length, 4096)];

                // A ping is answered with one byte (the first byte of true), and then the stream
                // is closed, so a ping connection carries no further frames.
                if (length == 1)
                {
                    // ping message
                    networkStream.Write(BitConverter.GetBytes(true), 0, 1);
                    ServerCore.WriteLine("Ping von " + tcpClient.Client.RemoteEndPoint.ToString());
                    networkStream.Close();
                    return false;
                }

                while (true)
                {
                    // The buffer doubles only once it is full, capped at the length. For example,
                    // a length of 10000 grows 4096 → 8192 → 10000.
                    if (read == messageBuffer.Length)
                        Array.Resize(ref messageBuffer, (int) Math.Min(length, 2L * read));

                    var count = networkStream.Read(messageBuffer, read, messageBuffer.Length - read);
                    // If the peer closes partway through a frame, the loop stops and the bytes
                    // read so far are parsed.
                    if (count <= 0)
                        break;

                    read += count;
                    if (read >= length)
                        break;
                }

                // The frame is parsed once as a generic message to read its AppID. It is then
                // parsed again as the concrete type for that AppID.
                var genericMessage = COMMessage.FromJson<COMMessage>(messageBuffer);

                var tps = new TMQeJSMsg();

                switch (genericMessage.AppID)
                {
                    case ((int) COMAppId.Logon):
                        var logonMsg = COMMessage.FromJson<LogonMessage>(messageBuffer);
                        var ep = (IPEndPoint) tcpClient.Client.RemoteEndPoint;
                        // A logon only updates UserManager and sends the acknowledgement. Nothing
                        // is queued.
                        UserManager.Logon(logonMsg.User, ep.Address);

                        networkStream.Write(BitConverter.GetBytes(true), 0, 1);
                        return true;

                    case ((int) COMAppId.String):
                        var stringMsg = COMMessage.FromJson<StringMessage>(messageBuffer);
                        // The text of a string frame becomes MsgData, with TargetId 3 and the
                        // current time.
                        tps.TargetId = 3;
                        tps.DoCmd = "";
                        tps.MsgData = stringMsg.Message;
                        tps.TimeStamp = DateTime.Now;
                        break;


                    case ((int) COMAppId.TPS):
                        var tpsMsg = COMMessage.FromJson<TPSMessage>(messageBuffer);
                        tps.DoCmd = tpsMsg.FDoCmd;
                        tps.MsgData = tpsMsg.FMsgData;
                        tps.ResponseId = tpsMsg.FResponseId;
                        tps.Sender = tpsMsg.FSender;
                        tps.TargetId = tpsMsg.FTargetId;
                        tps.TimeStamp = tpsMsg.FTimeStamp;
                        tps.ReceiverIP = tpsMsg.FReceiverIP;
                        tps.Receiver = tpsMsg.FReceiver;

                        var senderEndPoint = (IPEndPoint) tcpClient.Client.RemoteEndPoint;
                        // A frame without a sender is given one from the device's address below.
                        if (tps.Sender != null)
                            UserManager.Logon(tps.Sender, senderEndPoint.Address);
                        break;

                    default:
                        // An unknown AppID still produces a queued message, with TargetId 500 and
                        // a text that names the AppID.
                        tps.DoCmd = "";
                        tps.MsgData = "unknown Message: " + genericMessage.AppID;
                        tps.Receiver = "";
                        tps.ReceiverIP = "";
                        tps.ResponseId = 0;
                        tps.Sender = null;
                        tps.TargetId = 500;
                        tps.TimeStamp = DateTime.Now;
                        break;
                }


                // This looks up the user registered for the connection's remote IP. The empty
                // string is used when no user has that IP.
                if (tps.Sender == null)
                {
                    var endPoint = tcpClient.Client.RemoteEndPoint;
                    string userName = null;
                    if (endPoint is IPEndPoint)
                        userName = UserManager.GetUser(((IPEndPoint) endPoint).Address);
                    tps.Sender = userName ?? "";
                }

                ServerCore.Instance.SendMessageToQueue(tps);

                // The acknowledgement is written only after the message has been handed to the
                // queue.
                networkStream.Write(BitConverter.GetBytes(true), 0, 1);
                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }
    }
}

/*
 * Abstract TCP listener base class. Its constructor starts a background thread that binds to every
 * IPv4 address on the given port, accepts connections, and gives each socket to
 * HandleIncomingConnection on a thread of its own. The outgoing SendMessage opens a new connection
 * to the user's address on the same port. It writes a 4-byte length followed by the UTF-8 JSON,
 * then waits for one reply byte. SendPing and Start are left to derived classes.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace com.obvevo.XD_Server
{
    public  abstract class GenericListenerThread : IListenerThread
    {
        private readonly int _localPort;
        private readonly Thread _thread;

        protected abstract void HandleIncomingConnection(Socket socket);

        protected GenericListenerThread(int localPort)
        {
            _localPort = localPort;

            // The accept thread is started inside the base constructor, so it is already running
            // before a derived class's constructor body runs.
            _thread = new Thread(Run) { IsBackground = true };
            _thread.Start();
        }

        private void HandleConnection(Socket socket)
        {
            // Each connection gets its own background thread, so a slow handler never blocks
            // Accept.
            new Thread(new ParameterizedThreadStart(ConnectionThread)) { IsBackground = true }.Start(socket);
        }

        private void ConnectionThread(Object socket)
        {
            HandleIncomingConnection((Socket)socket);
        }

        private void Run()
        {
            ServerCore.WriteLine("Listener Thread started, listening at port " + _localPort);

            try
            {
                var listener = new Socket(AddressFamily.InterNetwork,
                      SocketType.Stream,
                                              ProtocolType.Tcp);
                var local = new IPEndPoint(IPAddress.Parse("0.0.0.0"), _localPort);
                listener.Bind(local);

                while (true)
                {
                    try
                    {
                        // Listen is called again on every pass before Accept. An exception in one
                        // accept is logged and the loop keeps going.
                        listener.Listen(1024);
                        var handler = listener.Accept();
                        // TCP keep-alive is turned off on each accepted socket.
                        handler.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive, false);
                        ServerCore.WriteLine("[{0}] Connection from {1}", _localPort, handler.RemoteEndPoint);
                        HandleConnection(handler);
                    }
                    catch (Exception e)
                    {
                        ServerCore.WriteLine("{0}", e.Message);
                    }
                }
            }
            catch (Exception e)
            {
                ServerCore.WriteLine("{0}", e.Message);
            }
        }

        public int SendMessage(com.obvevo.Common.COMMessage msg, string user)
        {
            var tcpClient = new TcpClient();
            // Returns 10 when the user has no known address, 1 on any connection or write failure
            // or when the peer closes before answering, and 0 once an acknowledgement byte has
            // been read.
            var address = UserManager.GetAddress(user);
            if (address == null)
            {
                ServerCore.WriteLine("Could not find address for device " + user + " please restart ejudge on this device");
                return 10;
            }
            try
            {
                tcpClient.Connect(new IPEndPoint(address, _localPort));
                using (var networkStream = tcpClient.GetStream())
                {
                    var messageBuffer = Encoding.UTF8.GetBytes(msg.ToJson());
                    // BitConverter writes the 4-byte length prefix in the machine's byte order.
                    var lengthbuf = BitConverter.GetBytes(messageBuffer.Length);
                    networkStream.Write(lengthbuf, 0, lengthbuf.Length); //  message length
                    networkStream.Write(messageBuffer, 0, messageBuffer.Length);
                    networkStream.Flush();

                    if (networkStream.ReadByte() == -1)
                    {
                        return 1;
                    }
                }
            }
            catch (Exception e)
            {
                ServerCore.WriteLine("{0}", e.Message);
                return 1;
            }
            finally
            {
                tcpClient.Close();
            }

            return 0;
        }

        public abstract int SendPing(string user);

        public abstract void Start();
    }
}

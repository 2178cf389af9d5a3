using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace com.obvevo.XD_Server
{
    public  abstract class GenericListenerThread : IListenerThread
    {
        private readonly int _localPort;
        private readonly Thread _thread;

        protected abstract void HandleIncommingConnection(Socket socket);

        protected GenericListenerThread(int localPort)
        {
            _localPort = localPort;

            _thread = new Thread(Run) { IsBackground = true };
            _thread.Start();
        }

        private void HandleConnection(Socket socket)
        {
            new Thread(new ParameterizedThreadStart(ConnectionThread)) { IsBackground = true }.Start(socket);
        }

        private void ConnectionThread(Object socket)
        {
            var s = (Socket)socket;
            HandleIncommingConnection(s);
        }

        private void Run()
        {
            ServerCore.WriteLine("Listener Thread started, listening at port " + _localPort);

            try
            {
                var lsn = new Socket(AddressFamily.InterNetwork,
                      SocketType.Stream,
                                              ProtocolType.Tcp);
                var local = new IPEndPoint(IPAddress.Parse("0.0.0.0"), _localPort);
                lsn.Bind(local);

                while (true)
                {
                    try
                    {
                        lsn.Listen(1024);
                        var handler = lsn.Accept();
                        handler.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive, false);
                        ServerCore.WriteLine("[{0}] Connection from {1}", _localPort, handler.RemoteEndPoint);
                        HandleConnection(handler);
                    }
                    catch (Exception e)
                    {
                        ServerCore.WriteLine(e.Message);
                    }
                }
            }
            catch (Exception e)
            {
                ServerCore.WriteLine(e.Message);
            }
        }

        public abstract int SendMessage(com.obvevo.Common.COMMessage msg, string user);

        public abstract int SendPing(string user);

        public abstract void Start();
    }
}

/*
 * Test harness for the XD server. ServerFixture makes sure a local RabbitMQ broker runs, and
 * starts one ServerCore on free loopback ports with fresh private queues and a seeded devices
 * file. It also reads the server's in queue and sends auto-configuration requests. Device stands
 * in for an eJudge device: Send writes length-prefixed JSON frames on one outgoing connection, and
 * Listen accepts the server's connections on the same port number at the device's own address.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Messaging;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using com.obvevo.Common;
using com.obvevo.XD_Server;

namespace XDServer.Tests
{
    /// <summary>
    /// Starts RabbitMQ if it is not running (and stops it and its epmd afterwards), and one XD server on 127.0.0.1 for all tests.
    /// </summary>
    public class ServerFixture : IDisposable
    {
        public readonly int Port = FreePort();
        public readonly int AutoConfigPort = FreePort();
        public readonly string DevicesFile = Path.GetTempFileName();
        public readonly MessageQueue InQueue;
        public readonly MessageQueue OutQueue;
        /// <summary>
        /// One fixed PID file is passed to every process Run starts, so status, wait and stop all
        /// address the same broker node.
        /// </summary>
        private static readonly string RabbitMqPidFile = Path.Combine(Path.GetTempPath(), "xd-rabbitmq.pid");
        /// <summary>
        /// Dispose stops the broker only when this is true, so a broker that was already running is
        /// left alone.
        /// </summary>
        private readonly bool startedRabbitMq;

        public ServerFixture()
        {
            // The status call exits nonzero when no broker answers. The detached start returns at
            // once, so wait blocks until the node is up, for at most 120 seconds.
            if (Run("rabbitmqctl", "-q status") != 0)
            {
                Run("rabbitmq-server", "-detached");
                Run("rabbitmqctl", "-q wait --timeout 120 " + RabbitMqPidFile);
                this.startedRabbitMq = true;
            }

            // the devices file of an earlier run
            File.WriteAllText(this.DevicesFile, "seeded-key=eJS130\n");
            // The GUID keeps each fixture's private queues apart.
            var id = Guid.NewGuid().ToString("N");
            new ServerCore(this.Port, this.AutoConfigPort, "ap1", this.DevicesFile, @".\private$\xd_in_" + id, @".\private$\xd_out_" + id, IPAddress.Loopback);
            // The formatter must list TMQeJSMsg so that Next can read message bodies as that type.
            this.InQueue = new MessageQueue(@".\private$\xd_in_" + id) { Formatter = new XmlMessageFormatter(new[] { typeof(TMQeJSMsg) }) };
            this.OutQueue = new MessageQueue(@".\private$\xd_out_" + id);
            Thread.Sleep(1000);
        }

        /// <summary>Takes messages off the server's in queue until one matches.</summary>
        public TMQeJSMsg Next(Func<TMQeJSMsg, bool> match, int seconds = 10)
        {
            // Receive waits at most a second, so the deadline is checked about once a second;
            // non-matching messages are consumed and lost to later calls.
            var end = DateTime.Now.AddSeconds(seconds);
            while (DateTime.Now < end)
            {
                try
                {
                    var msg = (TMQeJSMsg) this.InQueue.Receive(TimeSpan.FromSeconds(1)).Body;
                    if (match(msg))
                    {
                        return msg;
                    }
                }
                catch (MessageQueueException)
                {
                    // A receive timeout also raises MessageQueueException, so an empty queue lands
                    // here too.
                    Thread.Sleep(200);
                }
            }

            return null;
        }

        /// <summary>Broadcasts a device's request from address:9095 and returns the server's reply there (null if none).</summary>
        public string AutoConfigure(string address, string request)
        {
            // Binding to the given address and port 9095 makes the request come from the device
            // address, where the reply is read.
            using (var udp = new UdpClient(new IPEndPoint(IPAddress.Parse(address), 9095)))
            {
                var bytes = Encoding.Unicode.GetBytes(request);
                udp.Send(bytes, bytes.Length, new IPEndPoint(IPAddress.Loopback, this.AutoConfigPort));
                // Takes effect on Receive; after 3 seconds without a reply, the SocketException
                // turns into null.
                udp.Client.ReceiveTimeout = 3000;
                try
                {
                    var from = new IPEndPoint(IPAddress.Any, 0);
                    return Encoding.Unicode.GetString(udp.Receive(ref from));
                }
                catch (SocketException)
                {
                    return null;
                }
            }
        }

        public void Dispose()
        {
            File.Delete(this.DevicesFile);
            if (this.startedRabbitMq)
            {
                Run("rabbitmqctl", "-q stop " + RabbitMqPidFile);
                Run("epmd", "-kill");
            }
        }

        private static int Run(string file, string arguments)
        {
            var info = new ProcessStartInfo(file, arguments) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            // Every command gets the same PID file and loopback-only addresses for the node, epmd
            // and Erlang distribution.
            info.EnvironmentVariables["RABBITMQ_PID_FILE"] = RabbitMqPidFile;
            info.EnvironmentVariables["RABBITMQ_NODE_IP_ADDRESS"] = "127.0.0.1";
            info.EnvironmentVariables["ERL_EPMD_ADDRESS"] = "127.0.0.1";
            info.EnvironmentVariables["RABBITMQ_SERVER_ADDITIONAL_ERL_ARGS"] = "-kernel inet_dist_use_interface {127,0,0,1}";
            using (var process = Process.Start(info))
            {
                // Both redirected streams are read to the end before WaitForExit, so output does
                // not pile up in the pipes.
                process.StandardOutput.ReadToEnd();
                process.StandardError.ReadToEnd();
                process.WaitForExit();
                return process.ExitCode;
            }
        }

        private static int FreePort()
        {
            // Port 0 lets the OS pick an unused port; only its number is kept once the listener
            // stops.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint) listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }

    /// <summary>
    /// A test eJudge device on its own loopback address: sends frames to the server and, listening on the
    /// server's port at its address, answers pings and keeps the messages the server pushes.
    /// </summary>
    public class Device : IDisposable
    {
        /// <summary>
        /// Frames the server pushes, decoded as UTF-8; frames whose length is 1 or less are
        /// acknowledged but not kept.
        /// </summary>
        public readonly BlockingCollection<string> Received = new BlockingCollection<string>();
        private readonly IPAddress address;
        private readonly int port;
        private TcpClient client;
        private TcpListener listener;

        public Device(string address, int port)
        {
            this.address = IPAddress.Parse(address);
            this.port = port;
        }

        /// <summary>Sends one frame on the device's connection; returns the acknowledgement byte.</summary>
        public int Send(COMMessage msg)
        {
            // The connection is opened on the first Send and reused, with the device's address as
            // its local end.
            if (this.client == null)
            {
                this.client = new TcpClient(new IPEndPoint(this.address, 0));
                this.client.Connect(IPAddress.Loopback, this.port);
            }

            var stream = this.client.GetStream();
            var body = Encoding.UTF8.GetBytes(msg.ToJson());
            // The frame is a 4-byte length in machine byte order followed by the body; ReadByte
            // gives the acknowledgement, or -1 if the server closed the stream.
            stream.Write(BitConverter.GetBytes(body.Length), 0, 4);
            stream.Write(body, 0, body.Length);
            return stream.ReadByte();
        }

        public void Listen()
        {
            // Same port number as the server, but bound on the device's address, so it does not
            // clash with the server on 127.0.0.1.
            this.listener = new TcpListener(this.address, this.port);
            this.listener.Start();
            new Thread(() =>
            {
                // Any exception, such as AcceptTcpClient failing once Dispose stops the listener,
                // ends the loop silently.
                try
                {
                    while (true)
                    {
                        // Each accepted connection carries one frame and is closed after the
                        // acknowledgement byte 1.
                        using (var connection = this.listener.AcceptTcpClient())
                        {
                            var stream = connection.GetStream();
                            var length = BitConverter.ToInt32(Read(stream, 4), 0);
                            var body = Read(stream, length);
                            stream.WriteByte(1);
                            if (length > 1)
                            {
                                this.Received.Add(Encoding.UTF8.GetString(body));
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            this.client?.Close();
            this.listener?.Stop();
        }

        private static byte[] Read(Stream stream, int length)
        {
            var buffer = new byte[length];
            // Loops because Read may return fewer bytes than asked; 0 means the peer closed
            // mid-frame.
            for (var read = 0; read < length;)
            {
                var count = stream.Read(buffer, read, length - read);
                if (count <= 0)
                {
                    throw new IOException("connection closed");
                }

                read += count;
            }

            return buffer;
        }
    }
}

/*
 * Integration tests that talk to one running XD server over loopback TCP, each from its own
 * 127.0.0.x source address, and check what lands in the server's message queue, what the server
 * sends back to a device, and how auto-configuration changes the devices file. All tests share a
 * single ServerFixture, and assembly-level parallelization is off so that the tests never
 * interleave against that server or the static UserManager.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using com.obvevo.Common;
using com.obvevo.XD_Server;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace XDServer.Tests
{
    public class XDServerTests : IClassFixture<ServerFixture>
    {
        private readonly ServerFixture server;

        public XDServerTests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public void DeviceLogsOnAndItsMessagesReachTheQueue()
        {
            using (var device = new Device("127.0.0.2", this.server.Port))
            {
                Assert.Equal(1, device.Send(new LogonMessage { User = "dev2" }));
                // A logon is acknowledged with 1 and shows up in the queue as TargetId 2 from the
                // logged-on user.
                Assert.NotNull(this.server.Next(m => m.TargetId == 2 && m.Sender == "dev2"));

                device.Send(new StringMessage { Message = "hello" });
                Assert.NotNull(this.server.Next(m => m.MsgData == "hello" && m.Sender == "dev2"));

                // The F-prefixed frame fields map one-to-one onto the queue message's Sender,
                // TargetId, DoCmd, MsgData, Receiver and ResponseId.
                device.Send(new TPSMessage { FSender = "dev2", FTargetId = 7, FDoCmd = "cmd", FMsgData = "data", FReceiver = "tps", FResponseId = 5 });
                var tps = this.server.Next(m => m.TargetId == 7);
                Assert.Equal(new object[] { "dev2", "cmd", "data", "tps", 5 }, new object[] { tps.Sender, tps.DoCmd, tps.MsgData, tps.Receiver, tps.ResponseId });

                // without a sender the frame is the device's that logged on from its address
                Assert.Equal(1, device.Send(new TPSMessage { FTargetId = 8 }));
                Assert.Equal("dev2", this.server.Next(m => m.TargetId == 8).Sender);
            }
        }

        [Fact]
        public void QueuedTpsMessageReachesTheDeviceOnceItIsOnline()
        {
            using (var device = new Device("127.0.0.3", this.server.Port))
            {
                // TargetId 9 is addressed to the receiver "dev{3}", which has not logged on yet.
                this.server.OutQueue.Send(new TMQeJSMsg { TargetId = 9, Receiver = "dev{3}", MsgData = "for dev3", TimeStamp = DateTime.Now });
                Thread.Sleep(2000); // the device has not logged on yet: the server holds the message

                // Listening starts before the logon so that a message delivered straight after the
                // logon is not missed.
                device.Listen();
                device.Send(new LogonMessage { User = "dev{3}" });
                // Waits up to 25000 ms for the held message to arrive as JSON.
                Assert.True(device.Received.TryTake(out var json, 25000));
                var msg = COMMessage.FromJson<TPSMessage>(Encoding.UTF8.GetBytes(json));
                Assert.Equal(new object[] { "for dev3", 9 }, new object[] { msg.FMsgData, msg.FTargetId });
            }
        }

        [Fact]
        public void AutoConfigurationNamesANewDeviceAndRepliesToIt()
        {
            // The request is access point and key joined by ';'. The key "new-key" gets "eJS131",
            // while "seeded-key" keeps "eJS130" in the tests below.
            Assert.Equal("eJS131", this.server.AutoConfigure("127.0.0.5", "ap1;new-key"));
            Thread.Sleep(500); // the server saves the file after replying
            // Entries are stored as key=name lines.
            Assert.Contains("new-key=eJS131", File.ReadAllLines(this.server.DevicesFile));
        }

        [Fact]
        public void DeviceThatStopsAnsweringIsLoggedOff()
        {
            using (var device = new Device("127.0.0.4", this.server.Port))
            {
                // The device is disposed right after logging on, so it stops answering.
                device.Send(new LogonMessage { User = "dev{4}" });
            }

            // A TargetId 3 entry for the user marks the logoff; the last argument allows a longer
            // wait than the other lookups.
            Assert.NotNull(this.server.Next(m => m.TargetId == 3 && m.Sender == "dev{4}", 25));
        }

        [Fact]
        public void UserListIsACopyThatALogonDoesNotDisturb()
        {
            UserManager.Logon("list1", IPAddress.Parse("127.0.0.9"));
            using (var users = UserManager.GetAllUser().GetEnumerator())
            {
                Assert.True(users.MoveNext());
                UserManager.Logon("list2", IPAddress.Parse("127.0.0.10"));
                // If GetAllUser returned the live collection, this MoveNext after a Logon would
                // throw InvalidOperationException.
                users.MoveNext();
            }

            // Users are static, so they are removed to keep other tests unaffected.
            UserManager.Logoff("list1");
            UserManager.Logoff("list2");
        }

        [Fact]
        public void FrameIsReadWholeAndPingIsAcknowledged()
        {
            // Port 0 lets the OS choose the port, while the address keeps this client distinct.
            using (var client = new TcpClient(new IPEndPoint(IPAddress.Parse("127.0.0.8"), 0)))
            {
                client.Connect(IPAddress.Loopback, this.server.Port);
                var stream = client.GetStream();
                var body = Encoding.UTF8.GetBytes("{\"AppID\":99}");
                // Frames carry a 4-byte length prefix in host byte order.
                stream.Write(BitConverter.GetBytes(body.Length), 0, 4);
                // Sending the body in two parts with a pause checks that the server waits for the
                // whole length before parsing.
                stream.Write(body, 0, 5);
                Thread.Sleep(300);
                stream.Write(body, 5, body.Length - 5);
                Assert.Equal(1, stream.ReadByte());
                // An unrecognised AppID is reported as TargetId 500.
                Assert.NotNull(this.server.Next(m => m.TargetId == 500 && m.MsgData == "unknown Message: 99"));

                // A one-byte frame holding 1 is a ping, which the server also acknowledges with 1.
                stream.Write(BitConverter.GetBytes(1), 0, 4);
                stream.WriteByte(1);
                Assert.Equal(1, stream.ReadByte());
            }
        }

        [Fact]
        public void UnknownAccessPointAndMalformedRequestAreRefused()
        {
            // An unknown access point is refused and its key is not saved.
            Assert.Null(this.server.AutoConfigure("127.0.0.7", "other;other-key"));
            Assert.DoesNotContain("other-key", File.ReadAllText(this.server.DevicesFile));
            Assert.Null(this.server.AutoConfigure("127.0.0.7", "{garbage}"));
            Assert.Equal("eJS130", this.server.AutoConfigure("127.0.0.7", "ap1;seeded-key"));
        }

        [Fact]
        public void DevicesFileOfAnEarlierRunIsKept()
        {
            // "seeded-key" is already in the devices file at startup, so its name comes from that
            // file.
            Assert.Equal("eJS130", this.server.AutoConfigure("127.0.0.6", "ap1;seeded-key"));
        }
    }
}

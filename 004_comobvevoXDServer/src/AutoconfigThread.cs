/*
 * Hands out device ids over UDP. Each request is UTF-16 text of the form "accessPoint;deviceKey;…"
 * received on the auto-config port, and only requests whose first field is a configured access
 * point (or when "*" is configured) are answered. The device key is mapped to an id of the form
 * eJS<n>; new mappings are added to the dictionary and rewritten to the devices file as key=value
 * lines. The id is sent back to the sender's address on UDP port 9095, and then the id is logged
 * on in UserManager with that address. The dictionary is loaded from the file in the constructor
 * before the receive thread starts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace com.obvevo.XD_Server
{
    internal class AutoConfigThread
    {
        /// <summary>
        /// Keys are device keys taken from the second request field, and values are assigned ids.
        /// The dictionary is also the lock that serialises request handling with SaveDeviceList.
        /// </summary>
        private readonly Dictionary<string, string> _deviceList;
        private readonly List<string> _accessPoints = new List<string>();
        private readonly int _localPort;
        private readonly Thread _thread;
        private readonly int _firstDevice = 130;
        /// <summary>
        /// Set while loading to one above the highest numeric id in the file. For example, a stored
        /// eJS135 leaves it at 136.
        /// </summary>
        private int _currentDevice;
        private readonly string devicesFile;
        private readonly IPAddress address;

        public AutoConfigThread(IPAddress address, int autoConfigPort, string accessPoints, string devicesFile)
        {
            this.devicesFile = devicesFile;
            this.address = address;
            _localPort = autoConfigPort;
            // Entries are trimmed and lower-cased, so "AP1, *" becomes "ap1" and "*". An incoming
            // first field is only lower-cased before it is compared.
            foreach (var ap in accessPoints.Split(','))
            {
                _accessPoints.Add(ap.Trim().ToLower());
            }

            _deviceList = new Dictionary<string, string>();
            _currentDevice = _firstDevice;

            _thread = new Thread(Run) { IsBackground = true };
            // Loading comes before Start, so the receive thread never sees a half-filled
            // dictionary.
            LoadDeviceList();
            _thread.Start();
        }

        private void LoadDeviceList()
        {
            // A missing file is created empty, and the method returns with nothing loaded.
            if(!File.Exists(devicesFile)) 
            {
                File.Create(devicesFile).Close();
                return;
            }

            var file = new StreamReader(devicesFile);
            while (!file.EndOfStream)
            {
                var line = file.ReadLine();
                var parts = line.Split('=');

                // Lines that do not split into exactly two parts on '=' are skipped. A repeated
                // key keeps the value from its last line.
                if (parts.Length == 2)
                {
                    _deviceList[parts[0]] = parts[1];

                    int id;
                    // Strips an "eJS" prefix before parsing, so both "eJS131" and "131" count as
                    // 131.
                    if (Int32.TryParse(parts[1].StartsWith("eJS") ? parts[1].Substring(3) : parts[1], out id))
                    {
                        if(_currentDevice <= id)
                            _currentDevice =  id + 1;
                    }
                }
            }
            file.Close();
        }

        private void SaveDeviceList()
        {
            lock (_deviceList)
            {
                // Rewrites the whole file from the dictionary. The lock is re-entrant, so Run can
                // call this while it already holds the same lock.
                var file = new StreamWriter(devicesFile);
                foreach (String key in _deviceList.Keys)
                {
                    file.WriteLine(key + "=" + _deviceList[key]);
                }
                file.Close();
            }
        }

        private string FindNextId()
        {
            // Scans upward from 130 and returns the first eJS<n> not already used as a value, so
            // gaps are filled. For example, with eJS130 and eJS132 taken, it returns eJS131.
            int startId = _firstDevice;
            string name;
            while (true)
            {
                name = "eJS" + string.Format("{0}", startId);
                if (!_deviceList.ContainsValue(name))
                {
                    break;
                }
                startId++;
            }

            return name;
        }

        private void Run()
        {
            ServerCore.WriteLine("AutoConfigThread Listening at Port " + _localPort);
            UdpClient listener;
            try
            {
                // If the bind fails, the thread ends quietly and no auto-configuration is served.
                listener = new UdpClient(new IPEndPoint(address, _localPort)) { EnableBroadcast = true };
            } 
            catch(Exception) 
            {
                return;
            }
            var senderEndPoint = new IPEndPoint(0, 0);

            while (true)
            {
                try
                {
                    var bytes = listener.Receive(ref senderEndPoint);
                    // Requests are decoded as UTF-16 (Encoding.Unicode), which is the same
                    // encoding SendConfig uses for the reply.
                    var request = Encoding.Unicode.GetString(bytes, 0, bytes.Length);
                    ServerCore.WriteLine("Received data from: {0}: {1}", senderEndPoint, request);

                    var fields = request.Split(';');
                    if (fields.Length < 2)
                    {
                        // A request with fewer than two fields is reported through the catch
                        // below, and the loop goes on with the next datagram.
                        throw new Exception("Data not correct: " + request);
                    }

                    if (_accessPoints.Contains(fields[0].ToLower()) || _accessPoints.Contains("*"))
                    {
                        if (_accessPoints.Contains("*"))
                        {
                            ServerCore.WriteLine("* => Accept any Access Points");
                        }

                        lock (_deviceList)
                        {
                            string deviceId;
                            // A known key gets its stored id again. Only a new key causes an id to
                            // be allocated and the file to be rewritten.
                            if (_deviceList.ContainsKey(fields[1]))
                            {
                                deviceId = _deviceList[fields[1]];
                                SendConfig(senderEndPoint, deviceId);
                            }
                            else
                            {
                                deviceId = FindNextId();
                                _deviceList.Add(fields[1], deviceId);
                                SendConfig(senderEndPoint, deviceId);

                                SaveDeviceList();
                            }
                            
                            // Runs under the dictionary lock, and it also runs for known keys, so
                            // every accepted request refreshes the id's address.
                            UserManager.Logon(deviceId, senderEndPoint.Address);
                        }
                    }
                }
                catch (Exception e)
                {
                    ServerCore.WriteLine("{0}", e.Message);
                    ServerCore.WriteLine("Error sending config{0}", e.Message);
                }
            }
        }

        private static void SendConfig(IPEndPoint remoteIPEndPoint, string device)
        {
            // Waits 250 ms, then sends the id from a fresh UdpClient to port 9095 at the
            // requester's address, whatever port the request came from.
            Thread.Sleep(250);
            using (var client = new UdpClient())
            {
                var bytes = new UnicodeEncoding().GetBytes(device);
                var endPoint = new IPEndPoint(remoteIPEndPoint.Address, 9095);
                // This changes the caller's endpoint object. Run's next Receive overwrites that
                // object, and Logon uses only its Address.
                remoteIPEndPoint.Port = 9095;
                client.Send(bytes, bytes.Length, endPoint);
            }

            ServerCore.WriteLine("send configuration to: " + remoteIPEndPoint + ": " + device);
        }
    }
}

// Stand-in for the TCP transport of Crestron's driver SDK: real TCP over System.Net.Sockets.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Crestron.RAD.Common.Transports
{
    public class TcpTransport : ISerialTransport
    {
        private IPAddress _address;
        private int _port;
        private TcpClient _client;

        public Action<string> DataHandler { get; set; }
        public bool EnableAutoReconnect { get; set; }
        public bool EnableLogging { get; set; }

        public void Initialize(IPAddress ipAddress, int port)
        {
            _address = ipAddress;
            _port = port;
        }

        /// <summary>
        /// Connects, then reads on a background thread; a lost connection is made again each
        /// second while EnableAutoReconnect is set.
        /// </summary>
        public void Start()
        {
            var client = Open();
            new Thread(() => Run(client)) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Writes the text; without a working connection it is dropped and logged.
        /// </summary>
        public void Send(string message)
        {
            var data = Encoding.ASCII.GetBytes(message);
            if (_client != null)
            {
                try
                {
                    _client.GetStream().Write(data, 0, data.Length);
                    return;
                }
                catch (Exception ex) when (ex is InvalidOperationException || ex is IOException)
                {
                }
            }
            Log("not connected, not sent: " + message.Trim());
        }

        private TcpClient Open()
        {
            var client = new TcpClient();
            try
            {
                client.Connect(_address, _port);
                Log("connected to " + _address + ":" + _port);
                return _client = client;
            }
            catch (SocketException ex)
            {
                client.Dispose();
                Log(ex.Message);
                return null;
            }
        }

        private void Run(TcpClient client)
        {
            var buffer = new byte[1024];
            while (true)
            {
                if (client != null)
                {
                    try
                    {
                        int n;
                        while ((n = client.GetStream().Read(buffer, 0, buffer.Length)) > 0)
                            DataHandler?.Invoke(Encoding.ASCII.GetString(buffer, 0, n));
                    }
                    catch (IOException)
                    {
                    }
                    client.Dispose();
                    Log("disconnected");
                }
                if (!EnableAutoReconnect)
                    return;
                Thread.Sleep(1000);
                client = Open();
            }
        }

        private void Log(string message)
        {
            if (EnableLogging)
                Console.WriteLine("TcpTransport: " + message);
        }
    }
}

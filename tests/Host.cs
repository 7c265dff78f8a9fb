using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Crestron.RAD.Common.Interfaces;
using Xunit;

namespace EvoIp.CrestronHome.Tests
{
    /// <summary>
    /// The driver as the host starts it, connected to a listener that plays the controller.
    /// </summary>
    internal sealed class Host : IDisposable
    {
        private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
        private readonly TcpClient _controller;
        private int _syncs;

        public readonly EvoIpAvSwitcherTcp Driver = new EvoIpAvSwitcherTcp { EnableAutoReconnect = false };

        public Host()
        {
            _listener.Start();
            ((ITcp)Driver).Initialize(IPAddress.Loopback, ((IPEndPoint)_listener.LocalEndpoint).Port);
            Driver.Connect();
            _controller = _listener.AcceptTcpClient();
            _controller.ReceiveTimeout = 5000;
        }

        /// <summary>
        /// The output's video and audio source, as "video/audio".
        /// </summary>
        public string Source(string outputId)
        {
            var output = Driver.Outputs.Single(o => o.Id == outputId);
            return output.VideoSourceExtenderId + "/" + output.AudioSourceExtenderId;
        }

        /// <summary>
        /// The next line the controller got, with its line end.
        /// </summary>
        public string Received()
        {
            var line = new StringBuilder();
            int b;
            while (!line.ToString().EndsWith("\n") && (b = _controller.GetStream().ReadByte()) >= 0)
                line.Append((char)b);
            return line.ToString();
        }

        public void Write(string text)
        {
            var data = Encoding.ASCII.GetBytes(text);
            _controller.GetStream().Write(data, 0, data.Length);
        }

        /// <summary>
        /// Sends the reply lines, then a success for rx4 (device 14), and waits until rx4 shows
        /// it, so that every line before it has been handled.
        /// </summary>
        public void Reply(params string[] lines)
        {
            var tx = ++_syncs % 3 + 1;
            Write(string.Concat(lines.Select(l => l + "\r\n")) + "[Success] Set receiver 14 from transmitter " + tx + "\r\n");
            Assert.True(SpinWait.SpinUntil(() => Source("rx4") == "tx" + tx + "/tx" + tx, 5000));
        }

        public void Dispose()
        {
            _controller.Dispose();
            _listener.Stop();
        }
    }
}

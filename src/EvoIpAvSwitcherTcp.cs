/*
 * Connects the switcher driver to the controller over TCP, then builds the EVO-IP protocol on that
 * connection and initializes it with the driver's switcher data.
 */
using System.Net;
using Crestron.RAD.Common.Interfaces;
using Crestron.RAD.Common.Transports;
using Crestron.RAD.DeviceTypes.AudioVideoSwitcher;

namespace EvoIp.CrestronHome
{
    public class EvoIpAvSwitcherTcp : AAudioVideoSwitcher, ITcp
    {
        /// <summary>
        /// Satisfies ITcp explicitly by returning the base class's Port.
        /// </summary>
        int ITcp.Port => base.Port;

        /// <summary>
        /// The host's start: a TCP transport to the controller and the protocol on it.
        /// </summary>
        public void Initialize(IPAddress ipAddress, int port)
        {
            var tcpTransport = new TcpTransport
            {
                EnableAutoReconnect = EnableAutoReconnect,
                EnableLogging = EnableLogging
            };
            tcpTransport.Initialize(ipAddress, port);
            ConnectionTransport = tcpTransport;

            // ConnectionTransport must be set first, because the protocol is built on it.
            AudioVideoSwitcherProtocol = new EvoIpProtocol(ConnectionTransport, Id)
            {
                EnableLogging = EnableLogging
            };
            AudioVideoSwitcherProtocol.Initialize(AudioVideoSwitcherData);
        }
    }
}

using Crestron.RAD.Common.Interfaces;
using Crestron.RAD.DeviceTypes.AudioVideoSwitcher;

namespace EvoIp.CrestronHome
{
    public class EvoIpAvSwitcherTcp : AAudioVideoSwitcher, ITcp
    {
        /// <summary>
        /// Explicit ITcp port, taken from the base switcher's Port.
        /// </summary>
        int ITcp.Port => base.Port;
    }
}

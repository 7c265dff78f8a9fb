/*
 * Runs the switcher driver as a console host. The arguments give the controller address and an
 * optional port, and the driver is set up through its ITcp interface and then connected. Each
 * standard-input line then becomes one video or audio route. After each route the host prints
 * every output's current video and audio source, so the effect of the controller's replies can be
 * watched.
 */
using System;
using System.Net;
using System.Threading;
using Crestron.RAD.Common.Interfaces;

namespace EvoIp.CrestronHome.Example
{
    /// <summary>
    /// Does the host's part: starts the driver against a controller, then routes what standard
    /// input asks for and prints each output's source feedback.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.WriteLine("usage: <controller address> [port]");
                return 1;
            }

            var driver = new EvoIpAvSwitcherTcp { EnableLogging = true };
            // A second argument replaces the port; otherwise the driver's own ITcp port is kept,
            // which DriverTests expects to be 23.
            var port = args.Length > 1 ? int.Parse(args[1]) : ((ITcp)driver).Port;
            ((ITcp)driver).Initialize(IPAddress.Parse(args[0]), port);
            driver.Connect();

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                // A line that is not exactly three words starting with video or audio only prints
                // the syntax and is skipped.
                if (words.Length != 3 || (words[0] != "video" && words[0] != "audio"))
                {
                    Console.WriteLine("video|audio <input id|none> <output id>");
                    continue;
                }

                // The word none becomes a null input, which the driver sends as an unselect
                // (SWITCH 0).
                var input = words[1] == "none" ? null : words[1];
                if (words[0] == "video")
                    driver.RouteVideoInput(input, words[2]);
                else
                    driver.RouteAudioInput(input, words[2]);

                // Gives the controller a moment to answer.
                Thread.Sleep(500);
                foreach (var output in driver.Outputs)
                    Console.WriteLine(output.Id + ": video " + (output.VideoSourceExtenderId ?? "none")
                        + ", audio " + (output.AudioSourceExtenderId ?? "none"));
            }
            return 0;
        }
    }
}

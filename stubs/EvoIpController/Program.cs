// Stand-in for the EVO-IP controller (a device, not rebuilt): on the loopback address it answers
// the switch commands that the driver sends, for the device ids it is given.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;

namespace EvoIpController
{
    public static class Program
    {
        private static readonly Regex SwitchCommand = new Regex(@"^S RX (?<rx>\d+) SWITCH (?:0|(?<tx>\d+) ALL)$");
        private static readonly HashSet<int> Known = new HashSet<int>();
        // The transmitter each receiver shows.
        private static readonly SortedDictionary<int, int> Shows = new SortedDictionary<int, int>();

        /// <summary>
        /// Arguments: the port, then the device ids it knows, as "1-3,11-14".
        /// </summary>
        public static void Main(string[] args)
        {
            foreach (var range in args[1].Split(','))
            {
                var ends = range.Split('-');
                for (var id = int.Parse(ends[0]); id <= int.Parse(ends[ends.Length - 1]); id++)
                    Known.Add(id);
            }

            var listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
            listener.Start();
            Console.WriteLine("controller stand-in listening on " + listener.LocalEndpoint);
            while (true)
            {
                try
                {
                    using (var client = listener.AcceptTcpClient())
                    using (var reader = new StreamReader(client.GetStream()))
                    using (var writer = new StreamWriter(client.GetStream()) { AutoFlush = true, NewLine = "\r\n" })
                    {
                        string line;
                        while ((line = reader.ReadLine()) != null)
                        {
                            Console.WriteLine("controller got: " + line);
                            var reply = Answer(line);
                            if (reply == null)
                                continue;
                            Console.WriteLine("controller answers: " + reply);
                            writer.WriteLine(reply);
                        }
                    }
                }
                catch (IOException ex)
                {
                    Console.WriteLine("controller: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// The reply to a switch, or null for any other line.
        /// </summary>
        private static string Answer(string line)
        {
            var m = SwitchCommand.Match(line.Trim());
            if (!m.Success)
                return null;
            var rx = int.Parse(m.Groups["rx"].Value);
            var unselect = !m.Groups["tx"].Success;
            var tx = unselect ? 0 : int.Parse(m.Groups["tx"].Value);
            var ok = Known.Contains(rx) && (unselect || Known.Contains(tx));
            if (ok)
            {
                Shows[rx] = tx;
                Console.WriteLine("controller shows: " + string.Join(", ", Shows.Select(s => "rx " + s.Key + " tx " + s.Value)));
            }
            return (ok ? "[Success]" : "[Failure]") + " Set receiver " + rx
                + (unselect ? " unselect transmitter" : " from transmitter " + tx);
        }
    }
}

using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Crestron.RAD.Common.BasicDriver;
using Crestron.RAD.Common.Enums;
using Crestron.RAD.Common.Transports;
using Crestron.RAD.DeviceTypes.AudioVideoSwitcher;
using Crestron.RAD.DeviceTypes.AudioVideoSwitcher.Extender;

namespace EvoIp.CrestronHome
{
    /// <summary>
    /// Switching protocol for the EVO-IP controller. Only switching is exposed; nothing is
    /// polled.
    /// </summary>
    public class EvoIpProtocol : AAudioVideoSwitcherProtocol
    {
        private const string Eol = "\r\n";
        private const int MaxBuffer = 4096;

        // The video source each receiver had before our pending switch, kept until the
        // controller confirms or rejects that switch.
        private readonly Dictionary<string, string> _beforePending = new Dictionary<string, string>();
        /// <summary>
        /// Guards _beforePending, which both the send path and the reply handlers read and write.
        /// </summary>
        private readonly object _pendingLock = new object();

        public EvoIpProtocol(ISerialTransport transport, byte id)
            : base(transport, id)
        {
        }

        // ---------- Video routing ----------

        public override void RouteVideoInput(string inputId, string outputId)
        {
            // Video and audio are switched together as one ALL package.
            Route(inputId, outputId, EvoSwitchMode.All);
        }

        public override void RouteAudioInput(string inputId, string outputId)
        {
            // Audio follows video: it is switched with the ALL package in RouteVideoInput.
            if (EnableLogging)
                Log("EVO-IP: audio route " + (inputId ?? "none") + " -> " + outputId + " ignored (ALL switching)");
        }

        private void Route(string inputId, string outputId, EvoSwitchMode mode)
        {
            // outputId is a receiver: move the feedback and send the command.
            // An extender's ApiIdentifier is its EVO-IP device id.
            var output = GetExtenderById(outputId);
            int rx;
            // An extender whose ApiIdentifier is not an integer gets no command and no feedback
            // change.
            if (output == null || !int.TryParse(output.ApiIdentifier, out rx))
            {
                Log("EVO-IP: unknown output '" + outputId + "' - route ignored");
                return;
            }

            AudioVideoExtender input = null;
            int tx = 0;
            // A null or empty inputId keeps tx at 0, which builds the unselect command and clears
            // the feedback.
            if (!string.IsNullOrEmpty(inputId))
            {
                input = GetExtenderById(inputId);
                if (input == null || !int.TryParse(input.ApiIdentifier, out tx))
                {
                    Log("EVO-IP: unknown input '" + inputId + "' - route ignored");
                    return;
                }
            }

            string command;
            // Out-of-range ids throw from the builder. Nothing is sent and the feedback stays put.
            try
            {
                command = EvoIpCommands.Switch(rx, tx, mode);
            }
            catch (ArgumentException ex)
            {
                Log("EVO-IP: " + ex.Message);
                return;
            }

            lock (_pendingLock)
            {
                // Only the first unconfirmed switch records the prior source. After two quick
                // switches, a rejection restores the state before both.
                if (!_beforePending.ContainsKey(output.Id))
                    _beforePending[output.Id] = output.VideoSourceExtenderId;
            }

            // Feedback moves just before the command is sent, so that the reply finds it. A Failure
            // reply for this receiver undoes it through Revert.
            SetRouteFeedback(output, input, mode);

            // Route is only called with All here, so the command is named RouteVideo.
            SendCommand(new CommandSet(mode == EvoSwitchMode.Audio ? "RouteAudio" : "RouteVideo",
                command,
                CommonCommandGroupType.Switching,
                null,
                false,
                CommandPriority.Priority3,
                StandardCommandsEnum.Unknown));
        }

        // ---------- Validation ----------

        protected override ValidatedRxData ResponseValidator(string response, CommonCommandGroupType commandGroup)
        {
            var data = new ValidatedRxData(false, string.Empty);
            if (string.IsNullOrEmpty(response))
                return data;

            // Waits for more data until the buffer ends in CR or LF. At MaxBuffer characters it is
            // parsed as it stands.
            if (!response.EndsWith(Eol, StringComparison.Ordinal)
                && !response.EndsWith("\r", StringComparison.Ordinal)
                && !response.EndsWith("\n", StringComparison.Ordinal)
                && response.Length < MaxBuffer)
                return data;

            // RemoveEmptyEntries drops the empty piece between CR and LF, so each reply line is
            // seen once.
            var lines = response.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var raw in lines)
            {
                var text = raw.Trim();
                if (text.Length == 0)
                    continue;

                if (EnableLogging)
                    Log("EVO-IP RX: " + text);

                HandleRouteEcho(text);
            }

            // Every line has been handled above.
            return new ValidatedRxData(false, string.Empty) { Ignore = true };
        }

        // ---------- Route confirmation ----------
        //
        // Reply forms handled:
        //   [Success] Set receiver 1 from transmitter 2
        //   [Failure] Set receiver 1 from transmitter 2
        //   [Success] Set receiver 1 unselect transmitter
        //   [Success] Set receiver 1 unlocking video signals
        private static readonly Regex RouteReply = new Regex(
            @"\[(?<st>[A-Za-z]+)\]\s*Set\s+receiver\s+(?<rx>\d+)\s*(?<media>[A-Za-z0-9]*)\s+from\s+transmitter\s+(?<tx>\d+)",
            RegexOptions.IgnoreCase);

        private static readonly Regex UnselectReply = new Regex(
            @"\[(?<st>[A-Za-z]+)\]\s*Set\s+receiver\s+(?<rx>\d+)(?:\s+\S+)?\s+unselect\s+transmitter",
            RegexOptions.IgnoreCase);

        private static readonly Regex UnlockReply = new Regex(
            @"\[(?<st>[A-Za-z]+)\]\s*Set\s+receiver\s+(?<rx>\d+)\s+unlocking\s+(?<media>\w+)\s+signals",
            RegexOptions.IgnoreCase);

        private static readonly Regex AnyReceiverReply = new Regex(
            @"\[(?<st>[A-Za-z]+)\]\s*Set\s+receiver\s+(?<rx>\d+)",
            RegexOptions.IgnoreCase);

        private void HandleRouteEcho(string line)
        {
            // A report about another medium says nothing about the package switch.
            var route = RouteReply.Match(line);
            if (route.Success)
            {
                var media = route.Groups["media"].Value.ToLowerInvariant();
                // An empty media group, as in "Set receiver 1 from transmitter 2", counts as the
                // package switch.
                if (media.Length > 0 && media != "all" && media != "video")
                    return;

                Confirm(route, route.Groups["tx"].Value);
                return;
            }

            var unselect = UnselectReply.Match(line);
            if (unselect.Success)
            {
                Confirm(unselect, "0");
                return;
            }

            var unlock = UnlockReply.Match(line);
            if (unlock.Success)
            {
                var media = unlock.Groups["media"].Value.ToLowerInvariant();
                // Unlocking video or all leaves the receiver without a source and is confirmed
                // like an unselect. Other media are ignored.
                if (media == "video" || media == "all")
                    Confirm(unlock, "0");
                return;
            }

            // Any other failure reported for a receiver rolls back its pending route.
            var other = AnyReceiverReply.Match(line);
            // This pattern matches every reply form above, so it must stay last. Unmatched Success
            // lines change nothing.
            if (other.Success && !IsSuccess(other))
                Revert(other);
        }

        private static bool IsSuccess(Match m)
        {
            return string.Equals(m.Groups["st"].Value, "SUCCESS", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Drops leading zeros so "007" looks up receiver 7. Digits too long for int are returned
        /// unchanged.
        /// </summary>
        private static string Unpad(string digits)
        {
            int n;
            return int.TryParse(digits, out n) ? n.ToString() : digits;
        }

        private void Confirm(Match m, string txDigits)
        {
            if (!IsSuccess(m))
            {
                Revert(m);
                return;
            }

            var output = GetExtenderByApiIdentifier(Unpad(m.Groups["rx"].Value));
            if (output == null)
                return;

            AudioVideoExtender input = null;
            var tx = Unpad(txDigits);
            // "0" means no source, so the feedback is cleared. A transmitter this driver does not
            // know also leaves input null.
            if (tx != "0")
                input = GetExtenderByApiIdentifier(tx);

            // Clearing the entry lets the next switch record a fresh prior source.
            lock (_pendingLock)
                _beforePending.Remove(output.Id);

            // The confirmed route is published for both video and audio.
            SetRouteFeedback(output, input, EvoSwitchMode.All);
        }

        private void Revert(Match m)
        {
            // Restore the source that was in force before our command.
            var output = GetExtenderByApiIdentifier(Unpad(m.Groups["rx"].Value));
            if (output == null)
                return;

            string before;
            bool known;
            lock (_pendingLock)
            {
                known = _beforePending.TryGetValue(output.Id, out before);
                // The entry is dropped either way. A failure with no pending switch only logs.
                _beforePending.Remove(output.Id);
            }

            Log("EVO-IP: controller rejected a command for receiver " + output.ApiIdentifier
                + (known ? " - restoring previous source" : string.Empty));

            if (known)
            {
                // Video and audio both take the recorded video source, since they are switched as
                // one package.
                output.VideoSourceExtenderId = before;
                output.AudioSourceExtenderId = before;
            }
        }

        private static void SetRouteFeedback(AudioVideoExtender output, AudioVideoExtender input, EvoSwitchMode mode)
        {
            string id = input == null ? null : input.Id;
            // An audio-only switch leaves the video feedback alone.
            if (mode != EvoSwitchMode.Audio)
                output.VideoSourceExtenderId = id;
            output.AudioSourceExtenderId = id;
        }
    }
}

/*
 * Builds the text lines the EVO-IP controller accepts, each ending in CR LF, so one returned
 * string is one complete command. Builders check ids, ports and numeric limits before composing
 * the line, and throw ArgumentOutOfRangeException or ArgumentException instead of returning
 * partial text. Receiver and transmitter setters share the private Rx and Tx helpers, which add
 * the "S RX id" or "S TX id" prefix and the suffix. Status reads, presets and wall commands
 * compose their own prefixes.
 */
using System;

namespace EvoIp.CrestronHome
{
    /// <summary>
    /// EVO-IP controller command strings. Pure text builders with no protocol dependencies.
    ///
    /// Addressing: receiver and transmitter ids are device ids only (1..762).
    /// </summary>
    public static class EvoIpCommands
    {
        /// <summary>
        /// CR LF terminator that each command builder adds, either through the Rx and Tx helpers or
        /// directly.
        /// </summary>
        public const string Suffix = "\r\n";
        /// <summary>
        /// Inclusive bounds for receiver and transmitter ids, enforced by CheckId.
        /// </summary>
        public const int MinId = 1;
        public const int MaxId = 762;

        // ---------- Switching ----------

        /// <summary>
        /// Switch source <paramref name="tx"/> to receiver <paramref name="rx"/>, acting on
        /// <paramref name="mode"/>. tx==0 unselects the source.
        /// </summary>
        public static string Switch(int rx, int tx, EvoSwitchMode mode)
        {
            // rx is checked first, so a bad receiver throws even when tx is 0.
            CheckId(rx, "rx");
            // tx 0 skips both the transmitter check and the mode word: Switch(3, 0,
            // EvoSwitchMode.Video) gives "S RX 3 SWITCH 0" plus CR LF.
            if (tx == 0)
                return "S RX " + rx + " SWITCH 0" + Suffix;
            CheckId(tx, "tx");
            // Switch(3, 5, EvoSwitchMode.All) gives "S RX 3 SWITCH 5 ALL" plus CR LF.
            return "S RX " + rx + " SWITCH " + tx + " " + ModeText(mode) + Suffix;
        }

        public static string ModeText(EvoSwitchMode mode)
        {
            switch (mode)
            {
                case EvoSwitchMode.Video: return "VIDEO";
                case EvoSwitchMode.Audio: return "AUDIO";
                case EvoSwitchMode.Ir: return "IR";
                case EvoSwitchMode.Rs232: return "RS232";
                case EvoSwitchMode.Usb: return "USB";
                case EvoSwitchMode.Cec: return "CEC";
                // Covers All and any integer cast to EvoSwitchMode outside the named values, so an
                // unknown mode is sent as ALL.
                default: return "ALL";
            }
        }

        // ---------- Receivers ----------

        public static string RxStatus(int rx) { return "R RX " + Id(rx) + " STATUS" + Suffix; }
        /// <summary>
        /// Setters build "S RX &lt;id&gt; &lt;body&gt;" through Rx; for example, RxReboot(4) gives
        /// "S RX 4 REBOOT" plus CR LF, whereas RxStatus uses the read form "R RX".
        /// </summary>
        public static string RxReboot(int rx) { return Rx(rx, "REBOOT"); }
        public static string RxLed(int rx, bool on) { return Rx(rx, on ? "LED ON" : "LED OFF"); }
        public static string RxOutput(int rx, bool on) { return Rx(rx, on ? "OUTPUT ON" : "OUTPUT OFF"); }
        public static string RxOutputMute(int rx, bool mute) { return Rx(rx, mute ? "OUTPUT MUTE ON" : "OUTPUT MUTE OFF"); }
        public static string RxIrVoltage(int rx, bool twelveVolt) { return Rx(rx, twelveVolt ? "IR VOL 12V" : "IR VOL 5V"); }
        public static string RxIoVoltage(int rx, bool twelveVolt) { return Rx(rx, twelveVolt ? "IO VOL 12V" : "IO VOL 5V"); }
        /// <summary>
        /// Port limits the IO port to 1 or 2, so RxIoDirection(2, 1, true) gives "S RX 2 IO 1 DIR
        /// OUT".
        /// </summary>
        public static string RxIoDirection(int rx, int port, bool output) { return Rx(rx, "IO " + Port(port) + " DIR " + (output ? "OUT" : "IN")); }
        public static string RxIoOut(int rx, int port, bool high) { return Rx(rx, "IO " + Port(port) + " OUT " + (high ? "1" : "0")); }
        /// <summary>
        /// Relay numbers also go through Port, so only relays 1 and 2 are accepted; the state word
        /// carries its own leading space.
        /// </summary>
        public static string RxRelay(int rx, int relay, bool closed) { return Rx(rx, "RELAY " + Port(relay) + (closed ? " CLOSE" : " OPEN")); }
        /// <summary>
        /// OneOf trims and upper-cases the value, so " hor " becomes "HOR"; anything outside the
        /// listed words throws.
        /// </summary>
        public static string RxFlip(int rx, string flip) { return Rx(rx, "OUTPUT FLIP " + OneOf(flip, "OFF", "HOR", "VER")); }
        public static string RxArp(int rx, string arp) { return Rx(rx, "ARP " + OneOf(arp, "ARC", "SPDIF")); }
        public static string RxEarcDowngrade(int rx, bool on) { return Rx(rx, on ? "EARC DOWNGRADE ON" : "EARC DOWNGRADE OFF"); }
        public static string RxSac(int rx, string sac) { return Rx(rx, "SAC " + OneOf(sac, "OFF", "CEC", "ARC")); }
        public static string RxUsbData(int rx, bool on) { return Rx(rx, on ? "USB DATA ON" : "USB DATA OFF"); }
        public static string RxOsdMute(int rx, bool on) { return Rx(rx, on ? "CUSTOM OSD MUTE ON" : "CUSTOM OSD MUTE OFF"); }
        /// <summary>
        /// The osd range is checked before the receiver id, so when both are bad the osd error is
        /// the one reported.
        /// </summary>
        public static string RxCustomOsd(int rx, int osd) { Range(osd, 1, 7, "osd"); return Rx(rx, "CUSTOM OSD " + osd); }
        public static string RxCyclePlay(int rx, bool on) { return Rx(rx, on ? "CYCLE PLAY ON" : "CYCLE PLAY OFF"); }
        public static string RxCyclePlayInterval(int rx, int seconds) { Range(seconds, 3, 998, "seconds"); return Rx(rx, "CYCLE PLAY INTERVAL " + seconds); }
        public static string RxCyclePlaySource(int rx, int src) { return Rx(rx, "CYCLE PLAY SOURCE " + src); }
        public static string RxOutputResolution(int rx, int code) { Range(code, 0, 13, "code"); return Rx(rx, "OUTPUT RESOLUTION " + code); }
        public static string RxOutputRotate(int rx, int code) { Range(code, 0, 3, "code"); return Rx(rx, "OUTPUT ROTATE " + code); }
        /// <summary>
        /// Name turns line breaks into spaces and cuts the text to 16 characters before it is
        /// appended.
        /// </summary>
        public static string RxName(int rx, string name) { return Rx(rx, "NAME " + Name(name)); }

        /// <summary>
        /// Store the receiver -> source mapping as preset slot 1..10.
        /// </summary>
        public static string RxAddPreset(int rx, int preset, int tx)
        {
            // Checks run on preset, then tx, then rx inside Id; RxAddPreset(5, 2, 9) gives "ADD
            // PRESET 2 RX 5 SOURCE 9" plus CR LF.
            Range(preset, 1, 10, "preset");
            CheckId(tx, "tx");
            return "ADD PRESET " + preset + " RX " + Id(rx) + " SOURCE " + tx + Suffix;
        }

        public static string RxDeletePreset(int rx, int preset)
        {
            Range(preset, 1, 10, "preset");
            return "DEL PRESET " + preset + " RX " + Id(rx) + Suffix;
        }

        // ---------- Transmitters ----------

        public static string TxStatus(int tx) { return "R TX " + Id(tx) + " STATUS" + Suffix; }
        /// <summary>
        /// Transmitter setters mirror the receiver ones through Tx, producing "S TX &lt;id&gt;
        /// &lt;body&gt;".
        /// </summary>
        public static string TxReboot(int tx) { return Tx(tx, "REBOOT"); }
        public static string TxLed(int tx, bool on) { return Tx(tx, on ? "LED ON" : "LED OFF"); }
        public static string TxPreviewOn(int tx) { return Tx(tx, "PREVIEW ON"); }
        public static string TxPreviewPhoto(int tx, int photo) { Range(photo, 1, 17, "photo"); return Tx(tx, "PREVIEW " + photo); }
        public static string TxSignalMute(int tx, bool mute) { return Tx(tx, mute ? "MUTE ON" : "MUTE OFF"); }
        public static string TxAudioInput(int tx, bool analog) { return Tx(tx, analog ? "AUDIO INPUT ANA" : "AUDIO INPUT HDMI"); }
        public static string TxIrVoltage(int tx, bool twelveVolt) { return Tx(tx, twelveVolt ? "IR VOL 12V" : "IR VOL 5V"); }
        public static string TxIoVoltage(int tx, bool twelveVolt) { return Tx(tx, twelveVolt ? "IO VOL 12V" : "IO VOL 5V"); }
        public static string TxIoDirection(int tx, int port, bool output) { return Tx(tx, "IO " + Port(port) + " DIR " + (output ? "OUT" : "IN")); }
        public static string TxIoOut(int tx, int port, bool high) { return Tx(tx, "IO " + Port(port) + " OUT " + (high ? "1" : "0")); }
        public static string TxRelay(int tx, int relay, bool closed) { return Tx(tx, "RELAY " + Port(relay) + (closed ? " CLOSE" : " OPEN")); }
        public static string TxSac(int tx, string sac) { return Tx(tx, "SAC " + OneOf(sac, "OFF", "CEC", "ARC")); }
        /// <summary>
        /// Only tx is range-checked; rx is written into the body as given.
        /// </summary>
        public static string TxArcSwitch(int tx, int rx) { return Tx(tx, "SWITCH " + rx + " ARC"); }
        public static string TxName(int tx, string name) { return Tx(tx, "NAME " + Name(name)); }

        // ---------- Video wall ----------

        public static string WallStatus(int wall) { return "R WALL " + wall + " STATUS" + Suffix; }
        public static string WallCreate(int wall) { return "CRE WALL " + wall + Suffix; }
        /// <summary>
        /// Columns and rows are each limited to 1..25, so WallSize(1, 4, 3) gives "S WALL 1 C 4 R
        /// 3" plus CR LF.
        /// </summary>
        public static string WallSize(int wall, int columns, int rows) { Range(columns, 1, 25, "columns"); Range(rows, 1, 25, "rows"); return "S WALL " + wall + " C " + columns + " R " + rows + Suffix; }
        public static string WallName(int wall, string name) { return "S WALL " + wall + " NAME " + Name(name) + Suffix; }
        public static string WallApply(int wall) { return "S WALL " + wall + " APPLY" + Suffix; }
        public static string WallDeactivate(int wall) { return "S WALL " + wall + " DEACT" + Suffix; }
        public static string WallDelete(int wall) { return "DEL WALL " + wall + Suffix; }
        public static string WallPresetApply(int preset) { return "S PRESET " + preset + " APPLY" + Suffix; }
        public static string WallPresetAdd(int preset, int wall) { return "ADD PRESET " + preset + " WALL " + wall + Suffix; }
        public static string WallPresetDelete(int preset, int wall) { return "DEL PRESET " + preset + " WALL " + wall + Suffix; }

        // ---------- helpers ----------

        private static string Rx(int rx, string body) { return "S RX " + Id(rx) + " " + body + Suffix; }
        private static string Tx(int tx, string body) { return "S TX " + Id(tx) + " " + body + Suffix; }

        /// <summary>
        /// Returns the id unchanged so it can sit inline in a concatenation; the exception names
        /// the parameter "id".
        /// </summary>
        private static int Id(int id) { CheckId(id, "id"); return id; }

        private static void CheckId(int id, string name)
        {
            if (id < MinId || id > MaxId)
                throw new ArgumentOutOfRangeException(name, id, "EVO-IP ids are " + MinId + ".." + MaxId);
        }

        private static int Port(int port) { Range(port, 1, 2, "port"); return port; }

        /// <summary>
        /// Inclusive on both ends; the parameter name is reused in the exception message, as in
        /// "seconds must be 3..998".
        /// </summary>
        private static void Range(int value, int min, int max, string name)
        {
            if (value < min || value > max)
                throw new ArgumentOutOfRangeException(name, value, name + " must be " + min + ".." + max);
        }

        private static string OneOf(string value, params string[] allowed)
        {
            // Null becomes empty, which matches none of the allowed words and so throws; the
            // comparison is case-sensitive against the already upper-cased value.
            var normalised = (value ?? string.Empty).Trim().ToUpperInvariant();
            foreach (var a in allowed)
                if (a == normalised)
                    return normalised;
            throw new ArgumentException("Expected one of: " + string.Join(", ", allowed), "value");
        }

        private static string Name(string name)
        {
            // CR and LF become spaces, so a name cannot end the command line early or start
            // another; whitespace-only input trims to empty and throws below.
            var clean = (name ?? string.Empty).Replace("\r", " ").Replace("\n", " ").Trim();
            if (clean.Length == 0)
                throw new ArgumentException("Name is empty", "name");
            // Truncation comes after Trim, so "Living Room Display TV" becomes "Living Room Disp",
            // and a cut can end in a space.
            return clean.Length <= 16 ? clean : clean.Substring(0, 16);
        }
    }
}

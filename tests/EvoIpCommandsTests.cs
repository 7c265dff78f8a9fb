/*
 * Pins the exact text of each EvoIpCommands builder, which are imported statically and called by
 * bare name. The builders cover switch, receiver, transmitter, video-wall and preset commands, and
 * each ends in CRLF except ModeText, which gives the bare mode word. The later tests check that
 * out-of-range ids and values throw ArgumentOutOfRangeException and that bad choices or names
 * throw ArgumentException. They also check how choices and names are normalised and which argument
 * is reported first when several are bad.
 */
using System;
using Xunit;
using static EvoIp.CrestronHome.EvoIpCommands;

namespace EvoIp.CrestronHome.Tests
{
    public class EvoIpCommandsTests
    {
        [Fact]
        public void SwitchingBuilders()
        {
            Assert.Equal("S RX 3 SWITCH 12 ALL\r\n", Switch(3, 12, EvoSwitchMode.All));
            Assert.Equal("S RX 762 SWITCH 1 VIDEO\r\n", Switch(762, 1, EvoSwitchMode.Video));
            // Transmitter 0 means unselect, so the mode word is dropped even though Audio was
            // asked for.
            Assert.Equal("S RX 5 SWITCH 0\r\n", Switch(5, 0, EvoSwitchMode.Audio));
            // Each mode has its own word, and a value outside the enum, here 99, falls back to
            // ALL.
            Assert.Equal("AUDIO IR RS232 USB CEC ALL", string.Join(" ", ModeText(EvoSwitchMode.Audio), ModeText(EvoSwitchMode.Ir),
                ModeText(EvoSwitchMode.Rs232), ModeText(EvoSwitchMode.Usb), ModeText(EvoSwitchMode.Cec), ModeText((EvoSwitchMode)99)));
        }

        [Fact]
        public void ReceiverBuilders()
        {
            Assert.Equal("R RX 1 STATUS\r\n", RxStatus(1));
            // Flags map to word pairs: OFF for false and ON for true, 12V for a true IR voltage,
            // OUT for a true IO direction, 0 for a false IO output and CLOSE for a true relay.
            Assert.Equal(string.Concat("S RX 1 REBOOT\r\n", "S RX 1 LED OFF\r\n", "S RX 1 OUTPUT ON\r\n", "S RX 1 OUTPUT MUTE ON\r\n",
                "S RX 1 IR VOL 12V\r\n", "S RX 1 IO VOL 5V\r\n", "S RX 1 IO 2 DIR OUT\r\n", "S RX 1 IO 1 OUT 0\r\n",
                "S RX 1 RELAY 2 CLOSE\r\n", "S RX 1 OUTPUT FLIP VER\r\n", "S RX 1 ARP SPDIF\r\n", "S RX 1 EARC DOWNGRADE ON\r\n",
                "S RX 1 SAC CEC\r\n", "S RX 1 USB DATA OFF\r\n", "S RX 1 CUSTOM OSD MUTE ON\r\n", "S RX 1 CUSTOM OSD 7\r\n",
                "S RX 1 CYCLE PLAY OFF\r\n", "S RX 1 CYCLE PLAY INTERVAL 3\r\n", "S RX 1 CYCLE PLAY SOURCE 4\r\n",
                "S RX 1 OUTPUT RESOLUTION 13\r\n", "S RX 1 OUTPUT ROTATE 3\r\n", "S RX 1 NAME Lounge\r\n"),
                string.Concat(RxReboot(1), RxLed(1, false), RxOutput(1, true), RxOutputMute(1, true),
                RxIrVoltage(1, true), RxIoVoltage(1, false), RxIoDirection(1, 2, true), RxIoOut(1, 1, false),
                RxRelay(1, 2, true), RxFlip(1, "VER"), RxArp(1, "SPDIF"), RxEarcDowngrade(1, true),
                RxSac(1, "CEC"), RxUsbData(1, false), RxOsdMute(1, true), RxCustomOsd(1, 7),
                RxCyclePlay(1, false), RxCyclePlayInterval(1, 3), RxCyclePlaySource(1, 4),
                RxOutputResolution(1, 13), RxOutputRotate(1, 3), RxName(1, "Lounge")));
        }

        [Fact]
        public void TransmitterBuilders()
        {
            Assert.Equal("R TX 2 STATUS\r\n", TxStatus(2));
            // For transmitters, TxAudioInput true gives ANA, TxIrVoltage false gives 5V,
            // TxIoDirection false gives IN and TxRelay false gives OPEN.
            Assert.Equal(string.Concat("S TX 2 REBOOT\r\n", "S TX 2 LED ON\r\n", "S TX 2 PREVIEW ON\r\n", "S TX 2 PREVIEW 17\r\n",
                "S TX 2 MUTE ON\r\n", "S TX 2 AUDIO INPUT ANA\r\n", "S TX 2 IR VOL 5V\r\n", "S TX 2 IO VOL 12V\r\n",
                "S TX 2 IO 1 DIR IN\r\n", "S TX 2 IO 2 OUT 1\r\n", "S TX 2 RELAY 1 OPEN\r\n", "S TX 2 SAC ARC\r\n",
                "S TX 2 SWITCH 5 ARC\r\n", "S TX 2 NAME Blu-ray\r\n"),
                string.Concat(TxReboot(2), TxLed(2, true), TxPreviewOn(2), TxPreviewPhoto(2, 17),
                TxSignalMute(2, true), TxAudioInput(2, true), TxIrVoltage(2, false), TxIoVoltage(2, true),
                TxIoDirection(2, 1, false), TxIoOut(2, 2, true), TxRelay(2, 1, false), TxSac(2, "ARC"),
                TxArcSwitch(2, 5), TxName(2, "Blu-ray")));
        }

        [Fact]
        public void VideoWallBuilders()
        {
            // Wall size takes columns then rows, so (3, 25, 1) reads C 25 R 1. Create and delete
            // begin with CRE and DEL instead of S.
            Assert.Equal(string.Concat("R WALL 3 STATUS\r\n", "CRE WALL 3\r\n", "S WALL 3 C 25 R 1\r\n", "S WALL 3 NAME Lobby\r\n",
                "S WALL 3 APPLY\r\n", "S WALL 3 DEACT\r\n", "DEL WALL 3\r\n"),
                string.Concat(WallStatus(3), WallCreate(3), WallSize(3, 25, 1), WallName(3, "Lobby"),
                WallApply(3), WallDeactivate(3), WallDelete(3)));
        }

        [Fact]
        public void PresetBuilders()
        {
            // RxAddPreset takes receiver, preset, then source, while the text puts the preset
            // first. For example, (4, 10, 2) gives PRESET 10 RX 4 SOURCE 2.
            Assert.Equal(string.Concat("ADD PRESET 10 RX 4 SOURCE 2\r\n", "DEL PRESET 1 RX 4\r\n", "S PRESET 2 APPLY\r\n",
                "ADD PRESET 2 WALL 3\r\n", "DEL PRESET 2 WALL 3\r\n"),
                string.Concat(RxAddPreset(4, 10, 2), RxDeletePreset(4, 1), WallPresetApply(2),
                WallPresetAdd(2, 3), WallPresetDelete(2, 3)));
        }

        [Fact]
        public void IdsPortsAndRangesAreChecked()
        {
            // Device ids run from 1 to 762: 0 and 763 fail, while 762 passes as a receiver in
            // SwitchingBuilders.
            Assert.Throws<ArgumentOutOfRangeException>(() => RxStatus(0));
            Assert.Throws<ArgumentOutOfRangeException>(() => TxLed(763, true));
            Assert.Throws<ArgumentOutOfRangeException>(() => Switch(1, 763, EvoSwitchMode.All));
            // Relays and IO ports count from 1, so relay 3 and IO port 0 are out of range.
            Assert.Throws<ArgumentOutOfRangeException>(() => RxRelay(1, 3, true));
            Assert.Throws<ArgumentOutOfRangeException>(() => TxIoOut(1, 0, true));
            // Interval 999, 26 rows and preset 0 all fail, while 25 columns and preset 10 pass in
            // the tests above.
            Assert.Throws<ArgumentOutOfRangeException>(() => RxCyclePlayInterval(1, 999));
            Assert.Throws<ArgumentOutOfRangeException>(() => WallSize(1, 1, 26));
            Assert.Throws<ArgumentOutOfRangeException>(() => RxDeletePreset(1, 0));
        }

        [Fact]
        public void ChoicesAreNormalisedAndNamesCleanedAndCut()
        {
            // Choices are trimmed and upper-cased before they are checked, so a padded lower-case
            // hor becomes HOR.
            Assert.Equal("S RX 1 OUTPUT FLIP HOR\r\n", RxFlip(1, " hor "));
            // A null choice, or one not on the list such as ARC2 for SAC, throws instead of being
            // sent.
            Assert.Throws<ArgumentException>(() => RxArp(1, null));
            Assert.Throws<ArgumentException>(() => TxSac(1, "ARC2"));
            // Each CR and LF in a name becomes a space, so a line break cannot end the command
            // line early.
            Assert.Equal("S RX 1 NAME a  b\r\n", RxName(1, "a\r\nb"));
            // Names are cut to 16 characters, so the 17-character input loses its final g.
            Assert.Equal("S WALL 1 NAME 0123456789abcdef\r\n", WallName(1, "0123456789abcdefg"));
            // A name that is only whitespace and line breaks throws, as does a null name.
            Assert.Throws<ArgumentException>(() => TxName(1, " \r\n "));
            Assert.Throws<ArgumentException>(() => RxName(1, null));
        }

        [Fact]
        public void ChecksAreReportedInTheirOrder()
        {
            // tx 0 is valid for a switch, so rx is the argument reported.
            Assert.Equal("rx", Assert.Throws<ArgumentOutOfRangeException>(() => Switch(0, 0, EvoSwitchMode.All)).ParamName);
            // osd 8 is out of range (7 passes above) and is reported ahead of receiver 0.
            Assert.Equal("osd", Assert.Throws<ArgumentOutOfRangeException>(() => RxCustomOsd(0, 8)).ParamName);
            // Preset 11 is reported ahead of both source 0 and receiver 0.
            Assert.Equal("preset", Assert.Throws<ArgumentOutOfRangeException>(() => RxAddPreset(0, 11, 0)).ParamName);
            // With a valid preset, source 0 is reported before receiver 0. Unlike Switch, adding a
            // preset does not accept transmitter 0.
            Assert.Equal("tx", Assert.Throws<ArgumentOutOfRangeException>(() => RxAddPreset(0, 1, 0)).ParamName);
        }
    }
}

/*
 * Checks the switcher driver end to end through a Host helper. Each test routes through
 * host.Driver, feeds controller lines with Reply or raw text with Write, and reads the next sent
 * command with Received. It reads an output's feedback with Source, which shows two ids around a
 * slash and is empty on both sides when nothing is shown. In this setup, outputs rx1 to rx3 are
 * receivers 11 to 13 and inputs tx1 to tx3 are transmitters 1 to 3. Video routes move feedback as
 * soon as they are sent, and replies confirm, clear or roll it back.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Crestron.RAD.Common.Interfaces;
using Crestron.RAD.Common.Transports;
using Crestron.RAD.DeviceTypes.AudioVideoSwitcher;
using Crestron.RAD.DeviceTypes.AudioVideoSwitcher.Extender;
using Xunit;

namespace EvoIp.CrestronHome.Tests
{
    public class DriverTests
    {
        [Fact]
        public void StartAndVideoRouteSendTheSwitchAndMoveFeedbackAtOnce()
        {
            using (var host = new Host())
            {
                Assert.Equal(23, ((ITcp)host.Driver).Port);
                host.Driver.RouteVideoInput("tx2", "rx1");
                // Feedback already shows tx2 here, before the controller has replied.
                Assert.Equal("tx2/tx2", host.Source("rx1"));
                // Receiver 11 is rx1's ApiIdentifier, and a video route is sent with the ALL mode.
                Assert.Equal("S RX 11 SWITCH 2 ALL\r\n", host.Received());
            }
        }

        [Fact]
        public void NoInputUnselectsAndClearsFeedback()
        {
            using (var host = new Host())
            {
                // A confirmed switch first gives rx1 a source, so that the null route has
                // something to clear.
                host.Reply("[Success] Set receiver 11 from transmitter 2");
                host.Driver.RouteVideoInput(null, "rx1");
                Assert.Equal("/", host.Source("rx1"));
                // A null input is sent as transmitter 0, which the command builder writes without
                // a mode.
                Assert.Equal("S RX 11 SWITCH 0\r\n", host.Received());
            }
        }

        [Fact]
        public void AudioRouteSendsNothing()
        {
            using (var host = new Host())
            {
                host.Driver.RouteAudioInput("tx2", "rx1");
                Assert.Equal("/", host.Source("rx1"));
                host.Driver.RouteVideoInput("tx3", "rx2");
                // The next command received is this video one for receiver 12, which shows that
                // the audio route above sent nothing.
                Assert.Equal("S RX 12 SWITCH 3 ALL\r\n", host.Received());
            }
        }

        [Fact]
        public void SuccessConfirmsAndFailureRestoresTheSourceBeforeThePendingSwitch()
        {
            using (var host = new Host())
            {
                host.Driver.RouteVideoInput("tx1", "rx1");
                host.Reply("[Success] Set receiver 11 from transmitter 1");
                // tx1 is confirmed first; then tx2 becomes pending and moves the feedback, so the
                // failure must put rx1 back to tx1.
                host.Driver.RouteVideoInput("tx2", "rx1");
                host.Reply("[Failure] Set receiver 11 from transmitter 2");
                Assert.Equal("tx1/tx1", host.Source("rx1"));
            }
        }

        [Fact]
        public void RepliesHandledBeforeTheSendReturnsSeeTheRecordedSourceAndFeedback()
        {
            // Here replies arrive inside Send, before RouteVideoInput returns. The driver must
            // therefore record the previous source and move feedback before sending, or the
            // failure would restore the wrong source.
            var controller = new AnsweringTransport();
            var protocol = new EvoIpProtocol(controller, 1);
            // rx1 is kept so that its feedback can be read straight from the extender.
            var rx1 = new AudioVideoExtender { Id = "rx1", ApiIdentifier = "11" };
            protocol.Initialize(new AudioVideoSwitcherData
            {
                RoutableInputs = new List<AudioVideoExtender>
                {
                    new AudioVideoExtender { Id = "tx1", ApiIdentifier = "1" },
                    new AudioVideoExtender { Id = "tx2", ApiIdentifier = "2" }
                },
                RoutableOutputs = new List<AudioVideoExtender> { rx1 }
            });
            // Each answer ends in CRLF because the driver acts only on complete lines.
            controller.Answer = "[Success] Set receiver 11 from transmitter 1\r\n";
            protocol.RouteVideoInput("tx1", "rx1");
            controller.Answer = "[Failure] Set receiver 11 from transmitter 2\r\n";
            protocol.RouteVideoInput("tx2", "rx1");
            Assert.Equal("tx1", rx1.VideoSourceExtenderId);
        }

        /// <summary>
        /// A controller that answers each command while it is being sent.
        /// </summary>
        private sealed class AnsweringTransport : ISerialTransport
        {
            public string Answer;
            public Action<string> DataHandler { get; set; }
            public void Start() { }
            /// <summary>
            /// Calls DataHandler on the sender's thread with the same Answer whatever the command.
            /// Start opens nothing.
            /// </summary>
            public void Send(string message) { DataHandler(Answer); }
        }

        [Fact]
        public void RepliesReadPaddedIdsAndWaitForTheLineEnd()
        {
            using (var host = new Host())
            {
                // A reply cut off mid-word, with no line end, must change nothing, even after 200
                // ms for the handler to run.
                host.Write("[Success] Set receiver 011 from trans");
                Thread.Sleep(200);
                Assert.Equal("/", host.Source("rx1"));
                // Completing the line gives receiver 011 and transmitter 003, which are read as 11
                // and 3, so rx1 shows tx3.
                host.Reply("mitter 003");
                Assert.Equal("tx3/tx3", host.Source("rx1"));
            }
        }

        [Fact]
        public void UnselectAndUnlockingVideoOrAllClearOtherMediaAreIgnored()
        {
            using (var host = new Host())
            {
                host.Reply("[Success] Set receiver 11 from transmitter 1", "[Success] Set receiver 12 from transmitter 1",
                    "[Success] Set receiver 13 from transmitter 1");
                // Unselect clears rx1 and unlocking all clears rx2. The audio-only unlocking and
                // audio switch lines leave receiver 13 on tx1.
                host.Reply("[Success] Set receiver 11 unselect transmitter", "[Success] Set receiver 12 unlocking all signals",
                    "[Success] Set receiver 13 unlocking audio signals", "[Success] Set receiver 13 audio from transmitter 2");
                Assert.Equal("/", host.Source("rx1"));
                Assert.Equal("/", host.Source("rx2"));
                Assert.Equal("tx1/tx1", host.Source("rx3"));
                // Unlocking video signals does clear rx3.
                host.Reply("[Success] Set receiver 13 unlocking video signals");
                Assert.Equal("/", host.Source("rx3"));
            }
        }

        [Fact]
        public void FailureWithoutPendingChangesNothingAndAfterTwoSwitchesRestoresTheFirstSource()
        {
            using (var host = new Host())
            {
                // A failure with nothing pending leaves the confirmed tx1 in place.
                host.Reply("[Success] Set receiver 11 from transmitter 1", "[Failure] Set receiver 11 from transmitter 2");
                Assert.Equal("tx1/tx1", host.Source("rx1"));
                // Two switches are now pending, tx2 and then an unselect. One failure returns rx1
                // to tx1, the source from before the first of them, not to tx2.
                host.Driver.RouteVideoInput("tx2", "rx1");
                host.Driver.RouteVideoInput(null, "rx1");
                host.Reply("[Failure] Set receiver 11 unselect transmitter");
                Assert.Equal("tx1/tx1", host.Source("rx1"));
            }
        }

        [Fact]
        public void RoutesToUnknownExtendersOrIdsOutOfRangeSendNothing()
        {
            using (var host = new Host())
            {
                // 763 is past the highest id the command builders accept (762), so rx3 cannot be
                // routed.
                host.Driver.Outputs[2].ApiIdentifier = "763";
                // rx9 and tx9 are not configured extenders.
                host.Driver.RouteVideoInput("tx1", "rx9");
                host.Driver.RouteVideoInput("tx9", "rx1");
                host.Driver.RouteVideoInput("tx1", "rx3");
                Assert.Equal("/", host.Source("rx1"));
                Assert.Equal("/", host.Source("rx3"));
                host.Driver.RouteVideoInput("tx1", "rx2");
                // The first command received is the one for rx2, so none of the three routes above
                // sent anything.
                Assert.Equal("S RX 12 SWITCH 1 ALL\r\n", host.Received());
            }
        }
    }
}

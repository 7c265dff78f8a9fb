// Stand-in for the AV switcher types of Crestron's driver SDK (Crestron Home is the host and is not
// rebuilt): the driver data, the extenders, the protocol base and the driver base.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using Crestron.RAD.Common.BasicDriver;
using Crestron.RAD.Common.Enums;
using Crestron.RAD.Common.Transports;
using Crestron.RAD.DeviceTypes.AudioVideoSwitcher.Extender;

namespace Crestron.RAD.DeviceTypes.AudioVideoSwitcher.Extender
{
    /// <summary>
    /// An input (source) or output of the switcher, with its source feedback.
    /// </summary>
    public class AudioVideoExtender
    {
        public string Id { get; set; }
        public string ApiIdentifier { get; set; }
        public string VideoSourceExtenderId { get; set; }
        public string AudioSourceExtenderId { get; set; }
    }
}

namespace Crestron.RAD.DeviceTypes.AudioVideoSwitcher
{
    /// <summary>
    /// The AudioVideoSwitcher part of the driver data.
    /// </summary>
    public class AudioVideoSwitcherData
    {
        public List<AudioVideoExtender> RoutableInputs { get; set; }
        public List<AudioVideoExtender> RoutableOutputs { get; set; }
    }

    public abstract class AAudioVideoSwitcherProtocol
    {
        private readonly ISerialTransport _transport;
        private readonly StringBuilder _buffer = new StringBuilder();
        private CommonCommandGroupType _lastGroup;
        private List<AudioVideoExtender> _extenders;

        protected AAudioVideoSwitcherProtocol(ISerialTransport transport, byte id)
        {
            _transport = transport;
            _transport.DataHandler = DataHandler;
        }

        public bool EnableLogging { get; set; }
        public List<AudioVideoExtender> Outputs { get; private set; }

        public void Initialize(AudioVideoSwitcherData data)
        {
            Outputs = data.RoutableOutputs;
            _extenders = data.RoutableInputs.Concat(data.RoutableOutputs).ToList();
        }

        public abstract void RouteVideoInput(string inputId, string outputId);
        public abstract void RouteAudioInput(string inputId, string outputId);

        /// <summary>
        /// Judges the received buffer: neither ready nor Ignore keeps it to wait for more.
        /// </summary>
        protected abstract ValidatedRxData ResponseValidator(string response, CommonCommandGroupType commandGroup);

        protected void Log(string message)
        {
            Console.WriteLine(message);
        }

        protected AudioVideoExtender GetExtenderById(string id)
        {
            return _extenders.FirstOrDefault(e => e.Id == id);
        }

        protected AudioVideoExtender GetExtenderByApiIdentifier(string apiIdentifier)
        {
            return _extenders.FirstOrDefault(e => e.ApiIdentifier == apiIdentifier);
        }

        protected void SendCommand(CommandSet command)
        {
            _lastGroup = command.CommandGroup;
            _transport.Send(command.Command);
        }

        private void DataHandler(string text)
        {
            lock (_buffer)
            {
                _buffer.Append(text);
                var result = ResponseValidator(_buffer.ToString(), _lastGroup);
                if (result.Ready || result.Ignore)
                    _buffer.Clear();
            }
        }
    }

    public abstract class AAudioVideoSwitcher
    {
        /// <summary>
        /// Reads the driver data embedded beside the driver class, as "Namespace.Class.json".
        /// </summary>
        protected AAudioVideoSwitcher()
        {
            var type = GetType();
            using (var stream = type.Assembly.GetManifestResourceStream(type.FullName + ".json"))
            {
                var api = JsonNode.Parse(stream)["CrestronSerialDeviceApi"]["Api"];
                Port = (int)api["Communication"]["Port"];
                AudioVideoSwitcherData = api["AudioVideoSwitcher"].Deserialize<AudioVideoSwitcherData>();
            }
        }

        public int Port { get; }
        public byte Id { get; set; }
        public bool EnableLogging { get; set; }
        public bool EnableAutoReconnect { get; set; } = true;
        protected AudioVideoSwitcherData AudioVideoSwitcherData { get; }
        protected ISerialTransport ConnectionTransport { get; set; }
        protected AAudioVideoSwitcherProtocol AudioVideoSwitcherProtocol { get; set; }

        // What the host calls once the driver is started.
        public List<AudioVideoExtender> Outputs => AudioVideoSwitcherProtocol.Outputs;
        public void Connect() { ConnectionTransport.Start(); }
        public void RouteVideoInput(string inputId, string outputId) { AudioVideoSwitcherProtocol.RouteVideoInput(inputId, outputId); }
        public void RouteAudioInput(string inputId, string outputId) { AudioVideoSwitcherProtocol.RouteAudioInput(inputId, outputId); }
    }
}

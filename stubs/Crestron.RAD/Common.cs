// Stand-in for the common types of Crestron's driver SDK (Crestron Home is the host and is not
// rebuilt): only the members that the driver calls.
using System;
using System.Net;
using Crestron.RAD.Common.Enums;

namespace Crestron.RAD.Common.Interfaces
{
    /// <summary>
    /// A driver reached over TCP: the host reads its port and starts it with an address.
    /// </summary>
    public interface ITcp
    {
        int Port { get; }
        void Initialize(IPAddress ipAddress, int port);
    }
}

namespace Crestron.RAD.Common.Transports
{
    /// <summary>
    /// A text connection to a device: what is received goes to DataHandler.
    /// </summary>
    public interface ISerialTransport
    {
        Action<string> DataHandler { get; set; }
        void Start();
        void Send(string message);
    }
}

namespace Crestron.RAD.Common.Enums
{
    public enum CommonCommandGroupType { Switching }
    public enum CommandPriority { Priority3 }
    public enum StandardCommandsEnum { Unknown }
}

namespace Crestron.RAD.Common.BasicDriver
{
    /// <summary>
    /// One command for the device; the host sends its Command text.
    /// </summary>
    public class CommandSet
    {
        public CommandSet(string name, string command, CommonCommandGroupType commandGroup, Action callback,
            bool isPollingCommand, CommandPriority priority, StandardCommandsEnum standardCommand)
        {
            Command = command;
            CommandGroup = commandGroup;
        }

        public string Command { get; }
        public CommonCommandGroupType CommandGroup { get; }
    }

    /// <summary>
    /// A validator's verdict on the received buffer: ready, or to be dropped (Ignore), else the
    /// buffer waits for more.
    /// </summary>
    public class ValidatedRxData
    {
        public ValidatedRxData(bool ready, string data)
        {
            Ready = ready;
        }

        public bool Ready { get; }
        public bool Ignore { get; set; }
    }
}

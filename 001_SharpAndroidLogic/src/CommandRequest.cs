using System;

namespace SharpAndroidLogic
{
    /// <summary>
    /// The command about to be sent, as handed to SendingCommand subscribers.
    /// </summary>
    public class CommandRequest : EventArgs
    {
        public CommandRequest(Command command)
        {
            Command = command;
        }

        public Command Command { get; }
    }
}

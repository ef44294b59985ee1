/*
 * Holds one command's reply as handed to the interpret methods, which read Data at fixed byte
 * offsets per command.
 */
namespace SharpAndroidLogic
{
	public class DataField
	{
		public byte ShortAddress { get; set; }
		public byte Command { get; set; }
		public CommandStatus CommandStatus { get; set; }
		public byte[] Data { get; set; }
		public string Tag { get; set; }

		public bool HasCommunicationError { get; set; }
		public HARTErrorType CommunicationErrorType { get; set; }

		public DataField() { }
		/// <summary>
		/// Leaves ShortAddress and both communication-error properties at their defaults.
		/// </summary>
		public DataField(byte command, CommandStatus commandStatus, byte[] data, string tag)
		{
			Command = command;
			CommandStatus = commandStatus;
			Data = data;
			Tag = tag;
		}
	}

}

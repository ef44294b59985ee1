/*
 * Declares shared string constants and two byte-backed result enums used elsewhere in the program.
 * Each enum pins its members to explicit byte values, with 0x00 for success and 0xFF for the
 * catch-all unknown error.
 */
using Java.Interop;
using Android.Bluetooth;
using System;

using SharpAndroidLogic;
using SharpAndroidLogic.InterpretedResponses;

namespace RalnoNex
{
	public static class BundleStrings
	{
		public const String USB_PORT_INFO = "Usb Serial Port Info";
		public const String BT_DEVICE_ADDRESS = "Bluetooth Device Address";
		public const String CONNECTION_COMMAND = "Hart Connection Command";
		public const String HART_SHORT_ADDRESS = "Hart Short Address";
		public const String HART_TAG = "Hart Tag";
		public const String HART_LONG_TAG = "Hart Long Tag";
		public const String COMMAND_ZERO_RESULT = "Command Zero Result";
	}

	/// <summary>
	/// Byte-backed, so a result fits in one byte; a new member needs a value not yet taken, leaving
	/// 0xFF to UnkownError.
	/// </summary>
	public enum ActivationResult : Byte
	{
		
		Activated       = 0x00,

		ConnectionError = 0x01,

		ValidationError = 0x02,

		InvalidKey      = 0x03,

		RepeatedKey     = 0x04,

		UpdateError     = 0x05,

		MACError        = 0x06,

		UnkownError     = 0xFF
	} //!enum

	public enum SendEmailConfirmationResult : Byte
	{
		Success          = 0x00,

		MailServiceError = 0x01,

		SendMailError    = 0x02,

		UnkownError      = 0xFF
	} // !enum
}

using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using SharpAndroidLogic.HARTDevices;
using SharpAndroidLogic.InterpretedResponses;

namespace SharpAndroidLogic
{
	/// <summary>
	/// Interprets data sent by the HART driver and device using tables and other devices. Also encloses HART commands based on universal commands
	/// </summary>
	public class CommandInterpreter
	{
		public CommunicationManager CommManager;
		public ResponseCodeInterpreter RespCodeInterpreter;
		public int HartVersion;

		public GenericDevice Device;
		/// <summary>
		/// Base contructor, used when executing  0 command to identify if device is compatible with HART 5 or HART 7
		/// </summary>
		/// <param name="commManager"></param>
		public CommandInterpreter(CommunicationManager commManager)
		{
			CommManager = commManager;
			// A revision of 0 means none is known yet, so HART 5 framing is assumed until command
			// 0 has been answered.
			if(commManager.HartRevision!=0)
			{
				HartVersion = commManager.HartRevision;
			}
			else 
			{ 
				// This constructor never sets RespCodeInterpreter or Device, so only the
				// CommandZero sends are usable from it; any Interpret call would dereference a
				// null RespCodeInterpreter.
				HartVersion = 5; 
			}
		}
		/// <summary>
		/// Recomended constructor after 0 Command execution. This constructor setups specific classes for interpretation and comunication according to device specific versions of HART
		/// </summary>
		/// <param name="commManager"></param>
		/// <param name="commandZeroData"></param>
		/// <param name="context"></param>
		public CommandInterpreter(CommunicationManager commManager, byte[] commandZeroData, Android.Content.Context context)
		{

			CommManager = commManager;					
			// Byte 4 of the command 0 reply holds the revision; it picks the identification branch
			// below and the layout used for command 7.
			HartVersion = commandZeroData[4];
			// Must be created before IdentifyDevice, because every device class is handed this
			// instance.
			RespCodeInterpreter = new ResponseCodeInterpreter(context);
			IdentifyDevice(commandZeroData);
		}

		private void IdentifyDevice(byte[] commandZeroData)
		{
			// Only revisions 5 and 7 have model-specific classes; any other revision falls back to
			// GenericDevice.
			if(HartVersion == 5)
			{
				// Order matters: the RP series check only looks at bytes 1 and 2, so a more
				// specific HART 5 test would have to come before it.
				if(IsRPSeries(commandZeroData))
				{
					Device = new RP2000(CommManager, RespCodeInterpreter);

				}
				else if(IsMSTSeries(commandZeroData))
				{
					Device = new MSTSeries(CommManager, RespCodeInterpreter);

				}
				else
				{
					Device = new GenericDevice(CommManager, RespCodeInterpreter);
				}
			}
			else if(HartVersion==7)
			{
				// These HART 7 checks also require bytes 17 and 18, so a HART 7 device matching
				// only bytes 1 and 2 ends up as GenericDevice.
				if(IsRP2001Gen2(commandZeroData))
				{
					Device = new RP2001Gen2(CommManager, RespCodeInterpreter);

				}
				else if(IsRP2002or2003Gen2(commandZeroData))
				{
					Device = new RP2002or2003Gen2(CommManager, RespCodeInterpreter);

				}
				else
				{
					Device = new GenericDevice(CommManager, RespCodeInterpreter);
				}
			}
			else
			{
				Device = new GenericDevice(CommManager, RespCodeInterpreter);
			}
		}

		/// <summary>
		/// Bytes 1 and 2 of the command 0 reply carry the identifiers compared here. The reply must
		/// hold at least 3 bytes, or 19 for the Gen2 checks, or an IndexOutOfRangeException is
		/// thrown.
		/// </summary>
		public bool IsRPSeries(byte[] commandZeroData)
		{
			return commandZeroData[1]==0x00 && commandZeroData[2]==0x02;
		}

		public bool IsMSTSeries(byte[] commandZeroData)
		{
			return commandZeroData[1]==0xfb && commandZeroData[2]==0x04;
		}

		public bool IsRP2001Gen2(byte[] commandZeroData)
		{
			return commandZeroData[1]==0x00 && commandZeroData[2]==0x01 && commandZeroData[17]==0x00&&commandZeroData[18]==0xf0;
		}

		public bool IsRP2002or2003Gen2(byte[] commandZeroData)
		{
			return commandZeroData[1]==0x00 && commandZeroData[2]==0x02 && commandZeroData[17]==0x00&&commandZeroData[18]==0xf0;
		}
		/// <summary>
		/// Sends command zero to hart driver
		/// </summary>
		public void CommandZero()
		{
			CommManager.SendZeroCommandAsync();
		}
		public void CommandZero(byte shortAddress)
		{
			CommManager.SendZeroCommandAsync(shortAddress);
		}
		public void CommandZero(byte shortAddress, string source)
		{			
			CommManager.SendZeroCommandAsync(shortAddress, source);
		}


		/// <summary>
		/// Reads the PV
		/// </summary>
		/// <param name="source"></param>
		public void ReadPV(string source)
		{
			CommManager.SendAsync(1, source);
		}

		/// <summary>
		/// Interprets the response from reading the PV
		/// </summary>
		/// <param name="commandResponse"></param>
		/// <returns></returns>
		public ReadPVResponse InterpretReadPV(DataField commandResponse)
		{
			ReadPVResponse interpreteResponse = new ReadPVResponse();


	
			// A true result means an error response code was found; the object comes back with
			// only the response code fields set.
			if(RespCodeInterpreter.CheckResponseCodeErrors(commandResponse,interpreteResponse))
			{
				//if the response code string is empty the response interpretation can continue, otherwise return invalid response
				return interpreteResponse;
			}
			else
			{
				//try to interpret the response, return a invalid response if any error occurs
				try
				{
					// Layout: units code at byte 0, then a 4-byte float at bytes 1 to 4. An
					// unknown units code makes the dictionary indexer throw, so PV stays null
					// while PVUnitsCode is already set.
					interpreteResponse.PVUnitsCode = commandResponse.Data[0];
					interpreteResponse.PVUnits = CommonTables.EngineeringUnitsCodes[interpreteResponse.PVUnitsCode];
					interpreteResponse.PV = TypeConverter.BytesToFloat(commandResponse.Data, 1);
				}
				catch
				{
					return interpreteResponse;
				}

				return interpreteResponse;
			}      
		}

		/// <summary>
		/// Reads the PV loop current
		/// </summary>
		/// <param name="source"></param>
		public void ReadCurrent(string source)
		{
			CommManager.SendAsync(2, source);
		}

		/// <summary>
		/// Interprets the response from reading the Current. Also return the Current as a percentage.
		/// </summary>
		/// <param name="commandResponse"></param>
		/// <returns></returns>
		public ReadCurrentResponse InterpretReadCurrent(DataField commandResponse)
		{
			ReadCurrentResponse interpreteResponse = new ReadCurrentResponse();

			if(RespCodeInterpreter.CheckResponseCodeErrors(commandResponse,interpreteResponse))
			{
				//if the response code string is empty the response interpretation can continue, otherwise return invalid response
				return interpreteResponse;
			}
			else
			{
				//try to interpret the response, return a invalid response if any error occurs
				try
				{
					// Layout: loop current as a float at bytes 0 to 3, percent of range at bytes 4
					// to 7. A reply shorter than 8 bytes leaves Percentage unset but keeps
					// Current.
					interpreteResponse.Current = TypeConverter.BytesToFloat(commandResponse.Data, 0);
					
					interpreteResponse.Percentage = TypeConverter.BytesToFloat(commandResponse.Data, 4);
				}
				catch
				{
					return interpreteResponse;
				}

				return interpreteResponse;
			}      
		}

		/// <summary>
		/// Reads the dynamic variables and the PV loop current
		/// </summary>
		/// <param name="source"></param>
		public void ReadDynamicAndCurrent(string source)
		{
			CommManager.SendAsync(3, source);
		}

		/// <summary>
		/// Interprets the response from reading the dynamic variables and the Current
		/// </summary>
		/// <param name="commandResponse"></param>
		/// <returns></returns>
		public ReadDynamicAndCurrentResponse InterpretDynamicAndCurrent(DataField commandResponse)
		{
			ReadDynamicAndCurrentResponse interpreteResponse = new ReadDynamicAndCurrentResponse();
			Dictionary<byte, string> engineeringUnitsCodesDic = CommonTables.EngineeringUnitsCodes;
			byte[] data = commandResponse.Data;

			//check for response code errors in the response
			if(RespCodeInterpreter.CheckResponseCodeErrors(commandResponse,interpreteResponse))
			{
				//if the response code string is empty the response interpretation can continue, otherwise return invalid response
				return interpreteResponse;
			}
			else
			{
				//try to interpret the response, return a invalid response if any error occurs
				try
				{
					// Each block is a 1-byte units code plus a 4-byte float after a leading 4-byte
					// current, so lengths are 4 + 5n: 9, 14, 19 or 24 for 1 to 4 variables. The
					// cases fall through downward so that every shorter set is filled as well.
					switch(data.Length)
					{
						case 24://if we have all 4 dynamic variables
							interpreteResponse.QV=new Measurement(TypeConverter.BytesToFloat(data,20),data[19],engineeringUnitsCodesDic);
							goto case 19;

						case 19://if we have 3 dynamic variables
							interpreteResponse.TV=new Measurement(TypeConverter.BytesToFloat(data,15),data[14],engineeringUnitsCodesDic);
							goto case 14;

						case 14://if we have 2 dynamic variables
							interpreteResponse.SV=new Measurement(TypeConverter.BytesToFloat(data,10),data[9],engineeringUnitsCodesDic);
							goto case 9;

						case 9://if we have 1 dynamic variables
							interpreteResponse.PV=new Measurement(TypeConverter.BytesToFloat(data,5),data[4],engineeringUnitsCodesDic);
							//the current comes with every set of dynamic variables
							interpreteResponse.Current=TypeConverter.BytesToFloat(data,0);
							break;

						// Any other length, including an empty Data, leaves all variables and
						// Current null.
						default:
							//unexpected length, return invalid response
							return interpreteResponse;

					}
				}
				catch
				{
					return interpreteResponse;
				}

				return interpreteResponse;
			}    
		}

		/// <summary>
		/// Writes the Short Address (Polling Address)
		/// </summary>
		/// <param name="shortAddress"></param>
		/// <param name="source"></param>
		public void WriteShortAddress(byte shortAddress, string source)
		{
			byte[] data = new byte[]{shortAddress};
			CommManager.SendAsync(6, data, source);
		}
		public void ReadShortAddress(string source)
		{
			CommManager.SendAsync(7, source);
		}



		public ShortAddressResponse InterpretShortAddress(DataField commandResponse)
		{
			ShortAddressResponse interpreteResponse = new ShortAddressResponse();

			//check for response code errors in the response
			if (RespCodeInterpreter.CheckResponseCodeErrors(commandResponse, interpreteResponse))
			{
				//if the response code string is empty the response interpretation can continue, otherwise return invalid response
				return interpreteResponse;
			}
			else
			{
				//try to interpret the response, return a invalid response if any error occurs
				try
				{
					// Before HART 7 the reply has only the polling address. From HART 7 on, byte 1
					// adds the loop current mode, and an unknown code is shown as "?".
					if(HartVersion<=5)
					{
						interpreteResponse.ShortAddress = commandResponse.Data[0];

					}
					else
					{
						interpreteResponse.ShortAddress = commandResponse.Data[0];
						interpreteResponse.LoopCurrentModeCode = commandResponse.Data[1];
						interpreteResponse.LoopCurrentMode = CommonTables.LoopCurrentModeCodes.ContainsKey(commandResponse.Data[1])?CommonTables.LoopCurrentModeCodes[commandResponse.Data[1]]:"?";
					}
				}
				catch
				{
					return interpreteResponse;
				}

				return interpreteResponse;
			}
		}

		/// <summary>
		/// Reads the Variable Classification codes for each of the Dynamic Variables.
		/// </summary>
		/// <param name="source"></param>
		public void ReadVariableClassification(string source)
		{
			CommManager.SendAsync(8, source);
		}
		/// <summary>
		/// Interprets the response from reading the Variable Classification codes for each of the Dynamic Variables.
		/// </summary>
		/// <param name="commandResponse"></param>
		/// <returns></returns>
		public VariableClassificationResponse InterpretVariableClassification(DataField commandResponse)
		{
			VariableClassificationResponse interpreteResponse = new VariableClassificationResponse();

			//check for response code errors in the response
			if(RespCodeInterpreter.CheckResponseCodeErrors(commandResponse,interpreteResponse))
			{
				//if the response code string is empty the response interpretation can continue, otherwise return invalid response
				return interpreteResponse;
			}
			else
			{
				// Exactly 4 bytes, one class code each for PV, SV, TV and QV; any other length
				// returns with nothing filled. This method has no try block, so a null Data throws
				// to the caller.
				if(commandResponse.Data.Length!=4)
				{
					return interpreteResponse;
				}
				//data should be 4 bytes with the codes for each dynamic variable accordingly: PV, SV, TV, QV

				interpreteResponse.PVClassification = commandResponse.Data[0];
				interpreteResponse.SVClassification = commandResponse.Data[1];
				interpreteResponse.TVClassification = commandResponse.Data[2];
				interpreteResponse.QVClassification = commandResponse.Data[3];

				return interpreteResponse;

			}
		}
		/// <summary>
		/// Maps a single classification code to text, using "?" for codes missing from the table.
		/// </summary>
		public string InterpretVariableClassification(byte code)
		{
			//return "?" if code is not recognized
			return CommonTables.DeviceVariableClassCodes.ContainsKey(code)?CommonTables.DeviceVariableClassCodes[code]:"?";
		}

		/// <summary>
		/// Reads the message of a device
		/// </summary>
		/// <param name="source"></param>
		public void ReadMessage(string source)
		{
			CommManager.SendAsync(12, source);
		}

		/// <summary>
		/// Interprets the response from reading the message from a device
		/// </summary>
		/// <param name="commandResponse"></param>
		/// <returns></returns>
		public MessageResponse InterpretMessage(DataField commandResponse)
		{
			MessageResponse interpreteResponse = new MessageResponse();

			//check for response code errors in the response
			if(RespCodeInterpreter.CheckResponseCodeErrors(commandResponse,interpreteResponse))
			{
				//if the response code string is empty the response interpretation can continue, otherwise return invalid response
				return interpreteResponse;
			}
			else
			{
				//try to interpret the response, return a invalid response if any error occurs
				try
				{
					interpreteResponse.Message = TypeConverter.PackedASCIIToString(commandResponse.Data);
				}
				catch
				{
					return interpreteResponse;
				}
				return interpreteResponse;
			}
		}
		/// <summary>
		/// Reads the Other info of a device
		/// </summary>
		/// <param name="source"></param>
		public void ReadOtherInfo(string source)
		{
			CommManager.SendAsync(13, source);
		}


		/// <summary>
		/// Reads the transducer info written in a device
		/// </summary>
		/// <param name="source"></param>
		public void ReadTransducerInfo(string source)
		{
			CommManager.SendAsync(14, source);
		}

		public TransducerInfoResponse InterpretTransducerInfo(DataField commandResponse)
		{
			TransducerInfoResponse interpreteResponse = new TransducerInfoResponse();

			if(RespCodeInterpreter.CheckResponseCodeErrors(commandResponse,interpreteResponse))
			{
				//if the response code string is empty the response interpretation can continue, otherwise return invalid response
				return interpreteResponse;
			}
			else
			{ 
				//try to interpret the response, return a invalid response if any error occurs
				try
				{
					// Layout: 3-byte serial number, units code at byte 3, then three floats at
					// offsets 4, 8 and 12 for upper limit, lower limit and minimum span, 16 bytes
					// in all.
					interpreteResponse.SerialNumber = TypeConverter.BytesToUInt24(commandResponse.Data, 0);

					interpreteResponse.UnitsCodeRangeLimit= commandResponse.Data[3];

					interpreteResponse.UnitsRangeLimit = CommonTables.EngineeringUnitsCodes.ContainsKey(commandResponse.Data[3])?CommonTables.EngineeringUnitsCodes[commandResponse.Data[3]]:"?";

					interpreteResponse.SuperiorLimit = TypeConverter.BytesToFloat(commandResponse.Data, 4);

					interpreteResponse.InferiorLimit = TypeConverter.BytesToFloat(commandResponse.Data,8);

					interpreteResponse.MinSpan = TypeConverter.BytesToFloat(commandResponse.Data,12);
				}
				catch
				{
					return interpreteResponse;
				}

				return interpreteResponse;
			}
		}

		/// <summary>
		/// Reads the device info
		/// </summary>
		/// <param name="source"></param>
		public void ReadDeviceInfo(string source)
		{
			CommManager.SendAsync(15, source);
		}


		/// <summary>
		/// Interpretes the readDeviceInfo response
		/// </summary>
		/// <param name="commandResponse"></param>
		/// <returns></returns>
		public DeviceInfoResponse InterpretReadDeviceInfo(DataField commandResponse)
		{
			DeviceInfoResponse interpreteResponse = new DeviceInfoResponse();

			//check for response code errors in the response
			if(RespCodeInterpreter.CheckResponseCodeErrors(commandResponse,interpreteResponse))
			{

				//if the response code string is empty the response interpretation can continue, otherwise return invalid response

				return interpreteResponse;

			}
			else
			{
				//try to interpret the response, return an invalid response if any error occurs
				try
				{
					// Only alarm selection falls back to "?"; an unknown transfer function or
					// units code throws and leaves every later field unset.
					interpreteResponse.AlarmSelectionCode = commandResponse.Data[0];

					interpreteResponse.AlarmSelection = CommonTables.AlarmSelectionCodes.ContainsKey(commandResponse.Data[0])?CommonTables.AlarmSelectionCodes[commandResponse.Data[0]]:"?";

					interpreteResponse.TransferFunctionCode = commandResponse.Data[1];
					interpreteResponse.TransferFunction = CommonTables.TransferFunctionCodes[commandResponse.Data[1]];

					interpreteResponse.PVUnitsCode = commandResponse.Data[2];
					interpreteResponse.PVUnits = CommonTables.EngineeringUnitsCodes[commandResponse.Data[2]];

					interpreteResponse.SuperiorRange = TypeConverter.BytesToFloat(commandResponse.Data, 3);

					interpreteResponse.InferiorRange = TypeConverter.BytesToFloat(commandResponse.Data, 7);

					interpreteResponse.Damping = TypeConverter.BytesToFloat(commandResponse.Data, 11);

					// Byte 15 is read last, so the full 16 bytes are needed for the write-protect
					// code to be filled.
					interpreteResponse.WriteProtectCode = commandResponse.Data[15];


				}
				catch
				{
					return interpreteResponse;
				}

				return interpreteResponse;
			}
		}
		/// <summary>
		/// Reads Final Assembly Number
		/// </summary>
		/// <param name="source"></param>
		public void ReadAssemblyNumber(string source)
		{
			CommManager.SendAsync(16, source);
		}
		/// <summary>
		/// Writes message to a device
		/// </summary>
		/// <param name="message"></param>
		/// <param name="source"></param>
		public void WriteMessage(string message, string source)
		{
			// Packed ASCII fits 4 characters into 3 bytes, so 32 characters take 24 bytes.
			CommManager.SendAsync(17, TypeConverter.StringToPackedASCII(message, 32), source);
		}
		/// <summary>
		/// Writes other info: Tag, Descriptor and Date
		/// </summary>
		/// <param name="tag"></param>
		/// <param name="descriptor"></param>
		/// <param name="date"></param>
		/// <param name="source"></param>
		public void WriteOtherInfo(string tag, string descriptor, DateTime date, string source)
		{
			// 6 bytes of tag (8 packed characters), 12 of descriptor (16 packed characters) and 3
			// of date.
			byte[] data = new byte[6+12+3];

			// Only the first 6 and 12 bytes are copied, so the packed output must be at least that
			// long or Array.Copy throws.
			Array.Copy(TypeConverter.StringToPackedASCII(tag,8), 0, data, 0, 6);

			Array.Copy(TypeConverter.StringToPackedASCII(descriptor,16), 0, data, 6, 12);

			Array.Copy(TypeConverter.DateTimeToDate(date), 0, data, 18, 3);

			CommManager.SendAsync(18, data, source);
		}

		/// <summary>
		/// Interprets the response from reading the Other Info
		/// </summary>
		/// <param name="commandResponse"></param>
		/// <returns></returns>
		public OtherInfoResponse InterpretOtherInfo(DataField commandResponse)
		{
			OtherInfoResponse interpreteResponse = new OtherInfoResponse();

			//check for response code errors in the response
			if(RespCodeInterpreter.CheckResponseCodeErrors(commandResponse,interpreteResponse))
			{
				//if the response code string is empty the response interpretation can continue, otherwise return invalid response
				return interpreteResponse;
			}
			else
			{
				//try to interpret the response, return a invalid response if any error occurs
				try
				{
					interpreteResponse.Tag = TypeConverter.PackedASCIIToString(commandResponse.Data.Take(6).ToArray());

					interpreteResponse.Descriptor = TypeConverter.PackedASCIIToString(commandResponse.Data.Skip(6).Take(12).ToArray());

					// Bytes 18 to 20 hold day, month and year offset from 1900. For example 15, 6,
					// 124 gives "15/6/2024".
					interpreteResponse.Date = commandResponse.Data[18] + "/" + commandResponse.Data[19] + "/" + (commandResponse.Data[20]+1900);
				}
				catch
				{
					return interpreteResponse;
				}
				return interpreteResponse;
			}
		}

		/// <summary>
		/// Writes Final Assembly Number
		/// </summary>
		/// <param name="source"></param>
		public void WriteAssemblyNumber(uint assemblyNumber, string source)
		{
			// The assembly number is sent as 3 bytes, so values of 2^24 or more do not fit.
			byte[] data = TypeConverter.UInt24ToBytes(assemblyNumber);
			CommManager.SendAsync(19, data, source);
		}

		/// <summary>
		/// Interprets the response from reading the Assembly Number
		/// </summary>
		/// <param name="commandResponse"></param>
		/// <returns></returns>
		public AssemblyNumberResponse InterpretAssemblyNumber(DataField commandResponse)
		{
			AssemblyNumberResponse interpreteResponse = new AssemblyNumberResponse();

			//check for response code errors in the response
			if(RespCodeInterpreter.CheckResponseCodeErrors(commandResponse,interpreteResponse))
			{

				//if the response code string is empty the response interpretation can continue, otherwise return invalid response

				return interpreteResponse;

			}
			else
			{
				//try to interpret the response, return an invalid response if any error occurs
				try
				{
					interpreteResponse.AssemblyNumber= TypeConverter.BytesToUInt24(commandResponse.Data, 0);
				}
				catch
				{
					return interpreteResponse;
				}

				return interpreteResponse;
			}
		}

		/// <summary>
		/// Reads Long Tag
		/// </summary>
		/// <param name="source"></param>
		public void ReadLongTag(string source)
		{
			CommManager.SendAsync(20, source);
		}
		/// <summary>
		/// Writes Long Tag
		/// </summary>
		/// <param name="longTag"></param>
		/// <param name="source"></param>
		public void WriteLongTag(string longTag, string source)
		{
			// Long tags are Latin-1, not packed ASCII like the short tag.
			byte[] data = TypeConverter.StringToLatin1(longTag);
			CommManager.SendAsync(22, data, source);
		}
		/// <summary>
		/// Interprets the response from setting or reading the Long Tag of a device
		/// </summary>
		/// <param name="commandResponse"></param>
		/// <returns></returns>
		public GenericResponse<string> InterpretLongTag(DataField commandResponse)
		{
			GenericResponse<string> interpreteResponse = new GenericResponse<string>();

			if(RespCodeInterpreter.CheckResponseCodeErrors(commandResponse,interpreteResponse))
			{
				//if the response code string is empty the response interpretation can continue, otherwise return invalid response
				return interpreteResponse;
			}
			else
			{ 
				//try to interpret the response, return a invalid response if any error occurs
				try
				{
					interpreteResponse.Response = TypeConverter.Latin1ToString(commandResponse.Data);
				}
				catch
				{
					return interpreteResponse;
				}
				return interpreteResponse;
			}
		}
		public void ReadDeviceVariables(byte[] codes, string source)
		{
			// The codes go out unchanged as the request payload, one byte for each device variable
			// asked for.
			CommManager.SendAsync(33, codes, source);

		}
		/// <summary>
		/// Interprets the response from reading the Device Variables
		/// </summary>
		/// <param name="commandResponse"></param>
		/// <returns></returns>
		public DeviceVariableResponse InterpretDeviceVariablesResponse(DataField commandResponse)
		{
			DeviceVariableResponse interpreteResponse = new DeviceVariableResponse();

			if(RespCodeInterpreter.CheckResponseCodeErrors(commandResponse,interpreteResponse))
			{
                //if the response code string is empty the response interpretation can continue, otherwise return invalid response
                return interpreteResponse;
			}
			else
			{

				try
				{
					int msgDataLen = commandResponse.Data.Length;

					// Each entry is 6 bytes: variable code, units code and a 4-byte float. Any
					// other multiple gives an empty result; an empty Data passes and yields an
					// empty list.
					if (msgDataLen % 6 != 0)
					{
						//reponse message data is expected to be a sequence of 6 bytes
						return interpreteResponse;
					}

					List<DeviceVariableMeasurement> measurements = new List<DeviceVariableMeasurement>();
					byte[] data = commandResponse.Data;
					// For example 18 bytes give 3 measurements, with values at offsets 2, 8 and
					// 14.
					int responsesCount = msgDataLen / 6;

					for (int n = 0;n<responsesCount; n++)
					{
						//{devvars code, units code, value (4 bytes)}
						byte code = data[n * 6 + 0];

						byte unitsCode = data[n * 6 + 1];

						float value = TypeConverter.BytesToFloat(data, n * 6 + 2);

						DeviceVariableMeasurement currentMeasurement = new DeviceVariableMeasurement(value, unitsCode, code);

						measurements.Add(currentMeasurement);

					}
					interpreteResponse.DeviceVariablesMeasurements = measurements;
				}
				catch(Exception)
				{
					return interpreteResponse;
				}

				return interpreteResponse;

			}
		}
        public void WriteDamping(float damping, string source)
        {
            CommManager.SendAsync(34, TypeConverter.FloatToBytes(damping), source);
        }

		/// <summary>
		/// Interprets the response from setting or reading the Damping of a device
		/// </summary>
		/// <param name="commandResponse"></param>
		/// <returns></returns>
		public DampingResponse InterpretWriteDamping(DataField commandResponse)
		{
			DampingResponse interpreteResponse = new DampingResponse();

			//check for response code errors in the response
			if(RespCodeInterpreter.CheckResponseCodeErrors(commandResponse,interpreteResponse))
			{
				//if the response code string is empty the response interpretation can continue, otherwise return invalid response
				return interpreteResponse;
			} 
			else
			{
				//try to interpret the response, return a invalid response if any error occurs
				try
				{					
					interpreteResponse.Damping = TypeConverter.BytesToFloat(commandResponse.Data,0);
				}
				catch
				{
					return interpreteResponse;
				}
				return interpreteResponse;
			}
		}

		public void WritePVRange(byte rangeUnitCode, float supRange, float infRange, string source)
		{
			// Payload is a units code, then the upper range value at bytes 1 to 4, then the lower
			// at bytes 5 to 8; upper goes first.
			byte[] data = new byte[1+4+4];

			data[0]=rangeUnitCode;

			Array.Copy(TypeConverter.FloatToBytes(supRange), 0, data, 1, 4);

			Array.Copy(TypeConverter.FloatToBytes(infRange), 0, data, 5, 4);

			CommManager.SendAsync(35, data, source);

		}

		public PVRangeResponse InterpretWritePVRange(DataField commandResponse)
		{
			PVRangeResponse interpreteResponse = new PVRangeResponse();

			if(RespCodeInterpreter.CheckResponseCodeErrors(commandResponse,interpreteResponse))
			{
				//if the response code string is empty the response interpretation can continue, otherwise return invalid response
				return interpreteResponse;
			} 
			else
			{
				//try to interpret the response, return a invalid response if any error occurs
				try
				{
					interpreteResponse.RangeUnitsCode = commandResponse.Data[0];
					// The units lookup has no "?" fallback, so an unknown code throws before the
					// range values are read.
					interpreteResponse.RangeUnits = CommonTables.EngineeringUnitsCodes[commandResponse.Data[0]];

					interpreteResponse.SuperiorRange = TypeConverter.BytesToFloat(commandResponse.Data,1);

					interpreteResponse.InferiorRange = TypeConverter.BytesToFloat(commandResponse.Data,5);
				}
				catch
				{
					return interpreteResponse;
				}

				return interpreteResponse;
			}
		}
		/// <summary>
		/// Sends command span to hart driver
		/// </summary>
		/// <param name="source"></param>
		public void Span(string source)
		{
			CommManager.SendAsync(36, source);
		}


		/// <summary>
		/// Interprets the response from sending command span 
		/// </summary>
		/// <param name="commandResponse"></param>
		/// <returns></returns>
		public InterpretedResponse InterpretSpan(DataField commandResponse)
		{
			// No payload is decoded here; only the response code and device status fields get
			// filled.
			InterpretedResponse interpreteResponse = new InterpretedResponse();
			//check for response code errors in the response
			RespCodeInterpreter.CheckResponseCodeErrors(commandResponse, interpreteResponse);
			
			return interpreteResponse;
		}
		/// <summary>
		/// Sends command Zero to hart driver
		/// </summary>
		/// <param name="source"></param>
		public void Zero(string source)
		{
			CommManager.SendAsync(37, source);
		}


		/// <summary>
		/// Interprets the response from sending command Zero 
		/// </summary>
		/// <param name="commandResponse"></param>
		/// <returns></returns>
		public InterpretedResponse InterpretZero(DataField commandResponse)
		{
			InterpretedResponse interpreteResponse = new InterpretedResponse();
			//check for response code errors in the response
			RespCodeInterpreter.CheckResponseCodeErrors(commandResponse, interpreteResponse);

			return interpreteResponse;
		}

		/// <summary>
		/// Resets the "configuration changed" flag
		/// </summary>
		/// <param name="source"></param>
		public void ResetConfigChangedFlag(string source)
		{
			CommManager.SendAsync(38, source);
		}

		/// <summary>
		/// Interprets the response from reseting the "config changed" flag
		/// </summary>
		/// <param name="commandResponse"></param>
		/// <returns></returns>
		public InterpretedResponse InterpretResetConfigChangedFlag(DataField commandResponse)
		{
			InterpretedResponse interpreteResponse = new InterpretedResponse();
			//check for response code errors in the response
			RespCodeInterpreter.CheckResponseCodeErrors(commandResponse, interpreteResponse);

			return interpreteResponse;
		}
		/// <summary>
		/// Fix the Current-Exit
		/// </summary>
		/// <param name="currentFix"></param>
		/// <param name="source"></param>
		public void FixExitCurrent(float currentFix, string source)
		{
			// The value is sent as the 4-byte float from FloatToBytes. The echoed value is decoded
			// by InterpretFixExitCurrent.
			CommManager.SendAsync(40, TypeConverter.FloatToBytes(currentFix), source);
		}
		/// <summary>
		/// Interprets the response from fixing the current
		/// </summary>
		/// <param name="commandResponse"></param>
		/// <returns></returns>
		public GenericResponse<float?> InterpretFixExitCurrent(DataField commandResponse)
		{
			GenericResponse<float?> interpreteResponse = new GenericResponse<float?>();

			if (RespCodeInterpreter.CheckResponseCodeErrors(commandResponse, interpreteResponse))
			{
				//if the response code string is empty the response interpretation can continue, otherwise return invalid response
				return interpreteResponse;
			}
			else
			{
				//try to interpret the response, return a invalid response if any error occurs
				try
				{
					interpreteResponse.Response = TypeConverter.BytesToFloat(commandResponse.Data, 0);
				}
				catch
				{
					return interpreteResponse;
				}
				return interpreteResponse;
			}
		}
		/// <summary>
		/// Performs the self test of a device
		/// </summary>
		/// <param name="source"></param>
		public void PerformSelfTest(string source)
		{
			CommManager.SendAsync(41, source);			
		}

		/// <summary>
		/// Interprets the response from the self test
		/// </summary>
		/// <param name="commandResponse"></param>
		/// <returns></returns>
		public InterpretedResponse InterpretSelfTest(DataField commandResponse)
		{
			InterpretedResponse interpreteResponse = new InterpretedResponse();
			//check for response code errors in the response
			RespCodeInterpreter.CheckResponseCodeErrors(commandResponse, interpreteResponse);

			return interpreteResponse;
		}
		/// <summary>
		/// Sends command reset to hart driver
		/// </summary>
		/// <param name="source"></param>
		public void ResetDevice(string source)
		{
			CommManager.SendAsync(42, source);
		}
				

		/// <summary>
		/// Interprets the response from sending command reset
		/// </summary>
		/// <param name="commandResponse"></param>
		/// <returns></returns>
		public InterpretedResponse InterpretResetDeviceResponse(DataField commandResponse)
		{
			InterpretedResponse interpreteResponse = new InterpretedResponse();
			//check for response code errors in the response
			RespCodeInterpreter.CheckResponseCodeErrors(commandResponse, interpreteResponse);

			return interpreteResponse;
		}

		/// <summary>
		/// Sets the PV to zero
		/// </summary>
		/// <param name="source"></param>
		public void SetPVZero(string source)
		{
			CommManager.SendAsync(43, source);
		}

		/// <summary>
		/// Interprets the response from setting the PV to zero
		/// </summary>
		/// <param name="commandResponse"></param>
		/// <returns></returns>
		public InterpretedResponse InterpretSetPVZero(DataField commandResponse)
		{
			InterpretedResponse interpreteResponse = new InterpretedResponse();
			//check for response code errors in the response
			RespCodeInterpreter.CheckResponseCodeErrors(commandResponse, interpreteResponse);

			return interpreteResponse;
		}
		


		/// <summary>
		/// Writes the PV Unit
		/// </summary>
		/// <param name="unit"></param>
		/// <param name="source"></param>
		public void WritePVUnit(byte unit, string source)
		{
			var data = new byte[1];
			data[0] = unit;

			CommManager.SendAsync(44, data, source);
		}

		/// <summary>
		/// Interprets the response from writing the PV Units
		/// </summary>
		/// <param name="commandResponse"></param>
		/// <returns></returns>
		public GenericResponse<string> InterpretPVUnit(DataField commandResponse)
		{
			GenericResponse<string> interpreteResponse = new GenericResponse<string>();

			//check for response code errors in the response
			if (RespCodeInterpreter.CheckResponseCodeErrors(commandResponse, interpreteResponse))
			{
				//if the response code string is empty the response interpretation can continue, otherwise returna invalid response
				return interpreteResponse;
			}
			else
			{
				//try to interpret the response, return a invalid response if any error occurs
				try
				{
					interpreteResponse.Response = CommonTables.EngineeringUnitsCodes.ContainsKey(commandResponse.Data[0]) ? CommonTables.EngineeringUnitsCodes[commandResponse.Data[0]] : "?";
				}
				catch
				{
					return interpreteResponse;
				}

				return interpreteResponse;
			}
		}



		/// <summary>
		/// Trims the current zero
		/// </summary>
		/// <param name="extMeasuredCurrent"></param>
		/// <param name="source"></param>
		public void TrimCurrentZero(float extMeasuredCurrent, string source)
		{
			// The externally measured current is sent as a float; the reply is checked only for
			// response codes.
			CommManager.SendAsync(45, TypeConverter.FloatToBytes(extMeasuredCurrent), source);            
		}

		/// <summary>
		/// Interprets the response from updatind the 4mA value
		/// </summary>
		/// <param name="commandResponse"></param>
		/// <returns></returns>
		public InterpretedResponse InterpretTrimCurrentZero(DataField commandResponse)
		{
			InterpretedResponse interpreteResponse = new InterpretedResponse();
			//check for response code errors in the response
			RespCodeInterpreter.CheckResponseCodeErrors(commandResponse, interpreteResponse);

			return interpreteResponse;
		}




		/// <summary>
		/// Trims the current gain
		/// </summary>
		/// <param name="extMeasuredCurrent"></param>
		/// <param name="source"></param>
		public void TrimCurrentGain(float extMeasuredCurrent, string source)
		{
			CommManager.SendAsync(46, TypeConverter.FloatToBytes(extMeasuredCurrent), source);
		}

		/// <summary>
		/// Interprets the response from trimming the current gain
		/// </summary>
		/// <param name="commandResponse"></param>
		/// <returns></returns>
		public InterpretedResponse InterpretTrimCurrentGain(DataField commandResponse)
		{
			InterpretedResponse interpreteResponse = new InterpretedResponse();
			//check for response code errors in the response
			RespCodeInterpreter.CheckResponseCodeErrors(commandResponse, interpreteResponse);

			return interpreteResponse;
		}

		/// <summary>
		/// Writes the transfer function
		/// </summary>
		/// <param name="transferFunctionCode"></param>
		/// <param name="source"></param>
		public void WriteTransferFunction(byte transferFunctionCode, string source)
		{
			var data = new byte[] { transferFunctionCode };

			CommManager.SendAsync(47, data, source);
		}

		/// <summary>
		/// Interpret the command response from writing the transfer function
		/// </summary>
		/// <param name="commandResponse"></param>
		/// <returns></returns>
		public GenericResponse<string> InterpretWriteTransferFunction(DataField commandResponse)
		{
			GenericResponse<string> interpreteResponse = new GenericResponse<string>();

			//check for response code errors in the response
			if (RespCodeInterpreter.CheckResponseCodeErrors(commandResponse, interpreteResponse))
			{
				//if the response code string is empty the response interpretation can continue, otherwise returna invalid response
				return interpreteResponse;
			}
			else
			{
				//try to interpret the response, return a invalid response if any error occurs
				try
				{
					interpreteResponse.Response = CommonTables.TransferFunctionCodes.ContainsKey(commandResponse.Data[0]) ? CommonTables.TransferFunctionCodes[commandResponse.Data[0]] : "?";
				}
				catch
				{
					return interpreteResponse;
				}

				return interpreteResponse;
			}
		}


		/// <summary>
		/// Writes a number preambles to the response response header
		/// </summary>
		/// <param name="numPreambles"></param>
		/// <param name="source"></param>
		public void WriteNumResponsePreambles(byte numPreambles, string source)
		{
			// A single byte goes out with the preamble count, with no range check.
			CommManager.SendAsync(59, new byte[]{numPreambles}, source);
		}

		/// <summary>
		/// Interprets the command response from writing the Number of Response Preambles
		/// </summary>
		/// <param name="commandResponse"></param>
		/// <returns></returns>
		public GenericResponse<byte?> InterpretNumResponsePreambles(DataField commandResponse)
		{
			GenericResponse<byte?> interpreteResponse = new GenericResponse<byte?>();

			//check for response code errors in the response
			if (RespCodeInterpreter.CheckResponseCodeErrors(commandResponse, interpreteResponse))
			{
				//if the response code string is empty the response interpretation can continue, otherwise returna invalid response
				return interpreteResponse;
			}
			else
			{
				//try to interpret the response, return a invalid response if any error occurs
				try
				{
					interpreteResponse.Response =  commandResponse.Data[0];
				}
				catch
				{
					return interpreteResponse;
				}

				return interpreteResponse;
			}
		}


		public void ReadDeviceVariableTrimPoints(byte variableCode, string source)
		{
			var data = new byte[] { variableCode };

			CommManager.SendAsync(80, data, source);
		}

		public void WriteDeviceVariableTrimPoints(byte variableCode, TrimPoints trimPoint, byte pointUnitsCode, float pointValue, string source)
		{
			var pointValueBytes = TypeConverter.FloatToBytes(pointValue);
			// Layout: variable code, trim point, units code, then the float at bytes 3 to 6. The
			// reply from 80 or 82 is decoded by InterpretTrimPointResponse.
			var data = new byte[7];
			data[0] = variableCode;
			data[1] = (byte)trimPoint;
			data[2] = pointUnitsCode;
			Array.Copy(pointValueBytes, 0, data, 3, 4);
			CommManager.SendAsync(82, data, source);
		}

		public TrimPointResponse InterpretTrimPointResponse(DataField commandResponse)
		{
			TrimPointResponse interpreteResponse = new TrimPointResponse();
			//check for response code errors in the response
			if (RespCodeInterpreter.CheckResponseCodeErrors(commandResponse, interpreteResponse))
			{
				//if the response code string is empty the response interpretation can continue, otherwise returna invalid response
				return interpreteResponse;
			}
			else
			{
				//try to interpret the response, return a invalid response if any error occurs
				try
				{
					var data = commandResponse.Data;
					interpreteResponse.DeviceVariableCode =data[0];
					// The byte is cast straight to TrimPoints, so a value outside the enum is kept
					// as an undefined member and does not throw.
					interpreteResponse.TrimPoint = (TrimPoints)data[1];
					interpreteResponse.PointUnitsCode = data[2];
					interpreteResponse.PointUnits = CommonTables.EngineeringUnitsCodes.ContainsKey(data[2]) ? CommonTables.EngineeringUnitsCodes[data[2]] : "?";
					interpreteResponse.PointValue = TypeConverter.BytesToFloat(data, 3);
				}
				catch
				{
					return interpreteResponse;
				}

				return interpreteResponse;
			}
		}
	}
}

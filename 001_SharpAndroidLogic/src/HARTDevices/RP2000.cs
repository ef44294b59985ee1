/*
 * Sends and decodes the RP2000's device-specific commands for sensor info, pressure trim, display
 * mode, alarm and write-protect settings. Each write packs a fixed-size payload and passes it to
 * CommManager.SendAsync with a source tag. Each Interpret method checks the response code with
 * RespCodeInterpreter before reading fixed offsets from the reply's Data. The trim methods and
 * their interpreter are virtual, and RP2000Gen2 overrides them with a different frame layout.
 */
using System;
using SharpAndroidLogic.InterpretedResponses;

namespace SharpAndroidLogic.HARTDevices
{
    public class RP2000 : GenericDevice
    {
        /// <summary>
        /// Enables the simple display mode, alarm-write and write-protect flags, and points
        /// DisplayModeDictionary at CommonTables.DisplayMode, the same table
        /// InterpretDisplayModeResponse uses.
        /// </summary>
        public RP2000(CommunicationManager commManager, ResponseCodeInterpreter responseCodeInterpreter) : base(commManager, responseCodeInterpreter)
        {
            ImplementsSimpleDisplayMode = true;
            DisplayModeDictionary = CommonTables.DisplayMode;
            ImplementsWriteAlarmSetting = true;
            ImplementsWriteProtectMode = true;
            Tag = "RP2000";
            PVClassification = ExpandedDeviceType.KFDAPressureSensor;
        }
        /// <summary>
        /// Command 128
        /// </summary>
        public void ReadSensorInfo(string source)
        {
            // Sends command 0x80 (128) with no payload.
            CommManager.SendAsync(0x80, source);
        }
        
        /// <summary>
        /// Command 129
        /// </summary>
        public void WriteSensorInfo(byte[] info, string source)
        {
            // The payload must be exactly 11 bytes; any other length is dropped without notice,
            // and a null array throws NullReferenceException on the Length check.
            if (info.Length != 11)
                return;
            CommManager.SendAsync(0x81, info, source);
        }

        /// <summary>
        /// Command 129 (with the current date)
        /// </summary>
        public void WriteSensorInfo(string source)
        {
            // Stamps the current local date into bytes 0–2 (day, month, year minus 1900) and
            // leaves bytes 3–10 zero. In the default unchecked context the year byte wraps after
            // 2155, because the cast keeps only the low eight bits.
            var data = new byte[11];
            data[0] = (byte)DateTime.Now.Day;
            data[1] = (byte)DateTime.Now.Month;
            data[2] = (byte)(DateTime.Now.Year - 1900);
            WriteSensorInfo(data, source);
        }
        
        /// <summary>
        /// Builds the same dated 11-byte payload, but calls the SendAsync overload without a source
        /// tag instead of going through the length-checked overload.
        /// </summary>
        public void WriteSensorInfo()
        {
            var data = new byte[11];
            data[0] = (byte) DateTime.Now.Day;
            data[1] = (byte) DateTime.Now.Month;
            data[2] = (byte) (DateTime.Now.Year - 1900);
            CommManager.SendAsync(0x81, data);
        }

        /// <summary>
        /// Command 130
        /// </summary>
        public virtual void TrimPressureHigh(byte pressureUnits, float pressureHigh, string source)
        {
            // Five-byte payload: byte 0 is the units code and bytes 1–4 the target pressure float.
            // Command 0x82 (130) marks the high point; TrimPressureLow sends the same layout as
            // 0x83 (131).
            var data = new byte[5];
            data[0] = pressureUnits;
            Array.Copy(TypeConverter.FloatToBytes(pressureHigh), 0, data, 1, 4);
            CommManager.SendAsync(0x82, data, source);
        }

        /// <summary>
        /// Command 131
        /// </summary>
        public virtual void TrimPressureLow(byte pressureUnits, float pressureLow, string source)
        {
            var data = new byte[5];
            data[0] = pressureUnits;
            Array.Copy(TypeConverter.FloatToBytes(pressureLow), 0, data, 1, 4);
            CommManager.SendAsync(0x83, data, source);
        }

        /// <summary>
        /// Command 130, 131
        /// </summary>
        public virtual MeasurementResponse InterpretTrimPressure(DataField commandResponse)
        {
            var measurementResponse = new MeasurementResponse();
            if (RespCodeInterpreter.CheckResponseCodeErrors(commandResponse, measurementResponse))
                return measurementResponse;
            try
            {
                // The units code is in byte 0 and the pressure float in bytes 1–4, matching the
                // trim payload. This lookup has no ContainsKey check, so a failed lookup for an
                // unknown code lands in the catch and Measure is left unset.
                var engineeringUnitsCode = commandResponse.Data[0];
                var engineeringUnits = CommonTables.EngineeringUnitsCodes[engineeringUnitsCode];
                var pressure = TypeConverter.BytesToFloat(commandResponse.Data, 1);
                measurementResponse.Measure = new Measurement(pressure, engineeringUnitsCode, engineeringUnits);
            }
            catch
            {
                return measurementResponse;
            }
            return measurementResponse;
        }

        /// <summary>
        /// Command 134
        /// </summary>
        public override void WriteDisplayMode(byte displayMode, string source)
        {
            // Two-byte payload for command 0x86 (134): the mode in byte 0, with byte 1 left zero.
            var data = new byte[2];
            data[0] = displayMode;
            CommManager.SendAsync(0x86, data, source);
        }

        /// <summary>
        /// Command 135
        /// </summary>
        public override void WriteAlarmSetting(byte alarmCode, string source)
        {
            // Same two-byte shape for command 0x87 (135), with the alarm code in byte 0.
            var data = new byte[2];
            data[0] = alarmCode;
            CommManager.SendAsync(0x87, data, source);
        }

        /// <summary>
        /// Command 135
        /// </summary>
        public override GenericResponse<string> InterpretAlarmSetting(DataField commandResponse)
        {
            var response = new GenericResponse<string>();
            if (RespCodeInterpreter.CheckResponseCodeErrors(commandResponse, response))
                return response;
            try
            {
                // Reads the alarm code from byte 0 of the reply, whereas MSTSeries reads byte 2.
                response.Response = CommonTables.AlarmSelectionCodes.ContainsKey(commandResponse.Data[0]) ? CommonTables.AlarmSelectionCodes[commandResponse.Data[0]] : "?";
            }
            catch
            {
                return response;
            }
            return response;
        }

        /// <summary>
        /// Command 165
        /// </summary>
        public override void ReadDisplayMode(string source)
        {
            // Sends command 0xA5 (165) with no payload; byte 0 of the reply is mapped through
            // CommonTables.DisplayMode below.
            CommManager.SendAsync(0xA5, source);
        }
        /// <summary>
        /// Command 165
        /// </summary>
        public override GenericResponse<string> InterpretDisplayModeResponse(DataField commandResponse)
        {
            var response = new GenericResponse<string>();
            if (RespCodeInterpreter.CheckResponseCodeErrors(commandResponse, response))
                return response;
            try
            {
                response.Response = CommonTables.DisplayMode.ContainsKey(commandResponse.Data[0]) ? CommonTables.DisplayMode[commandResponse.Data[0]] : "?";
            }
            catch
            {
                return response;
            }
            return response;
        }
        /// <summary>
        /// Command 192
        /// </summary>
        public override void WriteProtectMode(byte protectCode, string source)
        {
            // Two-byte payload for command 0xC0 (192) with the protect code in byte 0; the
            // interpreter below maps byte 0 of the reply through CommonTables.WriteProtectCodes.
            var data = new byte[2];
            data[0] = protectCode;
            CommManager.SendAsync(0xC0, data, source);
        }
        /// <summary>
        /// Command 192
        /// </summary>
        public override GenericResponse<string> InterpretProtectModeResponse(DataField commandResponse)
        {
            var response = new GenericResponse<string>();
            if (RespCodeInterpreter.CheckResponseCodeErrors(commandResponse, response))
                return response;
            try
            {
                response.Response = CommonTables.WriteProtectCodes.ContainsKey(commandResponse.Data[0]) ? CommonTables.WriteProtectCodes[commandResponse.Data[0]] : "?";
            }
            catch
            {
                return response;
            }
            return response;
        }
    }

}

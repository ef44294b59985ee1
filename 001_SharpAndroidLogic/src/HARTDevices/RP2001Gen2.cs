/*
 * Extends RP2000Gen2 with totalization: reading the totalized value, reading and writing its
 * configuration, switching it on or off and resetting it. Each write passes a fixed payload to
 * CommManager.SendAsync with a source tag. Each Interpret method checks the response code before
 * reading fixed offsets, picking a layout by Data length where two reply shapes exist. The
 * constructor only changes Tag: the other assignments repeat values RP2000Gen2 already set, and
 * PVClassification stays as inherited.
 */
using System;
using SharpAndroidLogic.InterpretedResponses;

namespace SharpAndroidLogic.HARTDevices
{
    public class RP2001Gen2 : RP2000Gen2
    {
        public RP2001Gen2(CommunicationManager commManager, ResponseCodeInterpreter responseCodeInterpreter)
            : base(commManager, responseCodeInterpreter)
        {
            ImplementsSimpleDisplayMode = false;
            ImplementsWriteAlarmSetting = true;
            ImplementsWriteProtectMode = true;
            ImplementsWriteNumPreambles = true;
            DeviceVariablesDictionary = CommonTables.SPTDeviceVariablesCodes;
            Tag = "RP2001Gen2";
        }
        /// <summary>
        /// Command 33
        /// </summary>
        public void ReadTotalizedValue(string source)
        {
            // Command 0x21 (33) with a one-byte payload of 3; InterpretTotalizedValue rejects any
            // reply whose byte 0 is not that same 3.
            var data = new byte[] { 3 };
            CommManager.SendAsync(0x21, data, source);
        }

        /// <summary>
        /// Command 33
        /// </summary>
        public MeasurementResponse InterpretTotalizedValue(DataField commandResponse)
        {
            var measurementResponse = new MeasurementResponse();
            if (RespCodeInterpreter.CheckResponseCodeErrors(commandResponse, measurementResponse))
                return measurementResponse;
            try
            {
                // The thrown ArgumentException is caught below, so a mismatched reply returns with
                // Measure unset instead of surfacing an error.
                if (commandResponse.Data[0] != 3)
                    throw new ArgumentException();
                // Byte 1 is the units code and bytes 2–5 hold the value float.
                var engineeringUnitsCode = commandResponse.Data[1];
                var engineeringUnits = CommonTables.EngineeringUnitsCodes.ContainsKey(engineeringUnitsCode) ? CommonTables.EngineeringUnitsCodes[engineeringUnitsCode] : "?";
                var pressure = TypeConverter.BytesToFloat(commandResponse.Data, 2);
                measurementResponse.Measure = new Measurement(pressure, engineeringUnitsCode, engineeringUnits);
            }
            catch
            {
                return measurementResponse;
            }
            return measurementResponse;
        }

        public void ReadTotalizationConfiguration(string source)
        {
            CommManager.SendAsync(0x8E, source);
        }

        public void WriteTotalizationConfiguration(byte units, float maxFlow, float increment, byte resetMode, string source)
        {
            // Ten-byte payload for command 0x8F (143): units at byte 0, maxFlow float at bytes
            // 1–4, increment float at bytes 5–8 and reset mode at byte 9.
            var data = new byte[10];
            data[0] = units;
            Array.Copy(TypeConverter.FloatToBytes(maxFlow), 0, data, 1, 4);
            Array.Copy(TypeConverter.FloatToBytes(increment), 0, data, 5, 4);
            data[9] = resetMode;
            CommManager.SendAsync(0x8F, data, source);
        }

        public TotalizationConfigResponse InterpretTotalizationConfiguration(DataField commandResponse)
        {
            var response = new TotalizationConfigResponse();
            if (RespCodeInterpreter.CheckResponseCodeErrors(commandResponse, response))
                return response;
            try
            {
                // A ten-byte reply has the same layout as the write. A twelve-byte reply adds a
                // leading mode byte, which shifts every field by one (units at 1, maxFlow at 2,
                // increment at 6, reset mode at 10), plus a trailing overflow count at 11. Other
                // lengths set no fields.
                if (commandResponse.Data.Length == 10)
                {
                    response.Units = CommonTables.EngineeringUnitsCodes.ContainsKey(commandResponse.Data[0]) ? CommonTables.EngineeringUnitsCodes[commandResponse.Data[0]] : "?";
                    response.MaxFlow = TypeConverter.BytesToFloat(commandResponse.Data, 1);
                    response.Increment = TypeConverter.BytesToFloat(commandResponse.Data, 5);
                    response.ResetModeCode = commandResponse.Data[9];
                    response.ResetMode = CommonTables.SPTTotalizationResetCodes.ContainsKey(commandResponse.Data[9]) ? CommonTables.SPTTotalizationResetCodes[commandResponse.Data[9]] : "?";
                }
                else if (commandResponse.Data.Length == 12)
                {
                    var mode = commandResponse.Data[0];
                    response.ModeCode = mode;
                    response.Mode = CommonTables.OnOff.ContainsKey(mode) ? CommonTables.OnOff[mode] : "?";
                    response.Units = CommonTables.EngineeringUnitsCodes.ContainsKey(commandResponse.Data[1]) ? CommonTables.EngineeringUnitsCodes[commandResponse.Data[1]] : "?";
                    response.MaxFlow = TypeConverter.BytesToFloat(commandResponse.Data, 2);
                    response.Increment = TypeConverter.BytesToFloat(commandResponse.Data, 6);
                    response.ResetModeCode = commandResponse.Data[10];
                    response.ResetMode = CommonTables.SPTTotalizationResetCodes.ContainsKey(commandResponse.Data[10]) ? CommonTables.SPTTotalizationResetCodes[commandResponse.Data[10]] : "?";
                    response.OverflowCount = commandResponse.Data[11];
                }
            }
            catch
            {
                return response;
            }
            return response;
        }

        public void WriteTotalizationMode(byte newMode, string source)
        {
            // One-byte payload for command 0x90 (144) holding the new mode.
            var data = new byte[] { newMode };
            CommManager.SendAsync(0x90, data, source);
        }
        public GenericResponse<string> InterpretTotalizationMode(DataField commandResponse)
        {
            var response = new GenericResponse<string>();
            if (RespCodeInterpreter.CheckResponseCodeErrors(commandResponse, response))
                return response;
            try
            {
                response.Response = CommonTables.OnOff.ContainsKey(commandResponse.Data[0]) ? CommonTables.OnOff[commandResponse.Data[0]] : "?";
            }
            catch
            {
                return response;
            }
            return response;
        }

        public void ResetTotalization(string source)
        {
            // Sends command 0x95 (149) with no payload.
            CommManager.SendAsync(0x95, source);
        }

        public InterpretedResponse InterpretResetTotalization(DataField commandResponse)
        {
            var response = new InterpretedResponse();
            // The boolean result is ignored because there is no reply data to parse; the response
            // carries only what the response-code check recorded.
            RespCodeInterpreter.CheckResponseCodeErrors(commandResponse, response);
            return response;
        }
    }

}

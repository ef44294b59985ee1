/*
 * Extends RP2000 for the second generation. It replaces the trim frames and adds commands for trim
 * points, user units, multi-screen display settings, linearization points and transfer-table
 * points. Writes pack fixed-size payloads and go through CommManager.SendAsync with a source tag.
 * Each Interpret method checks the response code, then reads fixed offsets, choosing the layout by
 * Data length where the device can answer with one point or a whole table. The simple display-mode
 * commands inherited from RP2000 are overridden to send nothing, so display configuration goes
 * through the screen-settings pair instead.
 */
using System;
using SharpAndroidLogic.InterpretedResponses;

namespace SharpAndroidLogic.HARTDevices
{
    public class RP2000Gen2 : RP2000
    {
        /// <summary>
        /// The base constructor runs first, so these assignments replace its values: simple display
        /// mode is switched off and preamble writing is enabled. DisplayModeDictionary, assigned by
        /// RP2000, stays set.
        /// </summary>
        public RP2000Gen2(CommunicationManager commManager, ResponseCodeInterpreter responseCodeInterpreter)
            : base(commManager, responseCodeInterpreter)
        {
            ImplementsSimpleDisplayMode = false;
            ImplementsWriteAlarmSetting = true;
            ImplementsWriteProtectMode = true;
            ImplementsWriteNumPreambles = true;
            DeviceVariablesDictionary = CommonTables.SPTDeviceVariablesCodes;
            PVClassification = ExpandedDeviceType.Pressure;
            Tag = "RP2000Gen2";
        }

        /// <summary>
        /// Command 80
        /// </summary>
        public void ReadPressureTrimPoints(string source)
        {
            // Sends command 0x50 (80) with a one-byte zero payload; the reply carries a device
            // variable code in byte 0, which the interpreter below stores.
            var data = new byte[1];
            CommManager.SendAsync(0x50, data, source);
        }
        /// <summary>
        /// Command 80
        /// </summary>
        public TrimPointsResponse InterpretReadPressureTrimPoints(DataField commandResponse)
        {
            var response = new TrimPointsResponse();
            if (RespCodeInterpreter.CheckResponseCodeErrors(commandResponse, response))
                return response;
            try
            {
                // Reply layout: byte 0 is the device variable code, byte 1 the units code, bytes
                // 2–5 the lower point float and bytes 6–9 the upper point float.
                var rxData = commandResponse.Data;
                response.DeviceVariableCode = rxData[0];
                response.PointsUnitsCode = rxData[1];
                response.PointsUnits = CommonTables.EngineeringUnitsCodes.ContainsKey(rxData[1]) ? CommonTables.EngineeringUnitsCodes[rxData[1]] : "?";
                response.LowerPointValue = TypeConverter.BytesToFloat(rxData, 2);
                response.UpperPointValue = TypeConverter.BytesToFloat(rxData, 6);
            }
            catch
            {
                return response;
            }
            return response;
        }

        /// <summary>
        /// Command 82
        /// </summary>
        public override void TrimPressureHigh(byte pressureUnits, float pressureHigh, string source)
        {
            // Both trim directions use command 0x52 (82) with a seven-byte frame: device variable
            // at byte 0, trim point selector at byte 1, units at byte 2 and the float at bytes
            // 3–6. Only byte 1 differs between the high and low calls.
            var pressureHighBytes = TypeConverter.FloatToBytes(pressureHigh);
            var data = new byte[7];
            data[0] = 0; // Primary variable
            data[1] = (byte)TrimPoints.UpperTrimPoint; //from upper line to the 20mA
            data[2] = pressureUnits;
            Array.Copy(pressureHighBytes, 0, data, 3, 4);
            CommManager.SendAsync(0x52, data, source);
        }

        /// <summary>
        /// Command 82
        /// </summary>
        public override void TrimPressureLow(byte pressureUnits, float pressureLow, string source)
        {
            var pressureLowBytes = TypeConverter.FloatToBytes(pressureLow);
            var data = new byte[7];
            data[0] = 0; // Primary variable
            data[1] = (byte)TrimPoints.LowerTrimPoint; //trim the lower line
            data[2] = pressureUnits;
            Array.Copy(pressureLowBytes, 0, data, 3, 4);
            CommManager.SendAsync(0x52, data, source);
        }

        /// <summary>
        /// Command 82
        /// </summary>
        public override MeasurementResponse InterpretTrimPressure(DataField commandResponse)
        {
            var measurementResponse = new MeasurementResponse();
            if (RespCodeInterpreter.CheckResponseCodeErrors(commandResponse, measurementResponse))
                return measurementResponse;
            try
            {
                // The reply mirrors the trim frame, so units come from byte 2 and the float from
                // bytes 3–6, not from bytes 0 and 1 as in RP2000. The whole units table is handed
                // to the Measurement constructor.
                var engineeringUnitsCode = commandResponse.Data[2];
                var pressure = new Measurement(TypeConverter.BytesToFloat(commandResponse.Data, 3), engineeringUnitsCode, CommonTables.EngineeringUnitsCodes);
                measurementResponse.Measure = pressure;
            }
            catch
            {
                return measurementResponse;
            }
            return measurementResponse;
        }

        /// <summary>
        /// Command 129
        /// </summary>
        public void ReadUserUnitsConfiguration(string source)
        {
            // Sends command 0x81 (129) with no payload; InterpretUserUnitsConfiguration decodes
            // the reply.
            CommManager.SendAsync(0x81, source);
        }
        /// <summary>
        /// Command 130
        /// </summary>
        public void WriteUserUnitsConfiguration(byte baseUnit, float superiorValue, float inferiorValue, string source)
        {
            // Nine-byte payload for command 0x82 (130): base unit at byte 0, superior value at
            // bytes 1–4 and inferior value at bytes 5–8. The interpreter reads the same offsets
            // back.
            var data = new byte[9];
            var superiorBytes = TypeConverter.FloatToBytes(superiorValue);
            var inferiorBytes = TypeConverter.FloatToBytes(inferiorValue);
            data[0] = baseUnit;
            Array.Copy(superiorBytes, 0, data, 1, 4);
            Array.Copy(inferiorBytes, 0, data, 5, 4);
            CommManager.SendAsync(0x82, data, source);
        }
        /// <summary>
        /// Command 129
        /// </summary>
        public UserUnitsConfigResponse InterpretUserUnitsConfiguration(DataField commandResponse)
        {
            var response = new UserUnitsConfigResponse();
            if (RespCodeInterpreter.CheckResponseCodeErrors(commandResponse, response))
                return response;
            try
            {
                var unitsCode = commandResponse.Data[0];
                response.BaseUnitsCode = unitsCode;
                response.BaseUnits = CommonTables.EngineeringUnitsCodes.ContainsKey(unitsCode) ? CommonTables.EngineeringUnitsCodes[unitsCode] : "?";
                response.SuperiorValue = TypeConverter.BytesToFloat(commandResponse.Data, 1);
                response.InferiorValue = TypeConverter.BytesToFloat(commandResponse.Data, 5);
            }
            catch
            {
                return response;
            }
            return response;
        }

        /// <summary>
        /// Empty override, so no command is sent. The constructor clears
        /// ImplementsSimpleDisplayMode, and display configuration uses ReadDisplaySettings and
        /// WriteDisplaySettings.
        /// </summary>
        public override void ReadDisplayMode(string source)
        {
        }

        /// <summary>
        /// Empty override: a call returns without sending anything, so display changes must go
        /// through WriteDisplaySettings.
        /// </summary>
        public override void WriteDisplayMode(byte displayMode, string source)
        {
        }

        public void ReadDisplaySettings(string source)
        {
            // Sends command 0x85 (133) with no payload; InterpretScreenSettings decodes the
            // seven-byte reply.
            CommManager.SendAsync(0x85, source);
        }

        public void WriteDisplaySettings(ScreenSettings[] screenSettingsCollection, string source)
        {
            // Exactly three screens are required, and any other count returns without sending; a
            // null array throws on Length.
            if (screenSettingsCollection.Length != 3)
                return;
            //Modify flags
            var data = new byte[7];
            // Byte 0 packs one mode bit per screen (bit i for ScreenIndex i), and bytes 2i+1 and
            // 2i+2 hold that screen's variable and precision. Example: modes 1, 0, 1 for screens
            // 0, 1, 2 give flags 1 + 4 = 5.
            byte flags = 0;
            foreach (var screen in screenSettingsCollection)
            {
                var i = screen.ScreenIndex.Value;
                // ScreenIndex must be 0–2 and ScreenMode 0 or 1. An index of 3 writes past the
                // seven-byte array and throws IndexOutOfRangeException. A mode of 2 on screen 0
                // adds 2 and so sets screen 1's bit. Duplicate indices add their bits together and
                // overwrite the same slots, and an unset nullable throws InvalidOperationException
                // on .Value.
                flags += (byte)(screen.ScreenMode.Value * Math.Pow(2, i));
                data[2 * i + 1] = screen.ScreenVariable.Value; //ScreenVariableData
                data[2 * i + 2] = screen.ScreenPrecision.Value; //ScreenPrecisionData
            }
            data[0] = flags;
            CommManager.SendAsync(0x86, data, source);
        }
        public ScreenSettingsResponse InterpretScreenSettings(DataField commandResponse)
        {
            var response = new ScreenSettingsResponse();
            if (RespCodeInterpreter.CheckResponseCodeErrors(commandResponse, response))
                return response;
            try
            {
                // Rebuilds three ScreenSettings from the frame WriteDisplaySettings sends: mode
                // from bit i of byte 0, variable from byte 2i+1 and precision from byte 2i+2.
                // Fewer than seven bytes throws into the catch, leaving ScreenSettingsCollection
                // unset.
                ScreenSettings[] screenSettings = new ScreenSettings[3];
                for (int i = 0; i < 3; i++)
                {
                    var screen = new ScreenSettings(i);
                    var screenFlagValue = IsDisplayFlagSet(commandResponse.Data[0], i);
                    screen.ScreenMode = screenFlagValue ? (byte)1 : (byte)0;
                    screen.ScreenVariable = commandResponse.Data[2 * i + 1];
                    screen.ScreenPrecision = commandResponse.Data[2 * i + 2];
                    screenSettings[i] = screen;
                }
                response.ScreenSettingsCollection = screenSettings;
            }
            catch
            {
                return response;
            }
            return response;
        }

        /// <summary>
        /// Command 135
        /// </summary>
        public override void WriteAlarmSetting(byte alarmCode, string source)
        {
            // One-byte payload for command 0x87 (135), where RP2000 sent two bytes with a trailing
            // zero.
            var data = new byte[1];
            data[0] = alarmCode;
            CommManager.SendAsync(0x87, data, source);
        }

        private bool IsDisplayFlagSet(byte flagValue, int index)
        {
            // The mask is 2 to the power index, so indices 0, 1 and 2 test 1, 2 and 4. For
            // flagValue 5 and index 1, 5 & 2 = 0, so it returns false.
            var mask = (byte) Math.Pow(2, index);
            return (flagValue & mask) == mask;
        }

        public void ReadLinearizationConfiguration(string source)
        {
            // Sends command 0x8A (138) with no payload.
            CommManager.SendAsync(0x8A, source);
        }

        public void WriteLinearizationConfiguration(byte mode, byte numPoints, string source)
        {
            // Two-byte payload for command 0x8B (139): mode, then point count.
            var data = new[] {mode, numPoints};
            CommManager.SendAsync(0x8B, data, source);
        }

        public LinearizationConfigResponse InterpretLinearizationConfiguration(DataField commandResponse)
        {
            var response = new LinearizationConfigResponse();
            if (RespCodeInterpreter.CheckResponseCodeErrors(commandResponse, response))
                return response;
            try
            {
                // Byte 0 is shown through the OnOff table, or "?" if unknown; byte 1 is the raw
                // point count.
                response.Mode = CommonTables.OnOff.ContainsKey(commandResponse.Data[0]) ? CommonTables.OnOff[commandResponse.Data[0]] : "?"; 
                response.NumberOfPoints = commandResponse.Data[1];
            }
            catch
            {
                return response;
            }
            return response;
        }

        public void ReadLinearizationPoints(string source)
        {
            // Sends command 0x8C (140) with no payload.
            CommManager.SendAsync(0x8C, source);
        }

        public void WriteLinearizationPoint(byte pointNumber, float xPoint, float yPoint, string source)
        {
            var xPointData = TypeConverter.FloatToBytes(xPoint);
            var yPointData = TypeConverter.FloatToBytes(yPoint);
            // Nine-byte payload for command 0x8D (141): point number at byte 0, x float at bytes
            // 1–4, y float at bytes 5–8.
            var data = new byte[9];
            data[0] = pointNumber;
            Array.Copy(xPointData, 0, data, 1, 4);
            Array.Copy(yPointData, 0, data, 5, 4);
            CommManager.SendAsync(0x8D, data, source);
        }

        public PointResponse InterpretLinearizationPoints(DataField commandResponse)
        {
            var response = new PointResponse();
            if (RespCodeInterpreter.CheckResponseCodeErrors(commandResponse, response))
                return response;
            try
            {
                // A nine-byte reply is one numbered point in the same layout as the write. A
                // 40-byte reply is five x/y float pairs with no point numbers, numbered 0–4 by
                // position. Any other length leaves Points empty without error.
                if (commandResponse.Data.Length == 9)
                {
                    byte pointNumber = commandResponse.Data[0];
                    float xValue = TypeConverter.BytesToFloat(commandResponse.Data, 1);
                    float yValue = TypeConverter.BytesToFloat(commandResponse.Data, 5);
                    response.Points.Add(new NumberedPoint<float?>(xValue, yValue, pointNumber));
                }
                else if (commandResponse.Data.Length == 40)
                {
                    for (int i = 0; i < 5; i++)
                    {
                        // Pair i starts at byte 8*i; for i = 3, x is read from bytes 24–27 and y
                        // from bytes 28–31.
                        float xValue = TypeConverter.BytesToFloat(commandResponse.Data, 8 * i);
                        float yValue = TypeConverter.BytesToFloat(commandResponse.Data, 4 + 8*i);
                        response.Points.Add(new NumberedPoint<float?>(xValue, yValue, i));
                    }
                }
            }
            catch
            {
                return response;
            }
            return response;
        }

        public void ReadTransferTableConfiguration(string source)
        {
            CommManager.SendAsync(0x91, source);
        }

        /// <summary>
        /// One-byte payload for command 0x92 (146) carrying the point count; the matching read uses
        /// 0x91 (145).
        /// </summary>
        public void WriteTransferTableConfiguration(byte numPoints, string source)
        {
            var data = new byte[] {numPoints};
            CommManager.SendAsync(0x92, data, source);
        }

        public GenericResponse<byte?> InterpretTransferTableConfiguration(DataField commandResponse)
        {
            var response = new GenericResponse<byte?>();
            if (RespCodeInterpreter.CheckResponseCodeErrors(commandResponse, response))
                return response;
            try
            {
                // The raw count byte is returned as is, with no table lookup; an empty Data array
                // throws into the catch and leaves Response unset.
                response.Response = commandResponse.Data[0];
            }
            catch
            {
                return response;
            }
            return response;
        }

        public void ReadTransferTablePoints(string source)
        {
            CommManager.SendAsync(0x93, source);
        }

        public void WriteTransferTablePoint(byte pointNumber, float xPoint, float yPoint, string source)
        {
            var xPointData = TypeConverter.FloatToBytes(xPoint);
            var yPointData = TypeConverter.FloatToBytes(yPoint);
            // Same nine-byte point layout as WriteLinearizationPoint, sent as command 0x94 (148).
            var data = new byte[9];
            data[0] = pointNumber;
            Array.Copy(xPointData, 0, data, 1, 4);
            Array.Copy(yPointData, 0, data, 5, 4);
            CommManager.SendAsync(0x94, data, source);
        }

        public PointResponse InterpretTransferTablePoints(DataField commandResponse)
        {
            var response = new PointResponse();
            if (RespCodeInterpreter.CheckResponseCodeErrors(commandResponse, response))
                return response;
            try
            {
                // Same parsing as InterpretLinearizationPoints, except the full table is 168
                // bytes, or twenty-one 8-byte pairs. For the last pair, i = 20, x sits at bytes
                // 160–163 and y at bytes 164–167.
                if (commandResponse.Data.Length == 9)
                {
                    byte pointNumber = commandResponse.Data[0];
                    float xValue = TypeConverter.BytesToFloat(commandResponse.Data, 1);
                    float yValue = TypeConverter.BytesToFloat(commandResponse.Data, 5);
                    response.Points.Add(new NumberedPoint<float?>(xValue, yValue, pointNumber));
                }
                else if (commandResponse.Data.Length == 168)
                {
                    for (int i = 0; i < 21; i++)
                    {
                        float xValue = TypeConverter.BytesToFloat(commandResponse.Data, 8 * i);
                        float yValue = TypeConverter.BytesToFloat(commandResponse.Data, 4 + 8 * i);
                        response.Points.Add(new NumberedPoint<float?>(xValue, yValue, i));
                    }
                }
            }
            catch
            {
                return response;
            }
            return response;
        }

    }
}

/*
 * Builds and decodes device-specific command frames for the MST device. Each Read or Write method
 * packs its arguments into a byte payload and hands it to CommManager.SendAsync with a
 * caller-supplied tag. Replies arrive separately, and the caller passes their DataField to the
 * matching Interpret method. Every Interpret method first lets RespCodeInterpreter check the
 * response code, then reads fixed byte offsets into a response object, using "?" for codes missing
 * from CommonTables. WriteSensorSetup is the only two-step write: a range frame followed by a
 * sensor frame.
 */
using System;
using SharpAndroidLogic.InterpretedResponses;

namespace SharpAndroidLogic.HARTDevices
{
    public class MSTSeries : GenericDevice
    {
        /// <summary>
        /// Marks alarm writing as implemented, which matches the WriteAlarmSetting override below,
        /// and sets the tag and PV classification properties inherited from GenericDevice.
        /// </summary>
        public MSTSeries(CommunicationManager commManager, ResponseCodeInterpreter responseCodeInterpreter)
            : base(commManager, responseCodeInterpreter)
        {
            ImplementsWriteAlarmSetting = true;
            Tag = "MST";
            PVClassification = ExpandedDeviceType.KFDAMultiSensor;
        }

        /// <summary>
        /// Read Sensor Configuration
        /// Command 146
        /// </summary>
        public void ReadSensorSetup(string source)
        {
            // Sends command 146 with no payload; InterpretSensorSetup decodes the sensor code,
            // wiring and offset from its reply.
            CommManager.SendAsync(146, source);
        }

        /// <summary>
        /// Read Sensor Display and Alarm Configuration
        /// Command 147
        /// </summary>
        public void ReadSensorDisplayAndAlarm(string source)
        {
            // Sends command 147 with no payload; InterpretAlarmSetting takes the alarm code from
            // byte 2 of its reply.
            CommManager.SendAsync(147, source);
        }


        /// <summary>
        /// Write Temperature Sensor Configuration
        /// Command 35, 186
        /// </summary>
        public void WriteSensorSetup(byte sensorCode, byte wiringCode, float offset, string logTag, string responseTag)
        {
            // Nine-byte range frame: byte 0 is the code chosen per sensor, bytes 1–4 hold the
            // upper range float and bytes 5–8 the lower range float.
            var data = new byte[9];
            float lowerRange;
            float upperRange;
            // Each accepted sensorCode selects a fixed lower/upper range and a leading byte. For
            // example, code 3 gives -270 to 1372 with 0x20, and code 21 gives 0 to 400 with 0x25.
            // Codes 0–20 share 0x20, 21–22 use 0x25 and 24–27 use 0x24.
            switch (sensorCode)
            {
                case 0:
                    lowerRange = 0;
                    upperRange = 1820;
                    data[0] = 0x20;
                    break;
                case 1:
                    lowerRange = -270;
                    upperRange = 1000;
                    data[0] = 0x20;
                    break;
                case 2:
                    lowerRange = -210;
                    upperRange = 1200;
                    data[0] = 0x20;
                    break;
                case 3:
                    lowerRange = -270;
                    upperRange = 1372;
                    data[0] = 0x20;
                    break;
                case 4:
                    lowerRange = -270;
                    upperRange = 1300;
                    data[0] = 0x20;
                    break;
                case 5:
                    lowerRange = -50;
                    upperRange = 1768;
                    data[0] = 0x20;
                    break;
                case 6:
                    lowerRange = -50;
                    upperRange = 1768;
                    data[0] = 0x20;
                    break;
                case 7:
                    lowerRange = -270;
                    upperRange = 400;
                    data[0] = 0x20;
                    break;
                case 8:
                    lowerRange = 0;
                    upperRange = 2320;
                    data[0] = 0x20;
                    break;
                case 9:
                    lowerRange = 0;
                    upperRange = 2320;
                    data[0] = 0x20;
                    break;
                case 10:
                    lowerRange = -200;
                    upperRange = 850;
                    data[0] = 0x20;
                    break;
                case 11:
                    lowerRange = -200;
                    upperRange = 250;
                    data[0] = 0x20;
                    break;
                case 12:
                    lowerRange = -200;
                    upperRange = 250;
                    data[0] = 0x20;
                    break;
                case 13:
                    lowerRange = -50;
                    upperRange = 150;
                    data[0] = 0x20;
                    break;
                case 14:
                    lowerRange = -50;
                    upperRange = 150;
                    data[0] = 0x20;
                    break;
                case 15:
                    lowerRange = -60;
                    upperRange = 180;
                    data[0] = 0x20;
                    break;
                case 16:
                    lowerRange = -60;
                    upperRange = 180;
                    data[0] = 0x20;
                    break;
                case 17:
                    lowerRange = -60;
                    upperRange = 150;
                    data[0] = 0x20;
                    break;
                case 18:
                    lowerRange = -60;
                    upperRange = 180;
                    data[0] = 0x20;
                    break;
                case 19:
                    lowerRange = -60;
                    upperRange = 180;
                    data[0] = 0x20;
                    break;
                case 20:
                    lowerRange = -60;
                    upperRange = 150;
                    data[0] = 0x20;
                    break;
                case 21:
                    lowerRange = 0;
                    upperRange = 400;
                    data[0] = 0x25;
                    break;
                case 22:
                    lowerRange = 0;
                    upperRange = 2000;
                    data[0] = 0x25;
                    break;
                case 24:
                    lowerRange = -10;
                    upperRange = 75;
                    data[0] = 0x24;
                    break;
                case 25:
                    lowerRange = -100;
                    upperRange = 100;
                    data[0] = 0x24;
                    break;
                case 26:
                    lowerRange = -500;
                    upperRange = 500;
                    data[0] = 0x24;
                    break;
                case 27:
                    lowerRange = -1000;
                    upperRange = 1000;
                    data[0] = 0x24;
                    break;
                // Code 23 and any code above 27 end up here, so neither the range frame nor the
                // sensor frame is sent, and the caller gets no signal.
                default:
                    return;
            }
            // Array.Copy takes the first four bytes of each converted float into fixed slots, and
            // throws if FloatToBytes returns fewer than four.
            Array.Copy(TypeConverter.FloatToBytes(upperRange), 0, data, 1, 4);
            Array.Copy(TypeConverter.FloatToBytes(lowerRange), 0, data, 5, 4);
            // The range frame goes out as command 0x23 (35) under logTag before the sensor frame
            // is built. This method does not wait for or inspect the first reply before issuing
            // the second write.
            CommManager.SendAsync(0x23, data, logTag);
            // Twelve-byte sensor frame for command 186: byte 0 is sensorCode, byte 1 is 0xFF, byte
            // 2 is wiringCode, byte 3 is 0xF0, bytes 4–7 hold the offset float and bytes 8–11 stay
            // zero. For code 3, wiring 2 and offset 0.5 the frame starts 03 FF 02 F0.
            var dataSensor = new byte[12];
            dataSensor[0] = sensorCode;
            dataSensor[2] = wiringCode;
            dataSensor[1] = 0xFF; //Minimum Sensor Value
            dataSensor[3] = 0xF0; //Maximum Sensor Value
            Array.Copy(TypeConverter.FloatToBytes(offset), 0, dataSensor, 4, 4);
            CommManager.SendAsync(186, dataSensor, responseTag);
        }

        /// <summary>
        /// Passes 0xF0 as wiringCode; everything else behaves the same, including the silent return
        /// for unsupported sensor codes.
        /// </summary>
        public void WriteSensorSetup(byte sensorCode, float offset, string logTag, string responseTag)
        {
            WriteSensorSetup(sensorCode, 0xF0, offset, logTag, responseTag);
        }

        /// <summary>
        /// Interpret Command 146
        /// </summary>
        public SensorSetupResponse InterpretSensorSetup(DataField commandResponse)
        {
            var response = new SensorSetupResponse();
            // When the response-code check reports an error, the response comes back with only
            // what that check put in it, and Data is never read.
            if (RespCodeInterpreter.CheckResponseCodeErrors(commandResponse, response))
                return response;
            try
            {
                // The reply layout mirrors the sensor frame: byte 0 is the sensor code, byte 2 the
                // wiring code and bytes 4–7 the offset float; bytes 1 and 3 are skipped.
                response.SensorTypeCode = commandResponse.Data[0];
                // A code missing from the table becomes "?" instead of throwing, so one unknown
                // entry does not abort the remaining fields.
                response.SensorType = CommonTables.TemperatureSensorType.ContainsKey(commandResponse.Data[0]) ? CommonTables.TemperatureSensorType[commandResponse.Data[0]] : "?";
                response.SensorWiring = CommonTables.TemperatureSensorWires.ContainsKey(commandResponse.Data[2]) ? CommonTables.TemperatureSensorWires[commandResponse.Data[2]] : "?";
                response.SensorOffset = TypeConverter.BytesToFloat(commandResponse.Data, 4);
            }
            catch
            {
                // Any exception, such as Data shorter than eight bytes, ends parsing without error
                // and returns whatever fields were already set.
                return response;
            }
            return response;
        }


        /// <summary>
        /// Write Alarm Setting
        /// Command 187
        /// </summary>
        public override void WriteAlarmSetting(byte alarmCode, string source)
        {
            // Only alarm codes 0 and 1 are sent; larger values return without sending anything or
            // reporting the rejection.
            if (alarmCode > 0x01)
            {
                return;
            }
            // Three-byte payload for command 0xBB (187): two fixed leading bytes, 0x00 and 0x03,
            // then the alarm code at byte 2.
            var data = new byte[] { 0x00, 0x03, alarmCode };
            CommManager.SendAsync(0xBB, data, source);
        }

        /// <summary>
        /// Interpret Command 147
        /// </summary>
        public override GenericResponse<string> InterpretAlarmSetting(DataField commandResponse)
        {
            var response = new GenericResponse<string>();
            if (RespCodeInterpreter.CheckResponseCodeErrors(commandResponse, response))
                return response;
            try
            {
                // The alarm code is read from byte 2 of the reply, the same position
                // WriteAlarmSetting puts it in; unknown codes map to "?".
                response.Response = CommonTables.AlarmSelectionCodes.ContainsKey(commandResponse.Data[2]) ? CommonTables.AlarmSelectionCodes[commandResponse.Data[2]] : "?";
            }
            catch
            {
                return response;
            }
            return response;
        }
    }

}

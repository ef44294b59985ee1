using System.Collections.Generic;
using SharpAndroidLogic;
using SharpAndroidLogic.InterpretedResponses;

namespace SharpAndroidLogic.HARTDevices
{
    public class GenericDevice
    {
        public CommunicationManager CommManager;
        public ResponseCodeInterpreter RespCodeInterpreter;

        public bool ImplementsSimpleDisplayMode;
        public bool ImplementsWriteAlarmSetting;
        public bool ImplementsWriteProtectMode;
        public bool ImplementsWriteNumPreambles;
        public Dictionary<byte, string> DisplayModeDictionary;
        public Dictionary<byte, string> DeviceVariablesDictionary;

        /// <summary>
        /// 0xFF marks a classification that has not been read yet.
        /// </summary>
        public byte PVClassification = 0xFF;
        public byte SVClassification = 0xFF;
        public byte TVClassification = 0xFF;
        public byte QVClassification = 0xFF;
        /// <summary>
        /// Starts as an empty string until a tag is read.
        /// </summary>
        public string Tag = "";

        public GenericDevice(CommunicationManager commManager, ResponseCodeInterpreter responseCodeInterpreter)
        {
            CommManager = commManager;
            RespCodeInterpreter = responseCodeInterpreter;
        }

        /// <summary>
        /// Simple display mode write. A generic device has none, so nothing is sent.
        /// </summary>
        public virtual void WriteDisplayMode(byte displayMode, string source)
        {
        }

        /// <summary>
        /// Simple display mode read. A generic device has none, so nothing is sent.
        /// </summary>
        public virtual void ReadDisplayMode(string source)
        {
        }

        /// <summary>
        /// Only the response code check: a generic device has no display mode table.
        /// </summary>
        public virtual GenericResponse<string> InterpretDisplayModeResponse(DataField commandResponse)
        {
            var response = new GenericResponse<string>();
            RespCodeInterpreter.CheckResponseCodeErrors(commandResponse, response);
            return response;
        }

        /// <summary>
        /// Alarm setting write. A generic device has none, so nothing is sent.
        /// </summary>
        public virtual void WriteAlarmSetting(byte alarmCode, string source)
        {
        }

        /// <summary>
        /// Only the response code check: a generic device has no alarm setting layout.
        /// </summary>
        public virtual GenericResponse<string> InterpretAlarmSetting(DataField commandResponse)
        {
            var response = new GenericResponse<string>();
            RespCodeInterpreter.CheckResponseCodeErrors(commandResponse, response);
            return response;
        }

        /// <summary>
        /// Protect mode write. A generic device has none, so nothing is sent.
        /// </summary>
        public virtual void WriteProtectMode(byte protectCode, string source)
        {
        }

        /// <summary>
        /// Only the response code check: a generic device has no protect mode table.
        /// </summary>
        public virtual GenericResponse<string> InterpretProtectModeResponse(DataField commandResponse)
        {
            var response = new GenericResponse<string>();
            RespCodeInterpreter.CheckResponseCodeErrors(commandResponse, response);
            return response;
        }
    }
}

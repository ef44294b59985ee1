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
    }
}

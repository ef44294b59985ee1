/*
 * Adds no commands of its own: it inherits every RP2000Gen2 command and interpreter. Its
 * constructor changes only Tag, and its other assignments repeat the base values.
 */
using SharpAndroidLogic.InterpretedResponses;

namespace SharpAndroidLogic.HARTDevices
{
    public class RP2002or2003Gen2 : RP2000Gen2
    {
        public RP2002or2003Gen2(CommunicationManager commManager, ResponseCodeInterpreter responseCodeInterpreter)
            : base(commManager, responseCodeInterpreter)
        {
            ImplementsSimpleDisplayMode = false;
            ImplementsWriteAlarmSetting = true;
            ImplementsWriteProtectMode = true;
            ImplementsWriteNumPreambles = true;
            DeviceVariablesDictionary = CommonTables.SPTDeviceVariablesCodes;
            Tag = "RP2002or2003Gen2";
        }
    }

}

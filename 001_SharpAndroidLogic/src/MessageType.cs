namespace SharpAndroidLogic
{
    //message types sent from connection service to bluetooth service
    //These are used to communicate with the calling activity.
    public enum MessageType
    {
        //Message type for indicating connection state.
        CONNECTION_STATE_CHANGE = 1,
        /// <summary>
        /// Values follow on from 1, so inserting a member shifts every later code.
        /// </summary>
        CONNECTION_PROBLEM,
        CONNECTION_TOAST,
        COMMAND_RECEIVED,
        COMMAND_SENT,
        HART_COMMUNICATION_ERROR
    }
}

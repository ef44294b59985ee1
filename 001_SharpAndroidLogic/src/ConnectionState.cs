/*
 * Integer link states; STATE_NULL is -1, the others run 1 to 5.
 */
namespace SharpAndroidLogic
{
    public enum ConnectionState
    {
        STATE_NULL = -1,
        STATE_NONE = 1,
        STATE_CONNECTING = 2,
        STATE_CONNECTION_FAIL = 3,
        STATE_CONNECTED = 4,
        STATE_CONNECTION_LOST = 5
    }
}

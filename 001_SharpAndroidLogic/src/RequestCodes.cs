/*
 * Intent request codes numbered 1, 2 and 3 by implicit increment.
 */
namespace SharpAndroidLogic
{
    public enum RequestCodes
    {
        //Intent request codes
        REQUEST_CONNECT_DEVICE = 1,
        REQUEST_ENABLE_BT,
        REQUEST_ENABLE_LOCATION,
    }
}

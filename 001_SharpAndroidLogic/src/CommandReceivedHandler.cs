/*
 * Callback signature that receives a sender and a decoded CommandResponse.
 */
namespace SharpAndroidLogic
{
    public delegate void CommandReceivedHandler(object sender, CommandResponse args);
}

/*
 * Declares a handler signature that receives the sender and a CommandRequest.
 */
namespace SharpAndroidLogic
{
    public delegate void SendingCommandHandler(object sender, CommandRequest args);
}

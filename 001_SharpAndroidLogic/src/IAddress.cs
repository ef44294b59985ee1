/*
 * Address contract: export as a byte array, set bytes in sequence, read bytes by index.
 */
namespace SharpAndroidLogic
{
    public interface IAddress
    {
        byte[] ToByteArray();
        void SetNextByte(byte nextByte);
        byte this[int index] { get; }
    }
}

/*
 * Carries an assembly number read from a device; the parameterless constructor leaves it null.
 */
namespace SharpAndroidLogic.InterpretedResponses
{
    public class AssemblyNumberResponse : InterpretedResponse
    {
        public uint? AssemblyNumber;

        public AssemblyNumberResponse() { }

        public AssemblyNumberResponse(uint assemblyNumber)
        {
            AssemblyNumber = assemblyNumber;
        }
    }
}

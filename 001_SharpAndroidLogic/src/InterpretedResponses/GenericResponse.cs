/*
 * Carries one interpreted value of any type; without an argument it holds default(T).
 */
namespace SharpAndroidLogic.InterpretedResponses
{
    public class GenericResponse<T> : InterpretedResponse
    {
        public T Response;

        public GenericResponse() { }

        public GenericResponse(T response) { Response = response; }
    }
}

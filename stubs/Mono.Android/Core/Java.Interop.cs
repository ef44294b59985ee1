// Stands in for Mono.Android's Java.Interop namespace (imported by the code, nothing used).
namespace Java.Interop
{
    public static class JavaObjectExtensions
    {
    }
}

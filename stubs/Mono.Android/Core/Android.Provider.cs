// Stands in for Mono.Android's Android.Provider namespace (imported by the code, nothing used).
namespace Android.Provider
{
    public sealed class Settings : Java.Lang.Object
    {
    }
}

// Stands in for Mono.Android's Android.Service.Carrier namespace (imported by the code, nothing used).
namespace Android.Service.Carrier
{
    public abstract class CarrierService : Java.Lang.Object
    {
    }
}

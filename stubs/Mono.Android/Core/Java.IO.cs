// Stands in for Mono.Android's Java.IO.IOException, the exception the code catches around I/O.
namespace Java.IO
{
    public class IOException : Java.Lang.Exception
    {
        public IOException(string message) : base(message)
        {
        }
    }
}

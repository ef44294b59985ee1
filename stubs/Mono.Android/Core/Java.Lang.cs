// Stands in for Mono.Android's Java.Lang types (Object, Throwable, Exception, ICharSequence).
namespace Java.Lang
{
    public class Object
    {
        // The managed value a conversion from an array wrapped (Message.Obj carries it).
        internal object Wrapped;

        public Object()
        {
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        public static implicit operator Object(byte[] value)
        {
            return new Object { Wrapped = value };
        }
    }

    public class Throwable : System.Exception
    {
        public Throwable()
        {
        }

        public Throwable(string message) : base(message)
        {
        }
    }

    public class Exception : Throwable
    {
        public Exception()
        {
        }

        public Exception(string message) : base(message)
        {
        }
    }

    public interface ICharSequence
    {
        int Length();
    }

    // A string as an ICharSequence, for callers of TextView.OnTextChanged.
    internal sealed class CharSequence : Object, ICharSequence
    {
        private readonly string text;

        internal CharSequence(string text)
        {
            this.text = text ?? "";
        }

        public int Length()
        {
            return text.Length;
        }

        public override string ToString()
        {
            return text;
        }
    }
}

/*
 * A text view that shrinks its font as its text gets longer. Every text change passes the new
 * length to CalculateNewSize and applies the result in sp. Resize does the same on demand, for
 * example after mTextSize has been changed.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Widget;

using Java.Lang;

// Referência: https://stackoverflow.com/a/10680321

namespace RalnoNex
{
    public class ResizableTextView : TextView
    {
        /// <summary>
        /// Starting size in sp, copied into mTextSize by every constructor.
        /// </summary>
        const int DEFAULT_TEXT_SIZE = 30;
        public int mTextSize;

        public ResizableTextView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            mTextSize = DEFAULT_TEXT_SIZE;
        }

        public ResizableTextView(Context context) : base(context)
        {
            mTextSize = DEFAULT_TEXT_SIZE;
        }

        public ResizableTextView(Context context, IAttributeSet attrs) : this(context, attrs, 0)
        {
            mTextSize = DEFAULT_TEXT_SIZE;
        }

        public ResizableTextView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            mTextSize = DEFAULT_TEXT_SIZE;
        }

        protected override void OnTextChanged(ICharSequence text, int start, int lengthBefore, int lengthAfter)
        {
            base.OnTextChanged(text, start, lengthBefore, lengthAfter);

            SetTextSize(Android.Util.ComplexUnitType.Sp, CalculateNewSize(text.Length()));
        }

        /// <summary>
        /// Lengths under 6 keep mTextSize; past that, the size drops 1.5 sp per character beyond 6,
        /// with a floor of 15 sp. With 30: length 6 gives 30, length 10 gives 30 - 1.5*4 = 24, and
        /// length 16 gives exactly 15, which fails the &gt; test and returns the floor.
        /// </summary>
        public float CalculateNewSize(int textLength)
        {
            if (textLength < 6) // Até 6 caracteres não aumenta o tamanho.
                return mTextSize;

            float newTextSize = mTextSize - 1.5f * (textLength - 6);

            if (newTextSize > 15.0f) // Tamanho mínimo de 15 sp.
                return newTextSize;

            return 15.0f;
        }

        public void Resize()
        {
            SetTextSize(Android.Util.ComplexUnitType.Sp, CalculateNewSize(Text.Length));
        }
        
    }
}

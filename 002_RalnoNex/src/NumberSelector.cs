/*
 * A numeric input made of an EditText between minus and plus RepeatButtons, with a warning label
 * for text that does not parse. The plus and minus listeners call IncrementValue or
 * DecrementValue, which post a change of Value to the main looper. The Value setter writes the
 * text, and the TextChanged handler parses it back, clamps it to MinValue..MaxValue and raises
 * ValueChanged, so every parsable text change, typed or set in code, passes through ValidateText.
 * The child fields are assigned in OnFinishInflate, and the setter and handlers need them.
 */
using System;
using System.Globalization;

using Android.Content;
using Android.OS;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;

using Color = Android.Graphics.Color;

namespace RalnoNex {
   public class NumberSelector : LinearLayout {
      /// <summary>
      /// Used only by IncrementValue as a tolerance, so a sum that passes MaxValue by float
      /// rounding alone, such as 1.0000001 against a maximum of 1, is still accepted.
      /// </summary>
      private const float MINIMUM_INCREMENT = 0.000001f;
      private float _value;
      private float _increment;
      private float _maxValue;
      private float _minValue;
      public event EventHandler ValueChanged;
      private Handler _handler;
      /// <summary>
      /// True only while ValidateText assigns a limit to Value, so the re-entrant pass neither
      /// clamps again nor overwrites _value.
      /// </summary>
      private bool _clamping;

      public ValueType ValueType;
      public RepeatButton mBtnMinus;
      public RepeatButton mBtnPlus;
      public EditText mEdtValue;
      public TextView mTxtWarning;

      public float Value {
         get { return _value; }
         set {
            // Only FLOAT and INT write anything; INT truncates toward zero, so 2.9 and -2.9 become
            // 2 and -2. Writing the text fires ValidateText, which then stores the number parsed
            // from the text unless a clamp is in progress.
            switch (ValueType) {
               case ValueType.FLOAT:
                  _value = value;
                  mEdtValue.Text = value.ToString("0.00", CultureInfo.InvariantCulture);
                  break;
               case ValueType.INT:
                  _value = (int)value;
                  mEdtValue.Text = ((int)value).ToString();
                  break;
            }
         }
      }

      public float Increment {
         get { return _increment; }
         set { _increment = value; }
      }

      public float MaxValue {
         get { return _maxValue; }
         set { _maxValue = value; }
      }

      public float MinValue {
         get { return _minValue; }
         set { _minValue = value; }
      }

      public NumberSelector(Context context) : base(context) { InitializeViews(); }
      public NumberSelector(Context context, IAttributeSet attr) : base(context, attr) { InitializeViews(); }
      public NumberSelector(Context context, IAttributeSet attr, int defStyle) : base(context, attr, defStyle) { InitializeViews(); }

      private void InitializeViews() {
         _handler = new Handler(Context.MainLooper);
         
         Orientation = Orientation.Vertical;
         Inflate(Context, Resource.Layout.NumberSelector, this);
      }

      protected override void OnFinishInflate() {
         base.OnFinishInflate();

         mEdtValue = FindViewById<EditText>(Resource.Id.value);
         mBtnMinus = FindViewById<RepeatButton>(Resource.Id.button_minus);
         mBtnPlus = FindViewById<RepeatButton>(Resource.Id.button_plus);
         mTxtWarning = FindViewById<TextView>(Resource.Id.txt_warning);

         mBtnMinus.SetOnClickListener(new MinusClickListener(this));
         mBtnPlus.SetOnClickListener(new PlusClickListener(this));
         mEdtValue.TextChanged += ValidateText;
      }

      /// <summary>
      /// Invisible keeps the buttons' space in the layout; EnableControls restores focus through
      /// FocusableInTouchMode, which on Android also makes the view focusable.
      /// </summary>
      public void DisableControls() {
         mBtnMinus.Visibility = ViewStates.Invisible;
         mBtnPlus.Visibility = ViewStates.Invisible;
         mEdtValue.Focusable = false;
      }

      public void EnableControls() {
         mBtnMinus.Visibility = ViewStates.Visible;
         mBtnPlus.Visibility = ViewStates.Visible;
         mEdtValue.FocusableInTouchMode = true;
      }

      private void ValidateText(object sender, TextChangedEventArgs e) {
         // When the text does not parse, only the warning is shown: _value keeps its previous
         // number and ValueChanged is not raised.
         if (!StringParser.ParseToFloatSubstituteComma(mEdtValue.Text,
                NumberStyles.Any, CultureInfo.InvariantCulture, out float newValue)) {
            mTxtWarning.Visibility = ViewStates.Visible;
         } else {
            mTxtWarning.Visibility = ViewStates.Invisible;

            // Out-of-range input is clamped by assigning Value, which rewrites the text and
            // re-enters this handler with the clamped value. That call keeps the limit, even where
            // the rounded text falls outside it.
            if (!_clamping && (newValue > MaxValue || newValue < MinValue)) {
               _clamping = true;
               if (newValue > MaxValue)
                  Value = MaxValue;
               else
                  Value = MinValue;
               _clamping = false;
            } else if (!_clamping)
               _value = newValue;

            // Raised with null args after every parsable change, including the inner pass of a
            // clamp, so a clamp raises it twice.
            ValueChanged?.Invoke(this, null);
         }
      }

      public void DecrementValue() {
         // Refuses a step that would go below the minimum: with MinValue 0 and Increment 0.5, a
         // Value of 0.4 returns here, while 0.5 posts and becomes 0.
         if (Value < _minValue + _increment) return;
         // Setting Value rewrites the text, whose handler raises ValueChanged.
         _handler.Post(new Action(
            () => {
               Value -= _increment;
            }
         ));
      }

      public void IncrementValue() {
         if (Value + _increment > _maxValue + MINIMUM_INCREMENT) return;
         _handler.Post(new Action(() => {
            Value += _increment;
         }));
      }
   }

	public class PlusClickListener : Java.Lang.Object, View.IOnClickListener
	{
		private readonly NumberSelector _numberSelector;

		public PlusClickListener(NumberSelector numberSelector)
		{
			_numberSelector = numberSelector;
		}

		public void OnClick (View v)
		{
			_numberSelector.IncrementValue();
		}
	}


	public class MinusClickListener : Java.Lang.Object, View.IOnClickListener
	{
		private readonly NumberSelector _numberSelector;

		public MinusClickListener(NumberSelector numberSelector)
		{
			_numberSelector = numberSelector;
		}

		public void OnClick (View v)
		{
			_numberSelector.DecrementValue();
		}
	}
}

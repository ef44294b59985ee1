using System;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Content;
using Android.Support.V4.App;
using Android.Runtime;

namespace RalnoNex
{
	/// <summary>
	/// Fragment to show a Date Picker. It has a callback to return
	/// the date selected.
	/// </summary>
	class Frag_DatePicker : DialogFragment
	{
		public DatePicker mDatePicker;
		public Button mBtnOk;


		/// <summary>
		/// Event Handler to capture the event on date picked.
		/// </summary>
		public event EventHandler<OnDatePickedEventArgs> OnDatePicked;


		private readonly string _previousDate;


		/// <summary>
		/// A parameterless constructor lets the fragment be recreated by the framework; in that
		/// case the previous date is null and the picker keeps its default.
		/// </summary>
		public Frag_DatePicker()
        {

        }


		/// <summary>
		/// 
		/// </summary>
		/// <param name="previousDate"></param>
		public Frag_DatePicker(string previousDate)
		{
			_previousDate = previousDate;
		}


		/// <summary>
		/// Method to inflate the Fragment view. This
		/// is a callback method from the framework
		/// </summary>
		/// <returns></returns>
		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
            // inflate the view
            return inflater.Inflate(Resource.Layout.app_frg_datepicker, container, false);
		}


		public override void OnViewCreated(View view, Bundle savedInstanceState)
		{
			base.OnViewCreated(view, savedInstanceState);

			mDatePicker = view.FindViewById<DatePicker>(Resource.Id.datePicker);

			// The date is only preset when a previous date string was given; null or empty leaves
			// the picker at its default.
			if (_previousDate != null && _previousDate != "")
			{
				SetDate();
			}

			// La vista del botón
			mBtnOk = view.FindViewById<Button>(Resource.Id.btnOk);
			mBtnOk.Click += delegate
			{
				OnDatePicked?.Invoke(this, new OnDatePickedEventArgs(mDatePicker));
				this.Dismiss();	// Cerrar el Fragment
			};
		}


        private void SetDate()
        {
            // Expects "day/month/year"; a part that is not a number makes int.Parse throw here,
            // before any range check.
            int[] date = Array.ConvertAll<string, int>(_previousDate.Split('/'), s => int.Parse(s));

            if (date.Length != 3)
                return;

            // Only coarse ranges are checked; a date such as 31/2 passes this check.
            if (date[0] > 31 || date[0] <= 0 ||
                date[1] > 12 || date[1] <= 0 ||
                date[2] > 3000 || date[2] <= 0)
                return;

            // DatePicker months are zero-based, so "15/3/2020" becomes UpdateDate(2020, 2, 15).
            this.mDatePicker.UpdateDate(date[2], date[1] - 1, date[0]);
        }


		public override void OnActivityCreated(Bundle savedInstanceState)
		{
            // RequestFeature must run before the dialog content is shown, so it comes before the
            // base call.
            Dialog.Window.RequestFeature(WindowFeatures.NoTitle);

            base.OnActivityCreated(savedInstanceState);
        }
	}


	/// <summary>
	/// Event args with the date (day, month and year) selected.
	/// </summary>
	public class OnDatePickedEventArgs: EventArgs
	{
		private int _day;
		private int _month;
		private int _year;


		public int Day
		{
			get { return _day; }
			set { _day = value;  }
		}


		public int Month
		{
			get { return _month; }
			set { _month = value; }
		}


		public int Year
		{
			get { return _year; }
			set { _year = value; }
		}


		public OnDatePickedEventArgs(DatePicker datePicker)
		{
			this.Day = datePicker.DayOfMonth;
			// DatePicker months run from 0 to 11; adding 1 gives months from 1 to 12.
			this.Month = datePicker.Month + 1;	// 0 - 11
			this.Year = datePicker.Year;
		}
	}
}

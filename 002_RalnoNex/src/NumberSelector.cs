using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using System;


namespace RalnoNex
{
	public class PlusClickListener : Java.Lang.Object, View.IOnClickListener
	{
		private readonly NumberSelector _numberSelector;

		/// <summary>
		/// Holds the selector so that each click on the plus view increments its value.
		/// </summary>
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

		/// <summary>
		/// Holds the selector so that each click on the minus view decrements its value.
		/// </summary>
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

using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;


namespace RalnoNex
{
	/// <summary>
	/// Clase que hereda de EditText para implementar una mejora para la detección
	/// del focus sobre el mismo
	/// </summary>
	class CustomEditText : EditText
	{
		#region Constructors

		/// <summary>
		/// Only this constructor subscribes ToggleKeyboard to FocusChange; views inflated from XML
		/// use the attribute constructors and get no handler.
		/// </summary>
		public CustomEditText (Context context) : base (context)
		{
			this.FocusChange += new System.EventHandler<FocusChangeEventArgs> (ToggleKeyboard);
		}


		public CustomEditText (Context context, IAttributeSet attrs) : base (context, attrs)
		{
		}


		public CustomEditText (Context context, IAttributeSet attrs, int defStyle) : base (context, attrs, defStyle)
		{
		}

		#endregion


		#region Methods

		public void ToggleKeyboard(object sender, FocusChangeEventArgs e)
		{

		}

		#endregion
	}
}

using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;

using SharpAndroidLogic;


namespace RalnoNex
{
    /// <summary>
    /// Componente con un EditText y un texto de aviso para mostrar errores
    /// </summary>
    public class NotifyingEditText : LinearLayout
    {
        /// <summary>
        /// Both fields stay null until OnFinishInflate runs, so SetError and ClearError before
        /// inflation throw.
        /// </summary>
        public EditText mEdtText;
        public TextView mTxtWarning;


        /// <summary>
        /// Propiedad para obtener y asignar el texto del EditText
        /// </summary>
        public string Text
        {
            // Returns an empty string instead of throwing when the inner EditText is not yet
            // assigned.
            get
            {
                try
                {
                    return mEdtText.Text;
                }
                catch
                {
                    return "";
                }
            }
            // A failed assignment, such as one before inflation, is swallowed and the text is
            // lost.
            set
            {
                try
                {
                    mEdtText.Text = value;
                }
                catch { }
            }
        }


        #region Constructors
        public NotifyingEditText(Context context) : base(context)
        {
            Inflate(base.Context, Resource.Layout.app_notifying_edit_text, this);
        }


        public NotifyingEditText(Context context, IAttributeSet attr) : base(context, attr)
        {
            Inflate(base.Context, Resource.Layout.app_notifying_edit_text, this);
        }


        public NotifyingEditText(Context context, IAttributeSet attr, int defStyle) : base(context, attr, defStyle)
        {
            Inflate(base.Context, Resource.Layout.app_notifying_edit_text, this);
        }
        #endregion


        #region Methods
        /// <summary>
        /// Child lookups must happen here, after the layout inflated in the constructor has been
        /// attached.
        /// </summary>
        protected override void OnFinishInflate()
        {
            base.OnFinishInflate();

            mEdtText = FindViewById<EditText>(Resource.Id.edtText);
            mTxtWarning = FindViewById<TextView>(Resource.Id.lblRequired);
        }


        /// <summary>
        /// Method to show a warning on the edit text
        /// </summary>
        /// <param name="warning">Warning to show</param>
        public void SetError(string warning)
        {
            // The background switches to the error drawable on every call, even when the same
            // warning is already shown.
            mEdtText.SetBackgroundResource(Resource.Drawable.editext_text_error);
            if (mTxtWarning.Visibility == ViewStates.Invisible)
                mTxtWarning.Visibility = ViewStates.Visible;
            mTxtWarning.Text = warning;
        }


        /// <summary>
        /// Clears the error in the textbox
        /// </summary>
        public void ClearError()
        {
            // The warning is made Invisible rather than Gone, so it keeps its space and the layout
            // does not jump.
            mTxtWarning.Visibility = ViewStates.Invisible;
            mEdtText.SetBackgroundResource(Resource.Drawable.editext_text_normal);
        }


        /// <summary>
        /// Clears the text in the EditText.
        /// </summary>
        public void ClearAll()
        {
            mTxtWarning.Visibility = ViewStates.Invisible;
            mEdtText.Text = "";
            mEdtText.SetBackgroundResource(Resource.Drawable.editext_text_normal);
        }
        #endregion
    }
}

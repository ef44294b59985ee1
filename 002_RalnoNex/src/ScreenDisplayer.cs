/*
 * Read-only view of one screen's settings: a title, a mode, a variable and a precision. The mode
 * and variable setters store the byte code first, then look it up in CommonTables.OnOff or
 * CommonTables.SPTDeviceVariablesCodes: null shows empty text, a code missing from the table shows
 * "?", and any other code shows the table's text. The getters return the stored code in every
 * case. The precision setter shows the digit count followed by a label resource. These are the
 * same tables ScreenEditor builds its spinners from.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using SharpAndroidLogic;
using System;


namespace RalnoNex
{
    /// <summary>
    /// Componente para la visualización de la configuración de una pantalla.
    /// </summary>
    public class ScreenDisplayer : LinearLayout
    {
        public int? ScreenIndex = null;

        /// <summary>
        /// Hold the last assigned codes, whether or not they were found in the tables.
        /// </summary>
        private byte? screenModeCode = null;
        private byte? screenVarCode = null;
        private byte? decimalDigits = null;

        public TextView mTxtScreenTitle;
        public TextView mTxtScreenMode;
        public TextView mTxtScreenVariable;
        public TextView mTxtScreenPrecision;

        public byte? ScreenModeCode
        {
            get { return screenModeCode; }
            set
            {
                screenModeCode = value;
                // Clearing with null blanks the text; the early return keeps the lookup below from
                // running on a missing value.
                if (value == null)
                {
                    mTxtScreenMode.Text = "";
                    return;
                }
                else
                {
                    // Checked before indexing, so an unknown code shows "?" instead of being
                    // looked up.
                    if(!CommonTables.OnOff.ContainsKey(value.Value))
                    {
                        mTxtScreenMode.Text = "?";
                        return;
                    }

                    mTxtScreenMode.Text = CommonTables.OnOff[value.Value];
                }
            }
        }


        public byte? ScreenVariableCode
        {
            get { return screenVarCode; }
            set
            {
                screenVarCode = value;
                if (value == null)
                {
                    mTxtScreenVariable.Text = "";
                    return;
                }
                else
                {
                    if (!CommonTables.SPTDeviceVariablesCodes.ContainsKey(value.Value))
                    {
                        mTxtScreenVariable.Text = "?";
                        return;
                    }

                    mTxtScreenVariable.Text = CommonTables.SPTDeviceVariablesCodes[value.Value];
                }
            }
        }

        public byte? ScreenPrecision
        {
            get { return decimalDigits; }
            set
            {
                decimalDigits = value;
                if (value == null)
                    mTxtScreenPrecision.Text = "";
                else
                    mTxtScreenPrecision.Text = decimalDigits.ToString() + " " + Context.GetText(Resource.String.lblDecimalDigits);
            }
        }


        #region Constructors
        public ScreenDisplayer(Context context) : base(context)
        {
            InitializeViews();
        }

        /// <summary>
        /// The screenIndex argument becomes ScreenIndex, which is zero-based and shown as ScreenIndex
        /// + 1.
        /// </summary>
        public ScreenDisplayer(Context context, int screenIndex) : base(context)
        {
            InitializeViews(screenIndex);
        }


        public ScreenDisplayer(Context context, IAttributeSet attr) : base(context, attr)
        {
            InitializeViews();
        }


        public ScreenDisplayer(Context context, IAttributeSet attr, int defStyle) : base(context, attr, defStyle)
        {
            InitializeViews();
        }
        #endregion


        #region Methods
        /// <summary>
        /// Initialize the components
        /// </summary>
        private void InitializeViews(int? screenIndex = null)
        {
            ScreenIndex = screenIndex;

            // Inflated into this view, so the FindViewById calls below search the added children;
            // the property setters need these fields and work only after this method.
            Inflate(base.Context, Resource.Layout.app_screen_displayer, this);

            mTxtScreenTitle = FindViewById<TextView>(Resource.Id.txtScreenTitle);
            mTxtScreenMode = FindViewById<TextView>(Resource.Id.txtScreenMode);
            mTxtScreenVariable = FindViewById<TextView>(Resource.Id.txtScreenVariable);
            mTxtScreenPrecision = FindViewById<TextView>(Resource.Id.txtScreenPrecision);

            // Without an index, as from the attribute constructors, the title keeps the text from
            // the layout.
            if (ScreenIndex.HasValue)
                mTxtScreenTitle.Text = base.Context.GetText(Resource.String.lblPantalla) + (ScreenIndex + 1).ToString();
        }
        #endregion
    }
}

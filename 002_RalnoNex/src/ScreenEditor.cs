/*
 * Editing counterpart of ScreenDisplayer: three spinners choose a screen's mode, variable and
 * precision. InitializeViews inflates the layout, finds the spinners and then gives each an
 * adapter, and the read-only properties turn each spinner's selected position into a value by
 * indexing its adapter. Mode and variable come from the same CommonTables entries the displayer
 * looks codes up in, so a value read here can be shown there.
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
    /// Componente para la edición de la configuración de una pantalla.
    /// </summary>
    public class ScreenEditor : LinearLayout
    {
        public int? ScreenIndex = null;

        public TextView mTxtScreenTitle;
        public Spinner mSpnScreenMode;
        public Spinner mSpnScreenVariable;
        public Spinner mSpnScreenPrecision;

        /// <summary>
        /// Kept as fields because the getters index them by selected position; they are the same
        /// objects given to the spinners.
        /// </summary>
        private ByteStringAdapter _screenModeAdapter;
        private ByteStringAdapter _screenVariableAdapter;
        private SequentialIntArrayAdapter _screenPrecisionAdapter;


        public byte ScreenMode
        {
            get { return _screenModeAdapter[mSpnScreenMode.SelectedItemPosition]; }
        }

        public byte ScreenVariableCode
        {
            get { return _screenVariableAdapter[mSpnScreenVariable.SelectedItemPosition]; }
        }

        public byte ScreenPrecision
        {
            // The precision adapter yields an int, narrowed here to byte.
            get { return (byte)_screenPrecisionAdapter[mSpnScreenPrecision.SelectedItemPosition]; }
        }


        #region Constructors
        public ScreenEditor(Context context) : base(context)
        {
            InitializeViews();
        }

        public ScreenEditor(Context context, int screenIndex) : base(context)
        {
            InitializeViews(screenIndex);
        }


        public ScreenEditor(Context context, IAttributeSet attr) : base(context, attr)
        {
            InitializeViews();
        }


        public ScreenEditor(Context context, IAttributeSet attr, int defStyle) : base(context, attr, defStyle)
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

            Inflate(base.Context, Resource.Layout.app_screen_editor, this);

            mTxtScreenTitle = FindViewById<TextView>(Resource.Id.txtScreenTitle);
            mSpnScreenMode = FindViewById<Spinner>(Resource.Id.spnScreenMode);
            mSpnScreenVariable = FindViewById<Spinner>(Resource.Id.spnScreenVariable);
            mSpnScreenPrecision = FindViewById<Spinner>(Resource.Id.spnScreenPrecision);

            // Must follow the FindViewById calls, since it assigns adapters to the spinners they
            // return.
            SetupSpinners();

            // Without an index the title keeps the layout's text; with one, index 0 shows the
            // resource text followed by 1.
            if (ScreenIndex.HasValue)
                mTxtScreenTitle.Text = base.Context.GetText(Resource.String.lblPantalla) + (ScreenIndex + 1).ToString();
        }


        private void SetupSpinners()
        {
            _screenModeAdapter = new ByteStringAdapter(Context, CommonTables.OnOff);
            mSpnScreenMode.Adapter = _screenModeAdapter;

            _screenVariableAdapter = new ByteStringAdapter(Context, CommonTables.SPTDeviceVariablesCodes);
            mSpnScreenVariable.Adapter = _screenVariableAdapter;

            _screenPrecisionAdapter = new SequentialIntArrayAdapter(Context, 0, 5, Resource.String.lblDecimalDigit);
            mSpnScreenPrecision.Adapter = _screenPrecisionAdapter;
        }
        #endregion
    }
}

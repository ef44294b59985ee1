/*
 * Provides the pressure trim tab page for a HART device that the command interpreter reports as an
 * RP2000. Users can send upper and lower trim points, each with a unit chosen from a spinner.
 * RP2000Gen2 devices can also have their current trim points read back. Commands are sent through
 * the device object with tag strings. Responses arrive through the ConfigureHART activity's
 * AdjustPressureCommandReceived event, and CommandReceived dispatches them by tag. When the view
 * is created, CheckDevice decides whether the page and its refresh button are shown. The trim
 * values that were last set are replayed into the edit texts in OnStart.
 */
using System;
using System.Globalization;

using Android.Views;
using Android.App;
using Android.Widget;
using Android.OS;
using Android.Support.V4.App;
using Android.Graphics;
using Android.Graphics.Drawables;

using SharpAndroidLogic;
using SharpAndroidLogic.InterpretedResponses;
using SharpAndroidLogic.HARTDevices;

namespace RalnoNex.Fragments
{
    public class Frag_AdjustPressure : Android.Support.V4.App.Fragment
    {
        #region Fields

        private const string TAG = "++ FRAG_ADJUSTPRESS ++";

        public int mPosition;

        public CommunicationManager mCommManager;
        public CommandInterpreter mCommandInterpreter;
        /// <summary>
        /// CheckDevice sets this only when the interpreter's device is an RP2000. Otherwise it
        /// stays null, and the null-conditional calls on it send nothing.
        /// </summary>
        public RP2000 mRPDevice;

        /// <summary>
        /// These hold the values most recently set through the properties, so OnStart can write
        /// them back into the edit texts. The property getters read the edit text instead of these
        /// fields.
        /// </summary>
        private float? _upperTrimValue = null;
        private float? _lowerTrimValue = null;

        private string _lastUpdateTrimPressure = "";
        private string _warningsTrimPressure = "";

        /// <summary>
        /// A single adapter is shared by both unit spinners, so a position means the same unit in
        /// either spinner and in GetUnitPosition.
        /// </summary>
        private UnitsAdapter _pressureUnitsAdaper;

        // ---- ADJUST PRESSURE PAGE ---- 
        private LinearLayout mLylAdjPressure;

        // - PRESSURE TRIM -  
        private TextView mTxtLastUpdateTrimPressure;
        private TextView mTxtWarningsTrimPressure;
        private RefreshButton mBtnRefreshPressureTrimPoints;

        private NotifyingEditText mNdtTrimSuperior;
        private NotifyingEditText mNdtTrimInferior;

        private Spinner mSpnTrimSuperior;
        private Spinner mSpnTrimInferior;

        private Button mBtnTrimSuperior;
        private Button mBtnTrimInferior;

        #endregion

        #region Properties

        public string LastUpdateTrimPressure
        {
            get
            {
                return _lastUpdateTrimPressure;
            }
            set
            {
                _lastUpdateTrimPressure = value;
                mTxtLastUpdateTrimPressure.Text = value;
            }
        }

        public string WarningsTrimPressure
        {
            get
            {
                return _warningsTrimPressure;
            }
            set
            {
                _warningsTrimPressure = value;
                mTxtWarningsTrimPressure.Text = value;
            }
        }

        /// <summary>
        /// Returns whatever the user currently has typed, parsed to a float, or null if it does not
        /// parse. It therefore can differ from the last value set.
        /// </summary>
        public float? UpperTrimValue
        {
            get
            {
                if (StringParser.ParseToFloatSubstituteComma(mNdtTrimSuperior.Text, out float newValue))
                    return newValue;

                return null;
            }
            set
            {
                _upperTrimValue = value;

                if (value == null)
                    mNdtTrimSuperior.Text = "";
                else
                    mNdtTrimSuperior.Text = value.Value.ToString("0.000", CultureInfo.InvariantCulture);

            }
        }

        public float? LowerTrimValue
        {
            get
            {
                if (StringParser.ParseToFloatSubstituteComma(mNdtTrimInferior.Text, out float newValue))
                    return newValue;

                return null;
            }
            set
            {
                _lowerTrimValue = value;

                if (value == null)
                    mNdtTrimInferior.Text = "";
                else
                    mNdtTrimInferior.Text = value.Value.ToString("0.000", CultureInfo.InvariantCulture);

            }
        }

        #endregion

        #region Lifecycle

        /// <summary>
        /// For the platform, which recreates a fragment through a parameterless constructor.
        /// </summary>
        public Frag_AdjustPressure()
        {
        }

        public Frag_AdjustPressure(int position)
        {
            mPosition = position;
        }


        /// <summary>
        /// Assumes the host activity is a ConfigureHART. Responses for this page arrive only
        /// through the AdjustPressureCommandReceived event hooked up here.
        /// </summary>
        public override void OnCreate(Bundle savedInstanceState)
        {

            base.OnCreate(savedInstanceState);

            mCommManager = ((SharpApplication)Activity.Application).mCommunicationManager;
            mCommandInterpreter = ((ConfigureHART)Activity).mCommandInterpreter;
            ((ConfigureHART)Activity).AdjustPressureCommandReceived += CommandReceived;
            ((ConfigureHART)Activity).TabChanged += OnTabChanged;

        }

        public override void OnDestroy()
        {
            // The activity's events outlive this fragment, so its handlers come off them here.
            ((ConfigureHART)Activity).AdjustPressureCommandReceived -= CommandReceived;
            ((ConfigureHART)Activity).TabChanged -= OnTabChanged;
            base.OnDestroy();
        }

        private void OnTabChanged(int currentPosition, int newPosition)
        {
        }

        /// <summary>
        /// Runs after OnViewCreated has bound the edit texts, so the stored trim values can be
        /// written back into them through the property setters.
        /// </summary>
        public override void OnStart()
        {
            base.OnStart();
            PopulateEditTexts();
        }

        private void PopulateEditTexts()
        {
            UpperTrimValue = _upperTrimValue;
            LowerTrimValue = _lowerTrimValue;

        }


        /// <summary>
        /// Each case label must match a tag passed when the command was sent in
        /// RegisterButtonClicks; responses with any other tag are ignored.
        /// </summary>
        private void CommandReceived(DataField commandResponse)
        {
            string update = DateTime.Now.ToString(@"HH\:mm\:ss  dd\/MM\/yy");

            switch (commandResponse.Tag)
            {
                case "ADJUST PRESSURE - TRIM POINTS - READ":
                    // Reading trim points exists only on RP2000Gen2, and the button that sends
                    // this read is shown only for that type.
                    var interpretedResponse = ((RP2000Gen2)mRPDevice).InterpretReadPressureTrimPoints(commandResponse);
                    mBtnRefreshPressureTrimPoints.StopRefresh();
                    WarningsTrimPressure = interpretedResponse.ResponseCode;
                    LastUpdateTrimPressure = update;

                    LowerTrimValue = interpretedResponse.LowerPointValue;
                    UpperTrimValue = interpretedResponse.UpperPointValue;

                    // The response has one units code for both points, so both spinners are moved
                    // to the same position. When the code is null or not in the adapter's list,
                    // the spinners are left unchanged.
                    var unitPosition = GetUnitPosition(interpretedResponse.PointsUnitsCode);
                    if (unitPosition != -1)
                    {
                        mSpnTrimInferior.SetSelection(unitPosition);
                        mSpnTrimSuperior.SetSelection(unitPosition);
                    }

                    break;
                case "ADJUST PRESSURE - TRIM PRESSURE MAX - WRITE":
                    // The max and min trim responses are interpreted the same way; only the tag
                    // differs.
                    var interpretedResponseMax = mRPDevice?.InterpretTrimPressure(commandResponse);
                    WarningsTrimPressure = interpretedResponseMax.ResponseCode;
                    LastUpdateTrimPressure = update;
                    break;
                case "ADJUST PRESSURE - TRIM PRESSURE MIN - WRITE":
                    var interpretedResponseMin = mRPDevice?.InterpretTrimPressure(commandResponse);
                    WarningsTrimPressure = interpretedResponseMin.ResponseCode;
                    LastUpdateTrimPressure = update;
                    break;
            }
        }

        /// <summary>
        /// Maps a device units code to a spinner position in the shared adapter. It returns -1 when
        /// the code is null or not found; for example, if the code matches the third entry in
        /// UnitsCodes, it returns 2.
        /// </summary>
        private int GetUnitPosition(byte? pointsUnitsCode)
        {
            if (pointsUnitsCode == null)
                return -1;

            return _pressureUnitsAdaper.UnitsCodes.FindIndex((byte unit) => unit == pointsUnitsCode);
        }


        #endregion

        #region Interface

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.fragment_adjust_pressure, container, false);
        }


        /// <summary>
        /// RegisterViews has to come first, because CheckDevice, SetSpinners and PopulateFields all
        /// use the views it binds.
        /// </summary>
        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            RegisterViews();
            // CheckDevice also sets mRPDevice, which the click handlers read each time a button is
            // pressed.
            CheckDevice();
            RegisterButtonClicks();
            SetSpinners();
            PopulateFields();
            mLylAdjPressure.Click += ((ConfigureHART)Activity).HideKeyboard;

        }

        private void PopulateFields()
        {

            LastUpdateTrimPressure = _lastUpdateTrimPressure;
            WarningsTrimPressure = _warningsTrimPressure;
        }

        private void RegisterViews()
        {
            mLylAdjPressure = Activity.FindViewById<LinearLayout>(Resource.Id.lylAdjPressure);

            mTxtLastUpdateTrimPressure = Activity.FindViewById<TextView>(Resource.Id.txtLastUpdateTrimPressure);
            mTxtWarningsTrimPressure = Activity.FindViewById<TextView>(Resource.Id.txtWarningsTrimPressure);
            mBtnRefreshPressureTrimPoints = Activity.FindViewById<RefreshButton>(Resource.Id.btnRefreshPressureTrimPoints);

            mNdtTrimSuperior = Activity.FindViewById<NotifyingEditText>(Resource.Id.ndtTrimSuperior);
            mSpnTrimSuperior = Activity.FindViewById<Spinner>(Resource.Id.spnTrimSuperior);
            mBtnTrimSuperior = Activity.FindViewById<Button>(Resource.Id.btnTrimSuperior);

            mNdtTrimInferior = Activity.FindViewById<NotifyingEditText>(Resource.Id.ndtTrimInferior);
            mSpnTrimInferior = Activity.FindViewById<Spinner>(Resource.Id.spnTrimInferior);
            mBtnTrimInferior = Activity.FindViewById<Button>(Resource.Id.btnTrimInferior);

        }

        private void RegisterButtonClicks()
        {

            mBtnTrimInferior.Click += (sender, e) =>
            {

                if (!StringParser.ParseToFloatSubstituteComma(mNdtTrimInferior.Text, out float newValue))
                {
                    mNdtTrimInferior.SetError(GetString(Resource.String.error_invalid_number));
                    return;
                }

                mNdtTrimInferior.ClearError();

                // The unit is the adapter item at the spinner's selected position, and the value
                // is the parsed text. If the text fails to parse, an error is shown and nothing is
                // sent.
                mRPDevice?.TrimPressureLow(_pressureUnitsAdaper[mSpnTrimInferior.SelectedItemPosition], newValue, "ADJUST PRESSURE - TRIM PRESSURE MIN - WRITE");

                ((ConfigureHART)Activity).CommandSentToast.Show();

            };

            mBtnTrimSuperior.Click += (sender, e) =>
            {


                if (!StringParser.ParseToFloatSubstituteComma(mNdtTrimSuperior.Text, out float newValue))
                {
                    mNdtTrimSuperior.SetError(GetString(Resource.String.error_invalid_number));
                    return;
                }

                mNdtTrimSuperior.ClearError();

                mRPDevice?.TrimPressureHigh(_pressureUnitsAdaper[mSpnTrimSuperior.SelectedItemPosition], newValue, "ADJUST PRESSURE - TRIM PRESSURE MAX - WRITE");

                ((ConfigureHART)Activity).CommandSentToast.Show();

            };

            // This casts to RP2000Gen2 and sends the trim points read, then starts the refresh
            // animation, which CommandReceived stops when the response arrives.
            mBtnRefreshPressureTrimPoints.Click += (sender, e) =>
            {
                (mRPDevice as RP2000Gen2).ReadPressureTrimPoints("ADJUST PRESSURE - TRIM POINTS - READ");
                mBtnRefreshPressureTrimPoints.Refresh();
            };
        }

        /// <summary>
        /// Decides which parts of the page apply to the connected device.
        /// </summary>
        private void CheckDevice()
        {
            // ----- ADJUST PRESSURE PAGE -----
            if (mCommandInterpreter.Device is RP2000)
                mRPDevice = mCommandInterpreter.Device as RP2000;
            else
            {
                // Invisible hides the page but keeps its layout space, unlike Gone.
                mLylAdjPressure.Visibility = ViewStates.Invisible;
                return;
            }

            // Only an RP2000Gen2 can read trim points back, so the refresh button is removed from
            // the layout for any other RP2000.
            if (mRPDevice is RP2000Gen2)
                mBtnRefreshPressureTrimPoints.Visibility = ViewStates.Visible;
            else
                mBtnRefreshPressureTrimPoints.Visibility = ViewStates.Gone;
        }

        private void SetSpinners()
        {
            // The adapter is built from the pressure units code table, and its UnitsCodes list is
            // what GetUnitPosition searches.
            _pressureUnitsAdaper = new UnitsAdapter(this.Context, CommonTables.EngineeringUnitsCodesPressure);

            mSpnTrimSuperior.Adapter = _pressureUnitsAdaper;
            mSpnTrimInferior.Adapter = _pressureUnitsAdaper;

        }

    }

    #endregion
}

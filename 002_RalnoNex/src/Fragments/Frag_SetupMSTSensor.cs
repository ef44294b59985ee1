/*
 * A fragment that shows the sensor setup of a connected MST series HART device and lets the user
 * change sensor type, wiring and offset. OnCreate takes the communication manager and command
 * interpreter from the host application and activity and subscribes to the activity's sensor-setup
 * response event. OnViewCreated finds the views, keeps the device if it is an MSTSeries, wires the
 * buttons, fills the spinners and redraws the fields. The Refresh and Send buttons ask the device
 * to read or write with a response tag, and the reply comes back through CommandReceived, which
 * matches that tag, updates the properties and sets units from the sensor type code.
 */
using System;
using System.Globalization;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Support.V4.App;
using SharpAndroidLogic;
using SharpAndroidLogic.InterpretedResponses;
using SharpAndroidLogic.HARTDevices;

namespace RalnoNex.Fragments
{
    /// <summary>
    /// Casts its Activity to ConfigureHART in several places, so it only works hosted by that
    /// activity.
    /// </summary>
    public class Frag_SetupMSTSensor : Fragment
    {
        /// <summary>
        /// Backing fields hold the last shown values apart from the views, so PopulateFields can
        /// redraw them onto newly found TextViews.
        /// </summary>
        string _lastUpdateSensorType = "";
        string _warningsSensorType = "";
        string _sensorType = "";
        string _sensorWiring = "";
        /// <summary>
        /// Null means no offset known yet and shows as empty text.
        /// </summary>
        float? _sensorOffset = null;
        string _sensorOffsetUnits = "";
        string _newSensorOffsetUnits = "";

        public string LastUpdateSensorType
        {
            get { return _lastUpdateSensorType; }
            // Each setter writes both the backing field and its TextView, so properties can only
            // be set after RegisterViews has found the views.
            set { _lastUpdateSensorType = value; mTxtLastUpdateSensorType.Text = value; }
        }
        public string WarningsSensorType
        {
            get { return _warningsSensorType; }
            set { _warningsSensorType = value; mTxtWarningsSensorType.Text = value; }
        }
        public string SensorType
        {
            get { return _sensorType; }
            set { _sensorType = value; mTxtSensorType.Text = value; }
        }
        public string SensorWiring
        {
            get { return _sensorWiring; }
            set { _sensorWiring = value; mTxtSensorWiring.Text = value; }
        }
        public float? SensorOffset
        {
            get { return _sensorOffset; }
            // Formats with two decimals in the invariant culture, so 1.5 shows as "1.50" whatever
            // the device locale, and null shows as "".
            set { _sensorOffset = value; mTxtSensorOffset.Text = value == null ? "" : ((float)value).ToString("0.00", CultureInfo.InvariantCulture); }
        }
        public string SensorOffsetUnits
        {
            get { return _sensorOffsetUnits; }
            set { _sensorOffsetUnits = value; mTxtSensorOffsetUnits.Text = value; }
        }
        public string NewSensorOffsetUnits
        {
            get { return _newSensorOffsetUnits; }
            set { _newSensorOffsetUnits = value; mTxtNewSensorOffsetUnits.Text = value; }
        }

        private const string TAG = "++ FRAG_SETUP_MST_SENSOR ++";
        public int mPosition;
        public CommunicationManager mCommManager;
        public CommandInterpreter mCommandInterpreter;

        private LinearLayout mLylSetupMSTSensor;
        private LinearLayout mLylModifySensorWiring;

        private RefreshButton mBtnRefreshSensorType;

        private TextView mTxtLastUpdateSensorType;
        private TextView mTxtWarningsSensorType;

        private TextView mTxtSensorType;
        private TextView mTxtSensorWiring;
        private TextView mTxtSensorOffset;
        private TextView mTxtSensorOffsetUnits;
        private Button mBtnModifySensorType;

        private CollapsableLayout mLyrModifySensorType;
        private Spinner mSpnSensorType;
        private Spinner mSpnSensorWiring;
        private NotifyingEditText mNdtSensorOffset;
        private TextView mTxtNewSensorOffsetUnits;
        private Button mBtnSendSensorType;
        private Button mBtnCancelSensorType;

        public MSTSeries mMSTDevice;

        ByteStringAdapter _sensorTypeAdapter;
        ByteStringAdapter _sensorWiringAdapter;

        /// <summary>
        /// For the platform, which recreates a fragment through a parameterless constructor.
        /// </summary>
        public Frag_SetupMSTSensor()
        {
        }

        public Frag_SetupMSTSensor(int position)
        {
            mPosition = position;
        }

        /***********************************************************************
         * Android Events
         */

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Both casts assume the host application is a SharpApplication and the activity a
            // ConfigureHART.
            mCommManager = ((SharpApplication)Activity.Application).mCommunicationManager;
            mCommandInterpreter = ((ConfigureHART)Activity).mCommandInterpreter;

            ((ConfigureHART)Activity).SetupMSTSensorCommandReceived += CommandReceived;
            ((ConfigureHART)Activity).TabChanged += OnTabChanged;
        }

        public override void OnDestroy()
        {
            // The activity's events outlive this fragment, so its handlers come off them here.
            ((ConfigureHART)Activity).SetupMSTSensorCommandReceived -= CommandReceived;
            ((ConfigureHART)Activity).TabChanged -= OnTabChanged;
            base.OnDestroy();
        }

        void OnTabChanged(int currentPosition, int newPosition)
        {
        }

        /// <summary>
        /// Dispatches on the response Tag, which must equal the responseTag strings passed to
        /// ReadSensorSetup and WriteSensorSetup in RegisterButtonClicks.
        /// </summary>
        void CommandReceived(DataField commandResponse)
        {
            var currentDateTime = DateTime.Now;
            // The backslashes make the colons and slashes literal rather than culture separators,
            // giving the time, two spaces, then a day/month/two-digit-year date.
            string timestamp = currentDateTime.ToString("HH\\:mm\\:ss").Trim() + "  " + currentDateTime.ToString("dd\\/MM\\/yy").Trim();

            switch (commandResponse.Tag)
            {
                case "SETUP MST SENSOR - SENSOR INFO - READ":
                    {
                        // The device turns the raw response into the response code, type and
                        // wiring texts, offset and numeric type code used below.
                        SensorSetupResponse sensorSetup = mMSTDevice?.InterpretSensorSetup(commandResponse);

                        WarningsSensorType = sensorSetup.ResponseCode;
                        LastUpdateSensorType = timestamp;

                        // Only the read case stops the refresh animation, since only the Refresh
                        // button starts it.
                        mBtnRefreshSensorType.StopRefresh();

                        SensorType = sensorSetup.SensorType;
                        SensorWiring = sensorSetup.SensorWiring;
                        SensorOffset = sensorSetup.SensorOffset;

                        // Sets the current offset units and also the device's PV classification
                        // from the reported type code.
                        SetupSensorUnits(sensorSetup.SensorTypeCode);

                        break;
                    }
                // Handled like a read reply, so the shown values reflect what the device reports
                // back after the write.
                case "SETUP MST SENSOR - SENSOR INFO - WRITE":
                    {
                        SensorSetupResponse sensorSetup = mMSTDevice?.InterpretSensorSetup(commandResponse);

                        WarningsSensorType = sensorSetup.ResponseCode;
                        LastUpdateSensorType = timestamp;

                        SensorType = sensorSetup.SensorType;
                        SensorWiring = sensorSetup.SensorWiring;
                        SensorOffset = sensorSetup.SensorOffset;

                        SetupSensorUnits(sensorSetup.SensorTypeCode);

                        break;
                    }
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // attachToRoot is false because the fragment manager attaches the returned view
            // itself.
            return inflater.Inflate(Resource.Layout.fragSetupMSTSensor, container, false);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // RegisterViews must run first, because every later step and every property setter
            // touches the found views.
            RegisterViews();
            CheckDeviceType();
            RegisterButtonClicks();

            // The modify panel starts collapsed; the Modify button toggles it open.
            mLyrModifySensorType.Visibility = ViewStates.Gone;

            SetSpinners();
            // Runs after SetSpinners so the values held in the backing fields are the last ones
            // drawn.
            PopulateFields();

            // Hide the keyboard when the background is clicked
            mLylSetupMSTSensor.Click += ((ConfigureHART)Activity).HideKeyboard;
        }

        /***********************************************************************
         * Methods
         */

        void RegisterViews()
        {
            // Views are looked up through the activity, not the fragment's own view, so these ids
            // must be unique across the whole activity layout.
            mLylSetupMSTSensor = Activity.FindViewById<LinearLayout>(Resource.Id.lylSetupMSTSensor);
            mLylModifySensorWiring = Activity.FindViewById<LinearLayout>(Resource.Id.lylModifySensorWiring);

            mBtnRefreshSensorType = Activity.FindViewById<RefreshButton>(Resource.Id.btnRefreshSensorType);

            mTxtLastUpdateSensorType = Activity.FindViewById<TextView>(Resource.Id.txtLastUpdateSensorType);
            mTxtWarningsSensorType = Activity.FindViewById<TextView>(Resource.Id.txtWarningsSensorType);

            mTxtSensorType = Activity.FindViewById<TextView>(Resource.Id.txtSensorType);
            mTxtSensorWiring = Activity.FindViewById<TextView>(Resource.Id.txtSensorWiring);
            mTxtSensorOffset = Activity.FindViewById<TextView>(Resource.Id.txtSensorOffset);
            mTxtSensorOffsetUnits = Activity.FindViewById<TextView>(Resource.Id.txtSensorOffsetUnits);
            mBtnModifySensorType = Activity.FindViewById<Button>(Resource.Id.btnModifySensorType);

            mLyrModifySensorType = Activity.FindViewById<CollapsableLayout>(Resource.Id.lyrModifySensorType);
            mSpnSensorType = Activity.FindViewById<Spinner>(Resource.Id.spnSensorType);
            mSpnSensorWiring = Activity.FindViewById<Spinner>(Resource.Id.spnSensorWiring);
            mNdtSensorOffset = Activity.FindViewById<NotifyingEditText>(Resource.Id.ndtSensorOffset);
            mTxtNewSensorOffsetUnits = Activity.FindViewById<TextView>(Resource.Id.txtNewSensorOffsetUnits);
            mBtnSendSensorType = Activity.FindViewById<Button>(Resource.Id.btnSendSensorType);
            mBtnCancelSensorType = Activity.FindViewById<Button>(Resource.Id.btnCancelSensorType);
        }

        /// <summary>
        /// Determines if the connected device is an MST series device, and if so, keeps a reference
        /// to it; otherwise the setup layout is hidden.
        /// </summary>
        void CheckDeviceType()
        {
            if (mCommandInterpreter.Device is MSTSeries)
            {
                mMSTDevice = mCommandInterpreter.Device as MSTSeries;
            }
            else
            {
                // Invisible hides the layout but keeps its space, unlike Gone; mMSTDevice stays
                // null, so later device calls through ?. do nothing.
                mLylSetupMSTSensor.Visibility = ViewStates.Invisible;
            }
        }

        void RegisterButtonClicks()
        {
            mBtnRefreshSensorType.Click += (sender, e) => {
                // The tag given here is the string CommandReceived matches, and Refresh starts the
                // animation that the read reply stops.
                mMSTDevice?.ReadSensorSetup("SETUP MST SENSOR - SENSOR INFO - READ");
                mBtnRefreshSensorType.Refresh();
            };
            mBtnModifySensorType.Click += mLyrModifySensorType.Toggle;
            mBtnSendSensorType.Click += (sender, e) =>
            {
                // On a parse failure the field shows the generic invalid error and nothing is
                // sent; a valid value clears any earlier error.
                if (!StringParser.ParseToFloatSubstituteComma(mNdtSensorOffset.Text, NumberStyles.Any, CultureInfo.InvariantCulture, out float newValue))
                {
                    mNdtSensorOffset.SetError(GetString(Resource.String.devrg_invalidGeneric));
                    return;
                }
                else
                {
                    mNdtSensorOffset.ClearError();
                }

                // The adapter's indexer maps the selected spinner position to the byte code from
                // CommonTables.TemperatureSensorType.
                byte newType = _sensorTypeAdapter[mSpnSensorType.SelectedItemPosition];

                // When the wiring row is not visible, the write overload without a wiring code is
                // used.
                if (mLylModifySensorWiring.Visibility != ViewStates.Visible)
                {
                    // The responseTag matches the WRITE case in CommandReceived; the logTag is a
                    // separate string and is not used for dispatch there.
                    mMSTDevice?.WriteSensorSetup(
                        sensorCode: newType,
                        offset: newValue,
                        logTag: "ADJUST RANGE - DEVICE - INFO - WRITE",
                        responseTag: "SETUP MST SENSOR - SENSOR INFO - WRITE");
                }
                else
                {
                    mMSTDevice?.WriteSensorSetup(
                        sensorCode: newType,
                        wiringCode: _sensorWiringAdapter[mSpnSensorWiring.SelectedItemPosition],
                        offset: newValue,
                        logTag: "ADJUST RANGE - DEVICE - INFO - WRITE",
                        responseTag: "SETUP MST SENSOR - SENSOR INFO - WRITE");
                }

                // Collapses the panel after sending but leaves the entered offset in place, unlike
                // Cancel.
                mLyrModifySensorType.Toggle();
            };
            mBtnCancelSensorType.Click += (sender, e) =>
            {
                mLyrModifySensorType.Toggle();
                // Cancel both collapses the panel and empties the offset field.
                mNdtSensorOffset.ClearAll();
            };
        }

        void SetSpinners()
        {
            // Adapters are kept in fields because the Send handler and SetupSensorType index them
            // by spinner position.
            _sensorTypeAdapter = new ByteStringAdapter(Context, CommonTables.TemperatureSensorType);
            mSpnSensorType.Adapter = _sensorTypeAdapter;

            _sensorWiringAdapter = new ByteStringAdapter(Context, CommonTables.TemperatureSensorWires);
            mSpnSensorWiring.Adapter = _sensorWiringAdapter;

            // Selecting a type updates wiring row visibility and the units shown next to the new
            // offset.
            mSpnSensorType.ItemSelected += SetupSensorType;
        }

        void PopulateFields()
        {
            // Assigning each property its own backing field pushes the held values into the
            // just-found TextViews without changing them.
            LastUpdateSensorType = _lastUpdateSensorType;
            WarningsSensorType = _warningsSensorType;

            SensorType = _sensorType;
            SensorWiring = _sensorWiring;
            SensorOffset = _sensorOffset;
            SensorOffsetUnits = _sensorOffsetUnits;
            NewSensorOffsetUnits = _newSensorOffsetUnits;
        }

        /// <summary>
        /// Maps the selected type code to units by band: below 21 gives °C, 21 and 22 give Ω, 23 to
        /// 27 give mV, and 28 or more leaves the units as they were. For example, code 22 gives Ω
        /// and shows the wiring row.
        /// </summary>
        void SetupSensorType(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            byte sensorTypeCode = _sensorTypeAdapter[e.Position];

            // Send reads this visibility to choose the write overload, so hiding the row here also
            // decides that no wiring code is written.
            mLylModifySensorWiring.Visibility = HasNoWiringOption(sensorTypeCode) ? ViewStates.Invisible : ViewStates.Visible;

            if (sensorTypeCode < 21)
            {
                NewSensorOffsetUnits = "°C";
            }
            else if (sensorTypeCode <= 22)
            {
                NewSensorOffsetUnits = "Ω";
            }
            else if (sensorTypeCode < 28)
            {
                NewSensorOffsetUnits = "mV";
            }
        }

        /// <summary>
        /// True for codes 0–9 and 24–255; for example 5 and 24 have no wiring option, while 10 and
        /// 23 do.
        /// </summary>
        static bool HasNoWiringOption(byte sensorTypeCode) => sensorTypeCode < 10 || sensorTypeCode > 23;

        /// <summary>
        /// Uses the same bands as SetupSensorType but for the current units, and also sets the
        /// device's PVClassification to 240, 241 or 242 for each band; a code of 28 or above leaves
        /// both unchanged.
        /// </summary>
        void SetupSensorUnits(byte sensorTypeCode)
        {
            if (sensorTypeCode < 21)
            {
                SensorOffsetUnits = "°C";
                mCommandInterpreter.Device.PVClassification = 240;
            }
            else if (sensorTypeCode <= 22)
            {
                SensorOffsetUnits = "Ω";
                mCommandInterpreter.Device.PVClassification = 241;
            }
            else if (sensorTypeCode < 28)
            {
                SensorOffsetUnits = "mV";
                mCommandInterpreter.Device.PVClassification = 242;
            }
        }
    }
}

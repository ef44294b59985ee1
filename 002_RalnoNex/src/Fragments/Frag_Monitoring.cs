/*
 * Polls a HART device's primary variable and loop current on a timer and shows them with their
 * unit and percentage. ToggleMonitoring flips IsMonitoring and starts or stops polling. Starting
 * creates a one-shot Timer whose callback, ReadPVandCurrent, sends two tagged read requests and
 * re-arms itself after RefreshRate seconds. The ConfigureHART activity hands the replies back
 * through MonitoringCommandReceived, and CommandReceived sorts them by tag. Leaving the tab stops
 * the timer without clearing IsMonitoring, so coming back resumes polling. Tapping the units area
 * opens a picker, and the chosen code is written to the device.
 */
using Android.Content;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using System;
using System.Globalization;
using System.Runtime.ConstrainedExecution;
using System.Threading;

using AlertDialog = Android.App.AlertDialog;
using AndroidResource = Android.Resource;
using Log = Android.Util.Log;
using Fragment = Android.Support.V4.App.Fragment;

using SharpAndroidLogic;
using SharpAndroidLogic.InterpretedResponses;


namespace RalnoNex.Fragments
{
    public class Frag_Monitoring : Fragment
    {
        #region Private Members

        /// <summary>
        /// Tag for this fragment's debug log lines.
        /// </summary>
        private const string TAG = "++ FRAG_MONITORING ++";

        /// <summary>
        /// Tab index of this fragment. OnTabChanged compares the old and new positions against it.
        /// </summary>
        public int mPosition;
        public CommunicationManager mCommManager;
        public CommandInterpreter mCommandInterpreter;

        /// <summary>
        /// Classification code that the interpreter turns into the PV title text. The units picker
        /// also receives it.
        /// </summary>
        private byte _pvClassification;

        /// <summary>
        /// A new timer is created on each start. _readVariables is built once in OnCreate, so
        /// SetupTimer needs OnCreate to have run.
        /// </summary>
        private Timer _timer;
        private TimerCallback _readVariables;
        /// <summary>
        /// Seconds between reads, 4 by default. The selector limits it to 2-60.
        /// </summary>
        private int _refreshRate = 4;
        /// <summary>
        /// Null readings show as dashes.
        /// </summary>
        private float? _pv;
        private float? _percentage;
        private float? _current;
        private string _pvUnits;

        /// <summary>
        /// Readings stay hidden until the first start. Once set it stays true, so a recreated view
        /// is not hidden again.
        /// </summary>
        private bool _hasMonitored;
        /// <summary>
        /// Written on the UI thread and read in the timer callback, which runs on a thread-pool
        /// thread.
        /// </summary>
        private bool _isMonitoring;
        #endregion

        #region Public Components

        public LinearLayout mLylMonitoringTab;
        public LinearLayout mLylPercentage;
        public RelativeLayout mLyrPVUnits;
        public RelativeLayout mLyrCurrUnits;
        public TextView mTitlePV;
        public TextView mTxtPV;
        public TextView mTxtPVUnits;
        public TextView mTxtPercentage;
        public TextView mTxtCurrent;
        public NumberSelector mNbsRefreshRate;
        public TextView mTxtMonitoringButton;
        public ImageButton mBtnToggleMonitor;
        #endregion

        #region Public Properties

        /// <summary>
        /// The setter needs both mCommandInterpreter and mTitlePV, so it is first used in
        /// OnViewCreated after RegisterViews.
        /// </summary>
        public byte PVClassification
        {
            get => _pvClassification;
            set
            {
                _pvClassification = value;
                mTitlePV.Text = mCommandInterpreter.InterpretVariableClassification(value);
            }
        }
        /// <summary>
        /// Four decimals with invariant culture, e.g. 12.3 shows "12.3000" with a dot in any
        /// locale.
        /// </summary>
        public float? PV
        {
            get => _pv;
            set
            {
                _pv = value;

                if (value != null) mTxtPV.Text = value.Value.ToString("0.0000", CultureInfo.InvariantCulture);
                else mTxtPV.Text = "-------";
            }
        }
        public string PVUnits
        {
            get => _pvUnits;
            set
            {
                _pvUnits = value;
                mTxtPVUnits.Text = value;
            }
        }

        /// <summary>
        /// One decimal, rounded, e.g. 45.67 shows "45.7".
        /// </summary>
        public float? Percentage
        {
            get => _percentage;
            set
            {
                _percentage = value;
                if (value != null) mTxtPercentage.Text = value.Value.ToString("0.0", CultureInfo.InvariantCulture);
                else mTxtPercentage.Text = "-------";
            }
        }

        public float? Current
        {
            get => _current;
            set
            {
                _current = value;
                if (value != null) mTxtCurrent.Text = value.Value.ToString("0.0000", CultureInfo.InvariantCulture);
                else mTxtCurrent.Text = "-------";

            }
        }

        /// <summary>
        /// Only stores the flag. ToggleMonitoring and OnTabChanged do the starting and stopping.
        /// </summary>
        public bool IsMonitoring
        {
            get => _isMonitoring;
            set
            {
                _isMonitoring = value;
            }
        }

        /// <summary>
        /// Read each time the callback re-arms the timer, so a new value takes effect from the next
        /// scheduling.
        /// </summary>
        public int RefreshRate
        {
            get => _refreshRate;
            set
            {
                _refreshRate = value;
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// For the platform, which recreates a fragment through a parameterless constructor.
        /// </summary>
        public Frag_Monitoring()
        {
        }

        public Frag_Monitoring(int position) => mPosition = position;
        #endregion

        #region Overridden Methods
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            mCommManager = ((SharpApplication)Activity.Application).mCommunicationManager;
            mCommandInterpreter = ((ConfigureHART)Activity).mCommandInterpreter;

            ((ConfigureHART)Activity).MonitoringCommandReceived += CommandReceived;
            ((ConfigureHART)Activity).TabChanged += OnTabChanged;

            // The callback delegate is created once and reused by every timer SetupTimer makes.
            _readVariables = new TimerCallback(ReadPVandCurrent);
        }

        /// <summary>
        /// Replies are sorted by the tag given when each request was sent.
        /// </summary>
        private void CommandReceived(DataField commandResponse)
        {
            switch (commandResponse.Tag)
            {
                case "MONITORING - PV - READ":
                    {
                        var reading = mCommandInterpreter.InterpretReadPV(commandResponse);

                        PV = reading.PV;
                        PVUnits = reading.PVUnits;

                        break;
                    }
                case "MONITORING & ADJUST CURRENT - CURRENT - READ":
                    {
                        var response = mCommandInterpreter.InterpretReadCurrent(commandResponse);

                        Current = response.Current;
                        Percentage = response.Percentage;
                        break;
                    }
                // On a response code or communication error, the user sees the error text,
                // preceded by an invalid-selection notice when the code is 2. Otherwise the
                // returned unit text replaces the shown unit.
                case "MONITORING - PV UNIT - WRITE":
                    {
                        var response = mCommandInterpreter.InterpretPVUnit(commandResponse);
                        if (response.HasResponseCode || response.HasComunicationError)
                        {
                            if (commandResponse.CommandStatus.ResponseCode == 2)
                                Toast.MakeText(Context, base.GetText(Resource.String.command_invalidSelection), ToastLength.Short).Show();

                            Toast.MakeText(Context, response.ResponseCode, ToastLength.Short).Show();
                        }
                        else PVUnits = response.Response;
                        break;
                    }
            }


        }
        /// <summary>
        /// Inflated with attachToRoot false because the fragment manager attaches the view.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.tab_monitoring, container, false);
        }

        /// <summary>
        /// RegisterViews must precede every step that touches views. HideControls runs only before
        /// the first start.
        /// </summary>
        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {

            base.OnViewCreated(view, savedInstanceState);

            RegisterViews();
            if (!_hasMonitored)
                HideControls();

            SetRefreshRateNumberSelector();

            PVClassification = mCommandInterpreter.Device.PVClassification;
            mBtnToggleMonitor.Click += ToggleMonitoring;
            mLyrPVUnits.Click += ShowPVUnitsPicker;

            PopulateFields();

            mLylMonitoringTab.Click += ((ConfigureHART)Activity).HideKeyboard;

        }


        #endregion

        /// <summary>
        /// Pushes the kept values back through their setters, and the kept rate back into the
        /// selector.
        /// </summary>
        private void PopulateFields()
        {
            PV = _pv;
            PVUnits = _pvUnits;
            Percentage = _percentage;
            Current = _current;

            mNbsRefreshRate.Value = _refreshRate;
        }

        #region Private Methods
        /// <summary>
        /// Register components to variables
        /// </summary>
        private void RegisterViews()
        {
            // Found on the activity, so these ids must be unique in its layout.
            mLylMonitoringTab = Activity.FindViewById<LinearLayout>(Resource.Id.lylMonitoringTab);
            mLylPercentage = Activity.FindViewById<LinearLayout>(Resource.Id.lylPercentage);
            mLyrPVUnits = Activity.FindViewById <RelativeLayout>(Resource.Id.lyrPVUnits);
            mLyrCurrUnits = Activity.FindViewById <RelativeLayout>(Resource.Id.lyrCurrUnits);
            mTitlePV = Activity.FindViewById<TextView>(Resource.Id.titlePV);
            mTxtPV = Activity.FindViewById<TextView>(Resource.Id.txtPV);
            mTxtPVUnits = Activity.FindViewById<TextView>(Resource.Id.txtPVUnits);
            mTxtPercentage = Activity.FindViewById<TextView>(Resource.Id.txtPercentage);
            mTxtCurrent = Activity.FindViewById<TextView>(Resource.Id.txtCurrent);
            mNbsRefreshRate = Activity.FindViewById<NumberSelector>(Resource.Id.numRefreshRate);
            mTxtMonitoringButton = Activity.FindViewById<TextView>(Resource.Id.txtMonitorButton);
            mBtnToggleMonitor = Activity.FindViewById<ImageButton>(Resource.Id.btnToggleMonitor);
        }

        /// <summary>
        /// Integer steps of 1 from 2 to 60 seconds. Each change is written back to RefreshRate.
        /// </summary>
        private void SetRefreshRateNumberSelector()
        {
            mNbsRefreshRate.MaxValue = 60;
            mNbsRefreshRate.MinValue = 2;
            mNbsRefreshRate.Increment = 1;

            mNbsRefreshRate.Value = RefreshRate;
            mNbsRefreshRate.ValueType = ValueType.INT;

            mNbsRefreshRate.ValueChanged += (sender, e) =>
            {
                RefreshRate = (int)mNbsRefreshRate.Value;
            };
        }

        /// <summary>
        /// Timeout.Infinite as the period makes each firing one-shot, so reads never overlap. The
        /// next one is scheduled only after the callback has sent both requests. For example, with
        /// RefreshRate 4 the first read is at once and each later one about 4 s after the previous
        /// callback re-armed the timer.
        /// </summary>
        private void SetupTimer()
        {
            Log.Debug(TAG, "++++++NEW TIMER:" + _refreshRate.ToString() + "SECONDS");
            // Started only once _timer is set: the callback re-arms _timer and may run at once.
            _timer = new Timer(_readVariables, null, Timeout.Infinite, Timeout.Infinite);
            _timer.Change(0, Timeout.Infinite);
        }

        /// <summary>
        /// Called by the toggle and by OnTabChanged on return to this tab. The rate selector is
        /// disabled while the timer runs.
        /// </summary>
        public void StartMonitoring()
        {
            if (!_hasMonitored)
            {
                _hasMonitored = true;
                ShowControls();
            }


            mBtnToggleMonitor?.SetImageResource(Resource.Drawable.btnStop);
            mTxtMonitoringButton.SetText(Resource.String.monitor_stop);

            mNbsRefreshRate?.DisableControls();
            SetupTimer();

        }


        /// <summary>
        /// Leaves IsMonitoring as it is, which lets OnTabChanged resume on return. The toggle
        /// clears the flag before calling here.
        /// </summary>
        public void StopMonitoring()
        {
            mBtnToggleMonitor?.SetImageResource(Resource.Drawable.btnPlay);
            mTxtMonitoringButton.SetText(Resource.String.monitor_startMonitoring);

            mNbsRefreshRate?.EnableControls();
            _timer?.Dispose();
            
        }

        #endregion

        #region Events

        /// <summary>
        /// The flag flips first, so StartMonitoring and StopMonitoring see the new state.
        /// </summary>
        private void ToggleMonitoring(object sender, EventArgs e)
        {

            IsMonitoring = !_isMonitoring;

            if (IsMonitoring)
            {
                StartMonitoring();
            }
            else
            {
                StopMonitoring();
            }
        }

        /// <summary>
        /// Only sends the two requests. The values arrive later through CommandReceived under the
        /// same tags.
        /// </summary>
        private void ReadPVandCurrent(Object state)
        {
            if (IsMonitoring)
            {
                Log.Debug(TAG, "READ PV AND CURRENT");
                mCommandInterpreter.ReadPV("MONITORING - PV - READ");
                mCommandInterpreter.ReadCurrent("MONITORING & ADJUST CURRENT - CURRENT - READ");
                // Rescheduled only while monitoring. Otherwise the callback disposes the timer, so
                // a callback that was already queued ends the chain, as does a stop that disposed
                // the timer during the read.
                try { _timer.Change(_refreshRate * 1000, Timeout.Infinite); }
                catch (ObjectDisposedException) { }
            }
            else
            {
                Log.Debug(TAG, "DISPOSE TIMER");
                _timer.Dispose();
            }
        }
        #endregion

        /// <summary>
        /// With mPosition 2 and monitoring on, 2→3 stops polling and 3→2 restarts it, while 0→1
        /// changes nothing. With monitoring off, no tab change has any effect.
        /// </summary>
        private void OnTabChanged(int currentPosition, int newPosition)
        {

            // only stop/start timer if changing in or out of monitoring tab
            bool neitherIsThisTab = (currentPosition != mPosition && newPosition != mPosition);
            if (!IsMonitoring | (neitherIsThisTab))
                return;

            if (newPosition != mPosition)
            {
                Log.Debug(TAG, "+ STOP MONITORING +");
                StopMonitoring();
            }

            else
            {
                Log.Debug(TAG, "+ START MONITORING +");
                StartMonitoring();
            }

        }

        /// <summary>
        /// MSTSeries devices get no picker. A picker already shown under "pvUnitsFragment" blocks a
        /// second one. The picked code goes to WritePVUnits.
        /// </summary>
        private void ShowPVUnitsPicker(object sender, EventArgs e)
        {
            if (mCommandInterpreter.Device is SharpAndroidLogic.HARTDevices.MSTSeries)
                return;

            if (FragmentManager.FindFragmentByTag("pvUnitsFragment") != null)
                return;

            var ft = FragmentManager.BeginTransaction();
            var pvPicker = new Frag_PVUnitsPicker(PVClassification);
            pvPicker.PVUnitsPicked += WritePVUnits;
            pvPicker.Show(ft, "pvUnitsFragment");
        }

        /// <summary>
        /// The reply arrives under this tag and is handled in CommandReceived.
        /// </summary>
        private void WritePVUnits(byte unitCode)
        {
            mCommandInterpreter.WritePVUnit(unitCode, "MONITORING - PV UNIT - WRITE");
        }

        #region Other methods

        /// <summary>
        /// Invisible keeps the hidden views' space, so the layout does not shift when they are
        /// shown.
        /// </summary>
        private void HideControls()
        {
            mTxtPV.Visibility = ViewStates.Invisible;
            mLyrPVUnits.Visibility = ViewStates.Invisible;

            mLylPercentage.Visibility = ViewStates.Invisible;

            mTxtCurrent.Visibility = ViewStates.Invisible;
            mLyrCurrUnits.Visibility = ViewStates.Invisible;

        }

        private void ShowControls()
        {
            mTxtPV.Visibility = ViewStates.Visible;
            mLyrPVUnits.Visibility = ViewStates.Visible;

            mLylPercentage.Visibility = ViewStates.Visible;

            mTxtCurrent.Visibility = ViewStates.Visible;
            mLyrCurrUnits.Visibility = ViewStates.Visible;
        }
        #endregion

        public override void OnDestroy()
        {
            // The activity's events outlive this fragment, so its handlers come off them here.
            ((ConfigureHART)Activity).MonitoringCommandReceived -= CommandReceived;
            ((ConfigureHART)Activity).TabChanged -= OnTabChanged;
            // Disposing here keeps the timer from scheduling reads after the fragment is
            // destroyed.
            _timer?.Dispose();
            base.OnDestroy();
        }

        /// <summary>
        /// Also disposes the timer on this path, and disposing a Timer that OnDestroy already
        /// disposed has no effect.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            _timer?.Dispose();
            base.Dispose(disposing);
        }
    }
}

/*
 * Shows a device's four dynamic variables and loop current, plus one chosen device variable, and
 * keeps them fresh by polling while the user has monitoring switched on. Each poll is a one-shot
 * System.Threading.Timer whose callback sends a tagged read through the command interpreter and
 * re-arms itself. Replies arrive later through the activity's DynamicMonitoringCommandReceived
 * event, where CommandReceived matches the tag and passes values to property setters that both
 * store and display them. The two polls use separate timers and flags and run independently.
 * Leaving the tab pauses polling and returning resumes it, and view setup replays the stored
 * values so they survive a rebuilt view.
 */
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Android.Util;
using Android.Views;
using Android.Widget;
using System;
using System.Globalization;
using System.Threading;

namespace RalnoNex.Fragments
{
  /// <summary>
  /// Must be hosted by a ConfigureHART activity inside a SharpApplication, because OnCreate,
  /// OnViewCreated and OnDestroy cast to both types and would throw otherwise.
  /// </summary>
  public class Frag_DynamicMonitoring : Fragment
  {
    private const string TAG = "++ FRAG_DYNAMIC_MONITORING ++";

    /// <summary>
    /// Tab index of this fragment, compared with the positions that the activity passes to
    /// OnTabChanged.
    /// </summary>
    public int mPosition;
    /// <summary>
    /// Seconds between dynamic-variable polls; the selector limits it to whole values from 2 to 60.
    /// </summary>
    private int _refreshRate = DEFAULT_REFRESH_RATE; // Default
    private const int DEFAULT_REFRESH_RATE = 4;
    /// <summary>
    /// Set once in OnCreate. True selects the named spinner backed by the device's variables
    /// dictionary; false selects the raw 0–255 number picker.
    /// </summary>
    private bool _deviceVariablesIdentified;

    // Communication Manager
    public SharpAndroidLogic.CommunicationManager mCommManager;
    public SharpAndroidLogic.CommandInterpreter mCommandInterpreter;

    // Private variables for dynamic vars & current monitoring
    private System.Threading.Timer _timer;
    /// <summary>
    /// Built once in OnCreate and reused by every new timer that SetupTimer creates.
    /// </summary>
    private TimerCallback _readVariables;
    /// <summary>
    /// Stays true while the tab is hidden, because StopMonitoring leaves it alone; OnTabChanged
    /// relies on this to resume polling.
    /// </summary>
    private bool _isMonitoring;
    /// <summary>
    /// Nullable so that a missing reading shows as dashes rather than as zero.
    /// </summary>
    private float? _pv;
    private string _pvUnits;
    private float? _sv;
    private string _svUnits;
    private float? _tv;
    private string _tvUnits;
    private float? _qv;
    private string _qvUnits;
    private float? _current;

    // Private variables for specific device variable monitoring
    private System.Threading.Timer _timerDeviceVar;
    private TimerCallback _readDeviceVar;
    private bool _isMonitoringDeviceVar;
    /// <summary>
    /// Code sent with each device variable read; it starts at 0 and follows the spinner or picker
    /// selection.
    /// </summary>
    private byte _monitoredDeviceVariableCode;
    private float? _deviceVarValue;
    private string _deviceVarUnits;
    /// <summary>
    /// Created only in spinner mode, where it maps a spinner position to a variable code and a
    /// name.
    /// </summary>
    private DeviceVariablesAdapter _deviceVariableAdapter;

    // Views
    public LinearLayout mLylDynamicMonitoringTab;
    public TextView mTxtPV, mTxtPVUnits, mTxtSV, mTxtSVUnits, mTxtTV, mTxtTVUnits, mTxtQV, mTxtQVUnits, mTxtCurrent, mTxtMonitoringButton, mTxtDeviceVarTitle, mTxtDeviceVar, mTxtDeviceVarUnits, mTxtMonitoringDeviceVarButton;
    public NumberSelector mNbsRefreshRate;
    public LinearLayout mLylMonitorDeviceVar;
    public NumberPicker mNmpDeviceVar;
    public Spinner mSpnDeviceVar;
    public ImageButton mBtnToggleMonitor, mBtnToggleMonitorDeviceVar;

    public float? PV
    {
      get
      {
        return _pv;
      }
      set
      {
        _pv = value;
        // Null shows a dashed placeholder; otherwise the value gets four decimals in invariant
        // culture, so 12.5 becomes "12.5000" whatever the phone's locale.
        if (value != null) mTxtPV.Text = ((float)value).ToString("0.0000", CultureInfo.InvariantCulture);
        else mTxtPV.Text = "-------";
      }
    }

    public string PVUnits
    {
      get
      {
        return _pvUnits;
      }
      set
      {
        _pvUnits = value;
        // There is no null check, so a null unit simply clears the text view.
        mTxtPVUnits.Text = value;
      }
    }

    public float? SV
    {
      get
      {
        return _sv;
      }
      set
      {
        _sv = value;
        if (value != null) mTxtSV.Text = ((float)value).ToString("0.0000", CultureInfo.InvariantCulture);
        else mTxtSV.Text = "-------";
      }
    }

    public string SVUnits
    {
      get
      {
        return _svUnits;
      }
      set
      {
        _svUnits = value;
        mTxtSVUnits.Text = value;
      }
    }

    public float? TV
    {
      get
      {
        return _tv;
      }
      set
      {
        _tv = value;
        if (value != null) mTxtTV.Text = ((float)value).ToString("0.0000", CultureInfo.InvariantCulture);
        else mTxtTV.Text = "-------";
      }
    }

    public string TVUnits
    {
      get
      {
        return _tvUnits;
      }
      set
      {
        _tvUnits = value;
        mTxtTVUnits.Text = value;
      }
    }

    public float? QV
    {
      get
      {
        return _qv;
      }
      set
      {
        _qv = value;
        if (value != null) mTxtQV.Text = ((float)value).ToString("0.0000", CultureInfo.InvariantCulture);
        else mTxtQV.Text = "-------";
      }
    }

    public string QVUnits
    {
      get
      {
        return _qvUnits;
      }
      set
      {
        _qvUnits = value;
        mTxtQVUnits.Text = value;
      }
    }

    public float? Current
    {
      get
      {
        return _current;
      }
      set
      {
        _current = value;
        if (value != null) mTxtCurrent.Text = ((float)value).ToString("0.0000", CultureInfo.InvariantCulture);
        else mTxtCurrent.Text = "-------";
      }
    }

    public bool IsMonitoring
    {
      get
      {
        return _isMonitoring;
      }
    }

    public int RefreshRate
    {
      get
      {
        return _refreshRate;
      }
      set
      {
        _refreshRate = value;
      }
    }
    public float? DeviceVarValue
    {
      get
      {
        return _deviceVarValue;
      }
      set
      {
        _deviceVarValue = value;
        // Uses two decimals rather than four, so 3.14159 shows as "3.14".
        if (value != null) mTxtDeviceVar.Text = ((float)value).ToString("0.00", CultureInfo.InvariantCulture);
        else mTxtDeviceVar.Text = "-------";
      }
    }
    public string DeviceVarUnits
    {
      get
      {
        return _deviceVarUnits;
      }
      set
      {
        _deviceVarUnits = value;
        mTxtDeviceVarUnits.Text = value;
      }
    }
    public byte MonitoredDeviceVarCode
    {
      get
      {
        // In spinner mode this asks the adapter for the code at the selected position. In picker
        // mode it casts the picker value, which fits a byte because SetDeviceVariablesSelector
        // bounds it to 0–255.
        if (_deviceVariablesIdentified) return _deviceVariableAdapter[mSpnDeviceVar.SelectedItemPosition];
        else return (byte)mNmpDeviceVar.Value;
      }
    }

    public string MonitoredDeviceVar
    {
      get
      {
        // Spinner mode returns the adapter's name. Picker mode returns the code resource string, a
        // space and the number, so picker value 7 gives text ending in " 7".
        if (_deviceVariablesIdentified) return _deviceVariableAdapter.GetDeviceVariableName(mSpnDeviceVar.SelectedItemPosition);
        else return GetString(Resource.String.code) + " " + mNmpDeviceVar.Value.ToString();
      }
    }

    public bool IsMonitoringDeviceVar
    {
      get
      {
        return _isMonitoringDeviceVar;
      }
    }
    
    /// <summary>
    /// For the platform, which recreates a fragment through a parameterless constructor.
    /// </summary>
    public Frag_DynamicMonitoring()
    {
    }

    /// <summary>
    /// The position must match the tab index the activity reports to OnTabChanged, or pausing and
    /// resuming will never trigger.
    /// </summary>
    public Frag_DynamicMonitoring(int position)
    {
      mPosition = position;
    }

    public override void OnCreate(Bundle savedInstanceState)
    {
      base.OnCreate(savedInstanceState);

      mCommManager = ((SharpApplication)Activity.Application).mCommunicationManager;
      mCommandInterpreter = ((ConfigureHART)Activity).mCommandInterpreter;

      ((ConfigureHART)Activity).DynamicMonitoringCommandReceived += CommandReceived;
      ((ConfigureHART)Activity).TabChanged += OnTabChanged;

      // Define the timerCallback delegate
      _readVariables = new TimerCallback(ReadDynamicVarsandCurrent);

      // Set here, before OnViewCreated runs, because SetupDeviceVariablesSection and both
      // selection properties branch on this flag.
      _deviceVariablesIdentified = AreDeviceVariablesKnown();

      // Define the timerCallback delegate
      _readDeviceVar = new TimerCallback(ReadSelectedDeviceVar);
    }

    private bool AreDeviceVariablesKnown()
    {
      return mCommandInterpreter.Device.DeviceVariablesDictionary != null;
    }

    private void ReadDynamicVarsandCurrent(Object state)
    {
      if (IsMonitoring)
      {
        Log.Debug(TAG, "READ DYNAMIC VARS AND CURRENT");
        // The string is the tag that comes back on the reply. CommandReceived switches on the same
        // literal, so the two must match exactly.
        mCommandInterpreter.ReadDynamicAndCurrent("DYNAMIC MONITORING - DYNAMIC VARS & CURRENT - READ");
        // One-shot timer (period -1) re-armed only after the read returns, so polls never overlap;
        // a slow reply stretches the interval rather than stacking requests. RefreshRate is read
        // each cycle, so a new rate applies from the next poll. A stop during the read has
        // disposed the timer, which ends the chain.
        try { _timer.Change(RefreshRate * 1000, Timeout.Infinite); }
        catch (ObjectDisposedException) { }
      }
      else
      {
        Log.Debug(TAG, "DISPOSE TIMER");
        // Reached only if the flag went false while a tick was still due; disposing ends the chain
        // without re-arming.
        _timer.Dispose();
      }
    }

    private void ReadSelectedDeviceVar(Object state)
    {
      if (IsMonitoringDeviceVar)
      {
        Log.Debug(TAG, "READ DEVICE VAR");
        // A one-element array, so the reply holds a single measurement, which CommandReceived
        // reads at index 0.
        byte[] code = { _monitoredDeviceVariableCode };
        mCommandInterpreter.ReadDeviceVariables(code, "DYNAMIC MONITORING - DEVICE VAR - READ");
        // The device variable always polls every DEFAULT_REFRESH_RATE seconds (4 s); the user's
        // RefreshRate does not apply here. A stop during the read has disposed the timer, which
        // ends the chain.
        try { _timerDeviceVar.Change(DEFAULT_REFRESH_RATE * 1000, Timeout.Infinite); }
        catch (ObjectDisposedException) { }
      }
      else
      {
        Log.Debug(TAG, "DISPOSE TIMER DEVICE VAR");
        _timerDeviceVar.Dispose();
      }
    }

    private void CommandReceived(SharpAndroidLogic.DataField commandResponse)
    {
      // Tags other than these two fall through and are left untouched.
      switch (commandResponse.Tag)
      {
        case "DYNAMIC MONITORING - DYNAMIC VARS & CURRENT - READ":
          SharpAndroidLogic.InterpretedResponses.ReadDynamicAndCurrentResponse readDynamicAndCurrentResponse = mCommandInterpreter.InterpretDynamicAndCurrent(commandResponse);

          // The null-conditional operators turn a missing variable into a null value and null
          // units, so the setters show dashes and an empty unit.
          this.PV = readDynamicAndCurrentResponse.PV?.Value;
          this.PVUnits = readDynamicAndCurrentResponse.PV?.Units;
          this.SV = readDynamicAndCurrentResponse.SV?.Value;
          this.SVUnits = readDynamicAndCurrentResponse.SV?.Units;
          this.TV = readDynamicAndCurrentResponse.TV?.Value;
          this.TVUnits = readDynamicAndCurrentResponse.TV?.Units;
          this.QV = readDynamicAndCurrentResponse.QV?.Value;
          this.QVUnits = readDynamicAndCurrentResponse.QV?.Units;
          this.Current = readDynamicAndCurrentResponse.Current;

          break;

        case "DYNAMIC MONITORING - DEVICE VAR - READ":
          SharpAndroidLogic.InterpretedResponses.DeviceVariableResponse deviceVariableResponse = mCommandInterpreter.InterpretDeviceVariablesResponse(commandResponse);

          // When the reply carries no measurements, a newly constructed measurement is used
          // instead of indexing a null list, and its default value and units are displayed.
          SharpAndroidLogic.DeviceVariableMeasurement deviceVariableMeasurement = deviceVariableResponse.DeviceVariablesMeasurements == null ? new SharpAndroidLogic.DeviceVariableMeasurement() : deviceVariableResponse.DeviceVariablesMeasurements[0];
          DeviceVarUnits = deviceVariableMeasurement.Units;
          DeviceVarValue = deviceVariableMeasurement.Value;

          break;
      }
    }

    // ==============================================================================
    // APPEARANCE
    // ==============================================================================

    public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
    {
      // Return the view after inflating it
      return inflater.Inflate(Resource.Layout.frag_dynamic_monitoring, container, false);
    }

    public override void OnViewCreated(View view, Bundle savedInstanceState)
    {
      base.OnViewCreated(view, savedInstanceState);

      // Register views & onclick listeners
      RegisterViews();
      // Views must be found before anything else here, because every property setter writes to
      // them and would hit null otherwise.
      RegisterButtonClicks();

      // Setup the NumberSelectors 
      SetRefreshRateNumberSelector();
      // Must run before PopulateFields, because the title that PopulateFields sets reads
      // MonitoredDeviceVar, which needs the adapter in spinner mode.
      SetupDeviceVariablesSection();

      // Populate the fields again
      PopulateFields();

      // Hide keyboard on clicking main layout
      mLylDynamicMonitoringTab.Click += ((ConfigureHART)Activity).HideKeyboard;
    }

    private void RegisterViews()
    {
      mLylDynamicMonitoringTab = Activity.FindViewById<LinearLayout>(Resource.Id.lyl_dynamic_monitoring);
      mTxtPV = Activity.FindViewById<TextView>(Resource.Id.txt_pv);
      mTxtPVUnits = Activity.FindViewById<TextView>(Resource.Id.txt_pv_units);
      mTxtSV = Activity.FindViewById<TextView>(Resource.Id.txt_sv);
      mTxtSVUnits = Activity.FindViewById<TextView>(Resource.Id.txt_sv_units);
      mTxtTV = Activity.FindViewById<TextView>(Resource.Id.txt_tv);
      mTxtTVUnits = Activity.FindViewById<TextView>(Resource.Id.txt_tv_units);
      mTxtQV = Activity.FindViewById<TextView>(Resource.Id.txt_qv);
      mTxtQVUnits = Activity.FindViewById<TextView>(Resource.Id.txt_qv_units);
      mTxtCurrent = Activity.FindViewById<TextView>(Resource.Id.txt_current);
      mNbsRefreshRate = Activity.FindViewById<NumberSelector>(Resource.Id.nbs_refresh_rate);
      mTxtMonitoringButton = Activity.FindViewById<TextView>(Resource.Id.txt_monitoring);
      mBtnToggleMonitor = Activity.FindViewById<ImageButton>(Resource.Id.btn_toggle_monitor);
      mLylMonitorDeviceVar = Activity.FindViewById<LinearLayout>(Resource.Id.lyl_monitor_device_var);
      mTxtDeviceVarTitle = Activity.FindViewById<TextView>(Resource.Id.txt_device_var_title);
      mTxtDeviceVar = Activity.FindViewById<TextView>(Resource.Id.txt_device_var);
      mTxtDeviceVarUnits = Activity.FindViewById<TextView>(Resource.Id.txt_device_var_units);
      mNmpDeviceVar = Activity.FindViewById<NumberPicker>(Resource.Id.nmp_device_var);
      mSpnDeviceVar = Activity.FindViewById<Spinner>(Resource.Id.spn_device_var);
      mTxtMonitoringDeviceVarButton = Activity.FindViewById<TextView>(Resource.Id.txt_monitoring_device_var);
      mBtnToggleMonitorDeviceVar = Activity.FindViewById<ImageButton>(Resource.Id.btn_toggle_monitor_device_var);
    }

    private void RegisterButtonClicks()
    {
      mBtnToggleMonitor.Click += ToggleMonitoring;
      mBtnToggleMonitorDeviceVar.Click += ToggleMonitoringDeviceVar;
    }

    private void PopulateFields()
    {
      // Assigning each field to itself routes it through its setter, which pushes the stored value
      // into the freshly found views after the view is rebuilt.
      this.PV = _pv;
      this.PVUnits = _pvUnits;
      this.SV = _sv;
      this.SVUnits = _svUnits;
      this.TV = _tv;
      this.TVUnits = _tvUnits;
      this.QV = _qv;
      this.QVUnits = _qvUnits;
      this.Current = _current;

      mNbsRefreshRate.Value = _refreshRate;

      this.DeviceVarValue = _deviceVarValue;
      this.DeviceVarUnits = _deviceVarUnits;
      // Restores the picker even in spinner mode, where the picker is hidden and unused.
      mNmpDeviceVar.Value = _monitoredDeviceVariableCode;
      mTxtDeviceVarTitle.Text = this.MonitoredDeviceVar;
    }

    private void SetupDeviceVariablesSection()
    {
      if (_deviceVariablesIdentified)
      {
        SetDeviceVariablesSpinner();
        mNmpDeviceVar.Visibility = ViewStates.Gone;
      }
      else
      {
        SetDeviceVariablesSelector();
        mSpnDeviceVar.Visibility = ViewStates.Gone;
      }
    }

    private void SetDeviceVariablesSpinner()
    {
      // Selecting an item updates both the code used by the next read and the title.
      _deviceVariableAdapter = new DeviceVariablesAdapter(this.Context, mCommandInterpreter.Device.DeviceVariablesDictionary);
      mSpnDeviceVar.Adapter = _deviceVariableAdapter;
      mSpnDeviceVar.ItemSelected += delegate { 
        _monitoredDeviceVariableCode = this.MonitoredDeviceVarCode;
        mTxtDeviceVarTitle.Text = this.MonitoredDeviceVar;
      };
    }

    private void SetRefreshRateNumberSelector()
    {
      // Refresh-rate bounds in seconds: from 2 to 60 in whole steps.
      mNbsRefreshRate.MaxValue = 60;
      mNbsRefreshRate.MinValue = 2;
      mNbsRefreshRate.Increment = 1;
      mNbsRefreshRate.ValueType = ValueType.INT;

      mNbsRefreshRate.ValueChanged += delegate
      {
        // This only changes while stopped, because StartMonitoring disables the selector.
        this.RefreshRate = (int)mNbsRefreshRate.Value;
      };
    }

    private void SetDeviceVariablesSelector()
    {
      // These bounds match the byte range, so the cast in MonitoredDeviceVarCode cannot overflow.
      mNmpDeviceVar.MaxValue = 255;
      mNmpDeviceVar.MinValue = 0;

      mNmpDeviceVar.ValueChanged += delegate
      {
        _monitoredDeviceVariableCode = this.MonitoredDeviceVarCode;
        mTxtDeviceVarTitle.Text = this.MonitoredDeviceVar;
      };
    }

    private void ToggleMonitoring(object sender, EventArgs e)
    {
      // The flag flips first because the timer callback checks it; StartMonitoring or
      // StopMonitoring then follows the new value.
      _isMonitoring = !_isMonitoring;

      if (this.IsMonitoring) this.StartMonitoring();
      else this.StopMonitoring();
    }

    /// <summary>
    /// OnTabChanged also calls this on returning to the tab, with _isMonitoring already true. In
    /// that case it only redraws the stop state and starts a new timer.
    /// </summary>
    public void StartMonitoring()
    {
      mBtnToggleMonitor?.SetImageResource(Resource.Drawable.btn_stop);
      mTxtMonitoringButton.SetText(Resource.String.qm_stop);

      // Locks the refresh rate for the length of a run.
      mNbsRefreshRate?.DisableControls();

      this.SetupTimer();
    }

    /// <summary>
    /// OnTabChanged also calls this when the tab is left. It keeps _isMonitoring true so the run
    /// can resume later.
    /// </summary>
    public void StopMonitoring()
    {
      mBtnToggleMonitor?.SetImageResource(Resource.Drawable.btn_start);
      mTxtMonitoringButton.SetText(Resource.String.qm_start);

      mNbsRefreshRate?.EnableControls();

      // Disposing the timer cancels the next tick; a read already in progress still completes and
      // finds the timer disposed.
      _timer?.Dispose();
    }

    private void SetupTimer()
    {
      Log.Debug(TAG, "++++++NEW TIMER:" + this.RefreshRate.ToString() + "SECONDS");
      // Due time 0 fires the first read at once; period -1 makes the timer one-shot, with
      // re-arming done in the callback.
      // Started only once _timer is set: the callback re-arms it and may run at once.
      _timer = new Timer(_readVariables, null, Timeout.Infinite, Timeout.Infinite);
      _timer.Change(0, Timeout.Infinite);
    }

    private void ToggleMonitoringDeviceVar(object sender, EventArgs e)
    {
      _isMonitoringDeviceVar = !_isMonitoringDeviceVar;

      if (this.IsMonitoringDeviceVar) this.StartMonitoringDeviceVar();
      else this.StopMonitoringDeviceVar();
    }

    public void StartMonitoringDeviceVar()
    {
      mBtnToggleMonitorDeviceVar?.SetImageResource(Resource.Drawable.btn_stop);
      mTxtMonitoringDeviceVarButton.SetText(Resource.String.qm_stop);

      // Locks the selection so that every read in a run asks for the same code.
      if (_deviceVariablesIdentified) mSpnDeviceVar.Enabled = false;
      else mNmpDeviceVar.Enabled = false;

      this.SetupDeviceVarTimer();
    }

    public void StopMonitoringDeviceVar()
    {
      mBtnToggleMonitorDeviceVar?.SetImageResource(Resource.Drawable.btn_start);
      mTxtMonitoringDeviceVarButton.SetText(Resource.String.qm_start);

      if (_deviceVariablesIdentified) mSpnDeviceVar.Enabled = true;
      else mNmpDeviceVar.Enabled = true;

      // Disposing ends the chain. A reply to a read already sent is still handled, because
      // CommandReceived stays subscribed until OnDestroy.
      _timerDeviceVar?.Dispose();
    }

    private void SetupDeviceVarTimer()
    {
      Log.Debug(TAG, "++++++NEW DEVICE VAR TIMER:" + this.RefreshRate.ToString() + "SECONDS");
      // Started only once _timerDeviceVar is set: the callback re-arms it and may run at once.
      _timerDeviceVar = new Timer(_readDeviceVar, null, Timeout.Infinite, Timeout.Infinite);
      _timerDeviceVar.Change(0, Timeout.Infinite);
    }

    private void OnTabChanged(int currentPosition, int newPosition)
    {
      // Tab changes that neither leave nor enter this fragment's position are ignored. With
      // mPosition 2, a change from 0 to 1 does nothing, 2 to 3 pauses polling and 3 to 2 resumes
      // it.
      if (currentPosition != this.mPosition && newPosition != this.mPosition) return;
      
      // With both monitors off there is nothing to pause or resume.
      if (!this.IsMonitoringAnyVariables()) return;
      if (newPosition != this.mPosition)
      {
        Log.Debug(TAG, "+ STOP MONITORING +");
        // The flags stay true through these stops, so returning to the tab finds them still set,
        // and the start methods build fresh timers.
        if (this.IsMonitoring) this.StopMonitoring();
        if (this.IsMonitoringDeviceVar) this.StopMonitoringDeviceVar();
      }
      else
      {
        Log.Debug(TAG, "+ START MONITORING +");
        if (this.IsMonitoring) this.StartMonitoring();
        if (this.IsMonitoringDeviceVar) this.StartMonitoringDeviceVar();
      }
    }

    private bool IsMonitoringAnyVariables()
    {
      return (this.IsMonitoring || this.IsMonitoringDeviceVar);
    }

    protected override void Dispose(bool disposing)
    {
      // Releases the timers when the managed wrapper is disposed, even if OnDestroy has not run.
      _timer?.Dispose();
      _timerDeviceVar?.Dispose();
      base.Dispose(disposing);
    }

    public override void OnDestroy()
    {
      // The activity's events outlive this fragment, so its handlers come off them here.
      ((ConfigureHART)Activity).DynamicMonitoringCommandReceived -= CommandReceived;
      ((ConfigureHART)Activity).TabChanged -= OnTabChanged;
      // Stops any pending polls so that no further reads are sent once the fragment is destroyed.
      _timer?.Dispose();
      _timerDeviceVar?.Dispose();
      base.OnDestroy();
    }
  }
}

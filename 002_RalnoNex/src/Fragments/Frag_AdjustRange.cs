/*
 * Shows and edits a HART device's primary-variable range, range limits, PV units and damping, and
 * sends zero, span and set-PV-zero commands, as one tab of the ConfigureHART activity. Button
 * handlers call the activity's CommandInterpreter with a tag string. Replies come back through the
 * activity's AdjustRangeCommandReceived event into CommandReceived, which uses that same tag to
 * pick the interpreter method and the screen section to update. Each shown value lives in a
 * backing field whose property setter also writes it to a view, so values outlive the views and
 * PopulateFields can push them out again. OnCreate must run before OnViewCreated, and
 * RegisterViews before any property setter, because the setters write straight into the registered
 * views.
 */
using System;
using System.Globalization;
using System.Linq;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using SharpAndroidLogic;
using SharpAndroidLogic.HARTDevices;
using SharpAndroidLogic.InterpretedResponses;
using Fragment = Android.Support.V4.App.Fragment;

namespace RalnoNex.Fragments
{
    public class Frag_AdjustRange : Fragment
    {
        /// <summary>
        /// Tab index this fragment occupies; OnTabChanged compares it with the newly selected tab
        /// to decide whether to reload the unit lists.
        /// </summary>
        public int mPosition;

        /// <summary>
        /// Taken from the SharpApplication object in OnCreate.
        /// </summary>
        public CommunicationManager mCommManager;
        /// <summary>
        /// The host activity's interpreter. Every read and write here goes through it, and its
        /// Device supplies the PV classification and the series type checked in OnViewCreated.
        /// </summary>
        public CommandInterpreter mCommandInterpreter;

        /// <summary>
        /// Backing fields like this one hold the last shown value apart from the views, so
        /// PopulateFields can restore it when the view is recreated while the fragment instance
        /// lives on.
        /// </summary>
        private string _lastUpdateGenAdj = "";

        /// <summary>
        /// Setting this also writes the text to its view, so it can only be set after RegisterViews
        /// has filled mTxtLastUpdateGenAdj.
        /// </summary>
        public string LastUpdateGenAdj
        {
            get { return _lastUpdateGenAdj; }
            set
            {
                _lastUpdateGenAdj = value;
                mTxtLastUpdateGenAdj.Text = value;
            }
        }

        private string _warningsGenAdj = "";

        /// <summary>
        /// Response code text of the last general-adjust reply; device info reads, transducer info
        /// reads and PV range writes all set it.
        /// </summary>
        public string WarningsGenAdj
        {
            get { return _warningsGenAdj; }
            set
            {
                _warningsGenAdj = value;
                mTxtWarningsGenAdj.Text = value;
            }
        }

        private float? _supRange;

        /// <summary>
        /// Upper end of the PV range. The setter formats with four decimals and the invariant
        /// culture, so 12.5 shows as 12.5000 on any locale, and null clears the view to an empty
        /// string.
        /// </summary>
        public float? SupRange
        {
            get { return _supRange;}
            set
            {
                _supRange = value;
                mTxtSupRange.Text = value?.ToString("0.0000", CultureInfo.InvariantCulture) ?? "";
            }
        }

        private float? _limitSupRange;

        /// <summary>
        /// Upper range limit from the transducer info reply, formatted like SupRange.
        /// </summary>
        public float? LimitSupRange
        {
            get { return _limitSupRange; }
            set
            {
                _limitSupRange = value;
                mTxtLimitSupRange.Text = value?.ToString("0.0000", CultureInfo.InvariantCulture) ?? "";
            }
        }

        private float? _infRange;

        /// <summary>
        /// Lower end of the PV range, filled from device info reads and PV range write replies.
        /// </summary>
        public float? InfRange
        {
            get { return _infRange; }
            set
            {
                _infRange = value;
                mTxtInfRange.Text = value?.ToString("0.0000", CultureInfo.InvariantCulture) ?? "";
            }
        }

        private float? _limitInfRange;

        public float? LimitInfRange
        {
            get { return _limitInfRange; }
            set
            {
                _limitInfRange = value;
                mTxtLimitInfRange.Text = value?.ToString("0.0000", CultureInfo.InvariantCulture) ?? "";
            }
        }


        private string _limitRangeUnits = "";

        /// <summary>
        /// One units string feeds both limit labels, because the transducer reply carries a single
        /// unit for both limits.
        /// </summary>
        public string LimitRangeUnits
        {
            get { return _limitRangeUnits; }
            set
            {
                _limitRangeUnits = value;
                mTxtUnitsLimitSupRange.Text = value;
                mTxtUnitsLimitInfRange.Text = value;
            }
        }

        private string _rangeUnits = "";

        /// <summary>
        /// Units of the range values; the setter writes the same string to the label beside both
        /// the superior and the inferior value.
        /// </summary>
        public string RangeUnits
        {
            get { return _rangeUnits; }
            set
            {
                _rangeUnits = value;
                mTxtUnitsSupRange.Text = value;
                mTxtUnitsInfRange.Text = value;
            }
        }

        /// <summary>
        /// PV classification byte read from the device in OnTabChanged; it is the argument that
        /// builds both UnitsAdapter instances.
        /// </summary>
        private byte _pvClassification;

        /// <summary>
        /// Units list behind mSpnRangeUnits. SetSelectedRangeUnits searches it, and the range send
        /// handler reads the chosen unit from it by spinner position.
        /// </summary>
        private UnitsAdapter _rangeUnitsAdapter;

        private string _lastUpdatePVUnits = "";

        public string LastUpdatePVUnits
        {
            get { return _lastUpdatePVUnits; }
            set
            {
                _lastUpdatePVUnits = value;
                mTxtLastUpdatePVUnits.Text = value;
            }
        }

        private string _warningsPVUnits = "";

        public string WarningsPVUnits
        {
            get { return _warningsPVUnits; }
            set
            {
                _warningsPVUnits = value;
                mTxtWarningsPVUnits.Text = value;
            }
        }

        /// <summary>
        /// Units name from the last PV unit read or write reply, shown apart from the range units.
        /// </summary>
        private string _pvUnits = "";

        public string PVUnits
        {
            get { return _pvUnits; }
            set
            {
                _pvUnits = value;
                mTxtPVUnits.Text = value;
            }
        }

        /// <summary>
        /// Separate adapter for mSpnPVUnits, built from the same classification but kept apart so
        /// each spinner has its own adapter.
        /// </summary>
        private UnitsAdapter _pvUnitsAdapter;

        private string _lastUpdateDamping = "";

        public string LastUpdateDamping
        {
            get { return _lastUpdateDamping; }
            set
            {
                _lastUpdateDamping = value;
                mTxtLastUpdateDamping.Text = value;
            }
        }

        private string _warningsDamping = "";

        public string WarningsDamping
        {
            get { return _warningsDamping; }
            set
            {
                _warningsDamping = value;
                mTxtWarningsDamping.Text = value;
            }
        }

        private float? _damping;

        /// <summary>
        /// Damping value, shown with four decimals like the range values; both damping writes and
        /// device info reads set it.
        /// </summary>
        public float? Damping
        {
            get { return _damping; }
            set
            {
                _damping = value;
                mTxtDamping.Text = _damping?.ToString("0.0000", CultureInfo.InvariantCulture) ?? "";
            }
        }

        /// <summary>
        /// Zero and span replies share this timestamp and the warning field below, so whichever of
        /// the two ran last is shown.
        /// </summary>
        private string _lastUpdateRefAdj = "";

        public string LastUpdateRefAdj
        {
            get { return _lastUpdateRefAdj; }
            set
            {
                _lastUpdateRefAdj = value;
                mTxtLastUpdateRefAdj.Text = value;
            }
        }

        private string _warningsRefAdj = "";

        public string WarningsRefAdj
        {
            get { return _warningsRefAdj; }
            set
            {
                _warningsRefAdj = value;
                mTxtWarningsRefAdj.Text = value;
            }
        }


        /// <summary>
        /// Set-PV-zero replies have their own timestamp and warning fields, separate from zero and
        /// span.
        /// </summary>
        private string _lastUpdateSetPVZero = "";

        public string LastUpdateSetPVZero
        {
            get { return _lastUpdateSetPVZero; }
            set
            {
                _lastUpdateSetPVZero = value;
                mTxtLastUpdateSetPVZero.Text = value;
            }
        }

        private string _warningsSetPVZero = "";

        public string WarningsSetPVZero
        {
            get { return _warningsSetPVZero; }
            set
            {
                _warningsSetPVZero = value;
                mTxtWarningsSetPVZero.Text = value;
            }
        }




        /// <summary>
        /// For the platform, which recreates a fragment through a parameterless constructor.
        /// </summary>
        public Frag_AdjustRange()
        {
        }

        /// <summary>
        /// Records the tab index; the fragment acts only on tab changes that select this index.
        /// </summary>
        public Frag_AdjustRange(int position)
        {
            mPosition = position;
        }

        /// <summary>
        /// Hooks this fragment to its host. The casts require the activity to be ConfigureHART and
        /// the application to be SharpApplication, and the subscriptions route replies and tab
        /// changes to this instance from here on.
        /// </summary>
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            mCommManager = ((SharpApplication) Activity.Application).mCommunicationManager;
            mCommandInterpreter = ((ConfigureHART) Activity).mCommandInterpreter;
            ((ConfigureHART) Activity).AdjustRangeCommandReceived += CommandReceived;
            ((ConfigureHART)Activity).TabChanged += OnTabChanged;
        }

        public override void OnDestroy()
        {
            // The activity's events outlive this fragment, so its handlers come off them here.
            ((ConfigureHART)Activity).TabChanged -= OnTabChanged;
            base.OnDestroy();
        }

        /// <summary>
        /// Runs on every tab change but acts only when this fragment's tab becomes the new one. It
        /// rereads the device's PV classification and rebuilds both unit adapters, so the spinners
        /// follow the device's current classification.
        /// </summary>
        private void OnTabChanged(int currentPosition, int newPosition)
        {
            if (newPosition == mPosition)
            {
                _pvClassification = ((ConfigureHART)Activity).mCommandInterpreter.Device.PVClassification;
                _rangeUnitsAdapter = new UnitsAdapter(Context, _pvClassification);
                _pvUnitsAdapter = new UnitsAdapter(Context, _pvClassification);

                // The spinners are null until OnViewCreated has run; in that case only the
                // classification and adapters are kept, and SetSpinners builds adapters from the
                // stored classification later.
                if (mSpnRangeUnits != null)
                {
                    mSpnRangeUnits.Adapter = _rangeUnitsAdapter;
                }

                if (mSpnPVUnits != null)
                {
                    mSpnPVUnits.Adapter = _pvUnitsAdapter;
                }
            }
        }

        private void CommandReceived(DataField commandResponse)
        {
            // One timestamp per reply: 24-hour time, two spaces, then day/month/two-digit year.
            // The colons and slashes are escaped so they stay literal under any culture.
            string dateTimeStr = DateTime.Now.ToString(@"HH\:mm\:ss  dd\/MM\/yy");

            // Tags are the strings the button handlers below pass to the interpreter; a reply
            // whose tag matches no case is ignored.
            switch (commandResponse.Tag)
            {
                // Full device info read. One reply carries range, units, unit code and damping, so
                // it updates all of them and stamps both the general-adjust and damping sections.
                case "ADJUST RANGE & OPTIONS - DEVICE INFO - READ":
                    {
                        DeviceInfoResponse interpretedResponse = mCommandInterpreter.InterpretReadDeviceInfo(commandResponse);

                        WarningsGenAdj = interpretedResponse.ResponseCode;

                        // Ends the spinning refresh started by the general-adjust refresh button.
                        mBtnRefreshGenAdj.StopRefresh();
                        LastUpdateGenAdj = dateTimeStr;
                        LastUpdateDamping = dateTimeStr;
                        
                        RangeUnits = interpretedResponse.PVUnits;
                        // Moves the range units spinner to the unit code the device reports, so a
                        // later send uses that unit unless the user picks another.
                        SetSelectedRangeUnits(interpretedResponse.PVUnitsCode);
                        SupRange = interpretedResponse.SuperiorRange;
                        InfRange = interpretedResponse.InferiorRange;

                        Damping = interpretedResponse.Damping;
                        break;
                    }

                // Second half of the general-adjust refresh: supplies the range limits and their
                // unit.
                case "INFO & ADJUST RANGE - TRANSDUCER INFO - READ":
                    {
                        TransducerInfoResponse interpretedResponse =
                            mCommandInterpreter.InterpretTransducerInfo(commandResponse);

                        WarningsGenAdj = interpretedResponse.ResponseCode;
                        LastUpdateGenAdj = dateTimeStr;

                        LimitSupRange = interpretedResponse.SuperiorLimit;
                        LimitInfRange = interpretedResponse.InferiorLimit;
                        LimitRangeUnits = interpretedResponse.UnitsRangeLimit;
                        break;
                    }

                // A PV range write reply carries the range and units, so the shown values come
                // from the reply rather than from the edit fields.
                case "ADJUST RANGE - DEVICE - INFO - WRITE":
                    {
                        PVRangeResponse interpretedResponse = mCommandInterpreter.InterpretWritePVRange(commandResponse);

                        WarningsGenAdj = interpretedResponse.ResponseCode;

                        RangeUnits = interpretedResponse.RangeUnits;
                        SupRange = interpretedResponse.SuperiorRange;
                        InfRange = interpretedResponse.InferiorRange;
                        break;
                    }

                // A PV unit read differs from a write only in stopping its refresh spinner; goto
                // case then runs the shared write handling.
                case "ADJUST RANGE & OPTIONS - PV UNIT - READ":
                    mBtnRefreshPVUnits.StopRefresh();
                    goto case "ADJUST RANGE & OPTIONS - PV UNIT - WRITE";
                case "ADJUST RANGE & OPTIONS - PV UNIT - WRITE":
                    {
                        GenericResponse<string> interpretedResponse = mCommandInterpreter.InterpretPVUnit(commandResponse);

                        WarningsPVUnits = interpretedResponse.ResponseCode;
                        LastUpdatePVUnits = dateTimeStr;

                        PVUnits = interpretedResponse.Response;
                        break;
                    }

                // A damping refresh is sent as a device info read. After stopping its own button
                // it is handled exactly like a general-adjust read, so range, units and damping
                // all refresh and mBtnRefreshGenAdj.StopRefresh is called as well.
                case "ADJUST RANGE - DAMPING - READ":
                    mBtnRefreshDamping.StopRefresh();
                    goto case "ADJUST RANGE & OPTIONS - DEVICE INFO - READ";
                // A damping write reply updates only the damping section; no refresh button was
                // started for it.
                case "ADJUST RANGE - DAMPING - WRITE":
                    {
                        DampingResponse interpretedResponse = mCommandInterpreter.InterpretWriteDamping(commandResponse);
                        WarningsDamping = interpretedResponse.ResponseCode;
                        LastUpdateDamping = dateTimeStr;
                        Damping = interpretedResponse.Damping;
                        break;
                    }

                // Zero and span replies update only a response code and a time; no measured value
                // is shown for them.
                case "ADJUST RANGE - ZERO - WRITE":
                    {
                        var interpretedResponse = mCommandInterpreter.InterpretZero(commandResponse);
                        WarningsRefAdj = interpretedResponse.ResponseCode;
                        LastUpdateRefAdj = dateTimeStr;
                        break;
                    }

                case "ADJUST RANGE - SPAN - WRITE":
                    {
                        var interpretedResponse = mCommandInterpreter.InterpretSpan(commandResponse);
                        WarningsRefAdj = interpretedResponse.ResponseCode;
                        LastUpdateRefAdj = dateTimeStr;
                        break;
                    }

                case "ADJUST RANGE - SET PV ZERO - WRITE":
                    {
                        var interpretedResponse = mCommandInterpreter.InterpretSetPVZero(commandResponse);
                        WarningsSetPVZero = interpretedResponse.ResponseCode;
                        LastUpdateSetPVZero = dateTimeStr;
                        break;
                    }
            }
        }

        /// <summary>
        /// Selects the range unit in the spinner by its engineering unit code. A code absent from
        /// CommonTables.EngineeringUnitsCodes, or one the current adapter doesn't list (GetPosition
        /// gives -1), leaves the selection unchanged.
        /// </summary>
        private void SetSelectedRangeUnits(byte pVUnitsCode)
        {
            if (!CommonTables.EngineeringUnitsCodes.ContainsKey(pVUnitsCode))
            {
                return;
            }

            int index = _rangeUnitsAdapter.GetPosition(pVUnitsCode);

            if (index != -1)
            {
                mSpnRangeUnits.SetSelection(index);
            }
        }

        /// <summary>
        /// Only inflates the layout; the views are looked up and filled in OnViewCreated.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.LayoutFrag_AdjustRange, container, false);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // RegisterViews must come first, because every later step and every property setter
            // uses the fields it fills.
            RegisterViews();
            RegisterButtonClicks();
            HideCollapsableLayouts();

            // The PV units section is hidden for MSTSeries devices, though its handlers are still
            // registered above.
            if (mCommandInterpreter.Device is MSTSeries)
            {
                mLylPVUnits.Visibility = ViewStates.Gone; // Means this part of the adjust range won't be displayed
            }

            SetRangeLimitsAndUnits();
            // Builds fresh adapters from the stored _pvClassification, replacing any that
            // OnTabChanged made before the spinners existed.
            SetSpinners();
            // Must come after RegisterViews, since each setter it triggers writes into a view that
            // method found.
            PopulateFields();

            // Tapping the page background hides the soft keyboard through the activity.
            mLylAdjustRange.Click += ((ConfigureHART)Activity).HideKeyboard;
        }

        public LinearLayout mLylAdjustRange;
        public RefreshButton mBtnRefreshGenAdj;
        public TextView mTxtLastUpdateGenAdj;
        public TextView mTxtWarningsGenAdj;
        public TextView mTxtSupRange;
        public TextView mTxtLimitSupRange;
        public TextView mTxtUnitsSupRange;
        public TextView mTxtInfRange;
        public TextView mTxtLimitInfRange;
        public TextView mTxtUnitsInfRange;
        public ResizableTextView mTxtUnitsLimitSupRange;
        public ResizableTextView mTxtUnitsLimitInfRange;
        public Button mBtnModifyGenAdj;
        public Spinner mSpnRangeUnits;
        public NotifyingEditText mNdtSupRange;
        public NotifyingEditText mNdtInfRange;
        public Button mBtnSendGenAdj;
        public Button mBtnCancelGenAdj;
        public CollapsableLayout mLyrModifyGenAdj;
        public LinearLayout mLylPVUnits;
        public RefreshButton mBtnRefreshPVUnits;
        public TextView mTxtLastUpdatePVUnits;
        public TextView mTxtWarningsPVUnits;
        public TextView mTxtPVUnits;
        public Button mBtnModifyPVUnits;
        public CollapsableLayout mLyrModifyPVUnits;
        public Spinner mSpnPVUnits;
        public Button mBtnSendPVUnits;
        public Button mBtnCancelPVUnits;
        public RefreshButton mBtnRefreshDamping;
        public TextView mTxtLastUpdateDamping;
        public TextView mTxtWarningsDamping;
        public TextView mTxtDamping;
        public Button mBtnModifyDamping;
        public NotifyingEditText mNdtDamping;
        public Button mBtnSendDamping;
        public Button mBtnCancelDamping;
        public CollapsableLayout mLyrModifyDamping;
        public TextView mTxtLastUpdateRefAdj;
        public TextView mTxtWarningsRefAdj;
        public Button mBtnZero;
        public Button mBtnSpan;
        public TextView mTxtLastUpdateSetPVZero;
        public TextView mTxtWarningsSetPVZero;
        public Button mBtnSetPVZero;

        /// <summary>
        /// Looks up every view by ID through the activity's hierarchy, not through the view passed
        /// to OnViewCreated; a view that isn't found leaves its field null.
        /// </summary>
        private void RegisterViews()
        {
            mLylAdjustRange = Activity.FindViewById<LinearLayout>(Resource.Id.LylAdjustRange);
            mBtnRefreshGenAdj = Activity.FindViewById<RefreshButton>(Resource.Id.BtnRefreshGenAdj);
            mTxtLastUpdateGenAdj = Activity.FindViewById<TextView>(Resource.Id.LastUpdateGenAdj);
            mTxtWarningsGenAdj = Activity.FindViewById<TextView>(Resource.Id.WarningsGenAdj);
            mTxtSupRange = Activity.FindViewById<TextView>(Resource.Id.TxtSupRange);
            mTxtUnitsSupRange = Activity.FindViewById<TextView>(Resource.Id.TxtRangeUnits);
            mTxtLimitSupRange = Activity.FindViewById<TextView>(Resource.Id.TxtLimitSupRange);
            mTxtUnitsLimitSupRange = Activity.FindViewById<ResizableTextView>(Resource.Id.TxtLimitSupRangeUnits);
            mTxtInfRange = Activity.FindViewById<TextView>(Resource.Id.TxtInfRange);
            mTxtUnitsInfRange = Activity.FindViewById<TextView>(Resource.Id.TxtRangeUnits_Inf);
            mTxtLimitInfRange = Activity.FindViewById<TextView>(Resource.Id.TxtLimitInfRange);
            mTxtUnitsLimitInfRange = Activity.FindViewById<ResizableTextView>(Resource.Id.TxtLimitInfRangeUnits);
            mBtnModifyGenAdj = Activity.FindViewById<Button>(Resource.Id.BtnModifyGenAdj);
            mSpnRangeUnits = Activity.FindViewById<Spinner>(Resource.Id.SpnRangeUnits);
            mNdtSupRange = Activity.FindViewById<NotifyingEditText>(Resource.Id.TxtEditSupRange);
            mNdtInfRange = Activity.FindViewById<NotifyingEditText>(Resource.Id.TxtEditInfRange);
            mBtnSendGenAdj = Activity.FindViewById<Button>(Resource.Id.BtnSendGenAdj);
            mBtnCancelGenAdj = Activity.FindViewById<Button>(Resource.Id.BtnCancelGenAdj);
            mLyrModifyGenAdj = Activity.FindViewById<CollapsableLayout>(Resource.Id.LyrModifyGenAdj);
            mLylPVUnits = Activity.FindViewById<LinearLayout>(Resource.Id.LylPVUnits);
            mBtnRefreshPVUnits = Activity.FindViewById<RefreshButton>(Resource.Id.BtnRefreshPVUnits);
            mTxtLastUpdatePVUnits = Activity.FindViewById<TextView>(Resource.Id.LastUpdatePVUnits);
            mTxtWarningsPVUnits = Activity.FindViewById<TextView>(Resource.Id.WarningsPVUnits);
            mTxtPVUnits = Activity.FindViewById<TextView>(Resource.Id.TxtPVUnits);
            mBtnModifyPVUnits = Activity.FindViewById<Button>(Resource.Id.BtnModifyPVUnits);
            mSpnPVUnits = Activity.FindViewById<Spinner>(Resource.Id.SpnPVUnits);
            mLyrModifyPVUnits = Activity.FindViewById<CollapsableLayout>(Resource.Id.LyrModifyPVUnits);
            mBtnSendPVUnits = Activity.FindViewById<Button>(Resource.Id.BtnSendPVUnits);
            mBtnCancelPVUnits = Activity.FindViewById<Button>(Resource.Id.BtnCancelPVUnits);
            mBtnRefreshDamping = Activity.FindViewById<RefreshButton>(Resource.Id.BtnRefreshDamping);
            mTxtLastUpdateDamping = Activity.FindViewById<TextView>(Resource.Id.LastUpdateDamping);
            mTxtWarningsDamping = Activity.FindViewById<TextView>(Resource.Id.WarningsDamping);
            mTxtDamping = Activity.FindViewById<TextView>(Resource.Id.TxtDamping);
            mBtnModifyDamping = Activity.FindViewById<Button>(Resource.Id.BtnModifyDamping);
            mNdtDamping = Activity.FindViewById<NotifyingEditText>(Resource.Id.TxtEditDamping);
            mBtnSendDamping = Activity.FindViewById<Button>(Resource.Id.BtnSendDamping);
            mBtnCancelDamping = Activity.FindViewById<Button>(Resource.Id.BtnCancelDamping);
            mLyrModifyDamping = Activity.FindViewById<CollapsableLayout>(Resource.Id.LyrModifyDamping);
            mTxtLastUpdateRefAdj = Activity.FindViewById<TextView>(Resource.Id.LastUpdateRefAdj);
            mTxtWarningsRefAdj = Activity.FindViewById<TextView>(Resource.Id.WarningsRefAdj);
            mBtnZero = Activity.FindViewById<Button>(Resource.Id.BtnZero);
            mBtnSpan = Activity.FindViewById<Button>(Resource.Id.BtnSpan);
            mTxtLastUpdateSetPVZero = Activity.FindViewById<TextView>(Resource.Id.LastUpdateSetPVZero);
            mTxtWarningsSetPVZero = Activity.FindViewById<TextView>(Resource.Id.WarningsSetPVZero);
            mBtnSetPVZero = Activity.FindViewById<Button>(Resource.Id.BtnSetPVZero);
        }

        private void RegisterButtonClicks()
        {
            // Refresh sends both the device info and the transducer info reads. Their replies
            // arrive separately in CommandReceived, and only the device info reply stops the
            // spinner.
            mBtnRefreshGenAdj.Click += (sender, e) =>
            {
                mBtnRefreshGenAdj.Refresh();
                mCommandInterpreter.ReadDeviceInfo("ADJUST RANGE & OPTIONS - DEVICE INFO - READ");
                mCommandInterpreter.ReadTransducerInfo("INFO & ADJUST RANGE - TRANSDUCER INFO - READ");
            };

            // Both edit fields must parse before anything is sent. A bad superior value returns at
            // once with its error shown and leaves the inferior field unchecked; on success the
            // panel collapses and the range is written with the unit at the spinner's position.
            mBtnSendGenAdj.Click += (sender, e) =>
            {
                if (!StringParser.ParseToFloatSubstituteComma(mNdtSupRange.Text,
                    NumberStyles.Any,
                    CultureInfo.InvariantCulture, out float supRange))
                {
                    mNdtSupRange.SetError(Resources.GetString(Resource.String.error_TxtSupRange));
                    return;
                }
                else
                {
                    mNdtSupRange.ClearError();
                }

                if (!StringParser.ParseToFloatSubstituteComma(mNdtInfRange.Text,
                    NumberStyles.Any,
                    CultureInfo.InvariantCulture, out float infRange))
                {
                    mNdtInfRange.SetError(Resources.GetString(Resource.String.error_TxtInfRange));
                    return;
                }
                else
                {
                    mNdtInfRange.ClearError();
                }

                mLyrModifyGenAdj.Toggle();
                mCommandInterpreter.WritePVRange(_rangeUnitsAdapter[mSpnRangeUnits.SelectedItemPosition], supRange, infRange, "ADJUST RANGE - DEVICE - INFO - WRITE");
            };

            // Reads the PV under the PV unit read tag, so the reply is interpreted only for its
            // units.
            mBtnRefreshPVUnits.Click += (sender, e) =>
            {
                mBtnRefreshPVUnits.Refresh();
                mCommandInterpreter.ReadPV("ADJUST RANGE & OPTIONS - PV UNIT - READ");
            };

            mBtnModifyPVUnits.Click += mLyrModifyPVUnits.Toggle;

            // No parsing is needed, since the unit comes from the spinner's adapter; the write is
            // sent before the panel collapses.
            mBtnSendPVUnits.Click += (sender, e) =>
            {
                mCommandInterpreter.WritePVUnit(_pvUnitsAdapter[mSpnPVUnits.SelectedItemPosition],
                    "ADJUST RANGE & OPTIONS - PV UNIT - WRITE");
                mLyrModifyPVUnits.Toggle();
            };

            mBtnCancelPVUnits.Click += mLyrModifyPVUnits.Toggle;

            // Sent as a device info read under its own tag; the damping read case in
            // CommandReceived handles the reply.
            mBtnRefreshDamping.Click += (sender, e) =>
            {
                mBtnRefreshDamping.Refresh();
                mCommandInterpreter.ReadDeviceInfo("ADJUST RANGE - DAMPING - READ");
            };

            // Same parse-then-send rule as the range: an unparseable damping value shows an error,
            // sends nothing and keeps the panel open.
            mBtnSendDamping.Click += (sender, e) =>
            {
                if (!StringParser.ParseToFloatSubstituteComma(mNdtDamping.Text,
                    NumberStyles.Any, CultureInfo.InvariantCulture, out float damping))
                {
                    mNdtDamping.SetError(GetString(Resource.String.error_TxtDamping));
                    return;
                }
                else
                {
                    mNdtDamping.ClearError();
                }

                mCommandInterpreter.WriteDamping(damping, "ADJUST RANGE - DAMPING - WRITE");
                mLyrModifyDamping.Toggle();
            };

            // Zero, span and set-PV-zero take no input and send on tap; their replies only update
            // timestamps and response codes.
            mBtnZero.Click += (sender, e) => { mCommandInterpreter.Zero("ADJUST RANGE - ZERO - WRITE"); };

            mBtnSpan.Click += (sender, e) => { mCommandInterpreter.Span("ADJUST RANGE - SPAN - WRITE"); };

            mBtnSetPVZero.Click += (sender, e) => { mCommandInterpreter.SetPVZero("ADJUST RANGE - SET PV ZERO - WRITE"); };

            mBtnModifyGenAdj.Click += mLyrModifyGenAdj.Toggle;

            mBtnModifyDamping.Click += mLyrModifyDamping.Toggle;

            // Cancel collapses the panel and calls ClearAll on both range edits. The PV units
            // cancel only toggles, because that panel has no text field.
            mBtnCancelGenAdj.Click += (sender, e) =>
            {
                mLyrModifyGenAdj.Toggle();
                mNdtSupRange.ClearAll();
                mNdtInfRange.ClearAll();
            };

            mBtnCancelDamping.Click += (sender, e) =>
            {
                mLyrModifyDamping.Toggle();
                mNdtDamping.ClearAll();
            };
        }

        /// <summary>
        /// All three edit panels start gone; the Modify buttons reveal them through Toggle.
        /// </summary>
        private void HideCollapsableLayouts()
        {
            mLyrModifyGenAdj.Visibility = ViewStates.Gone;
            mLyrModifyPVUnits.Visibility = ViewStates.Gone;
            mLyrModifyDamping.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Sets each limit units label's mTextSize to 20 before calling its Resize.
        /// </summary>
        private void SetRangeLimitsAndUnits()
        {
            mTxtUnitsLimitSupRange.mTextSize = 20;
            mTxtUnitsLimitSupRange.Resize();
            mTxtUnitsLimitInfRange.mTextSize = 20;
            mTxtUnitsLimitInfRange.Resize();
        }

        /// <summary>
        /// Called from OnViewCreated with whatever classification is stored, which stays at the
        /// byte default until OnTabChanged has run for this tab.
        /// </summary>
        private void SetSpinners()
        {
            _rangeUnitsAdapter = new UnitsAdapter(Context, _pvClassification);
            mSpnRangeUnits.Adapter = _rangeUnitsAdapter;

            _pvUnitsAdapter = new UnitsAdapter(Context, _pvClassification);
            mSpnPVUnits.Adapter = _pvUnitsAdapter;
        }

        //Reads temporary backups when app goes background or switches tab
        private void PopulateFields()
        {
            // Each property gets its own backing field back. The value does not change, but the
            // setter writes it into the newly registered view.
            LastUpdateGenAdj = _lastUpdateGenAdj;
            WarningsGenAdj = _warningsGenAdj;
            SupRange = _supRange;
            LimitSupRange = _limitSupRange;
            InfRange = _infRange;
            LimitInfRange = _limitInfRange;
            RangeUnits = _rangeUnits;
            LimitRangeUnits = _limitRangeUnits;

            LastUpdatePVUnits = _lastUpdatePVUnits;
            WarningsPVUnits = _warningsPVUnits;
            PVUnits = _pvUnits;

            LastUpdateDamping = _lastUpdateDamping;
            WarningsDamping = _warningsDamping;
            Damping = _damping;

            LastUpdateRefAdj = _lastUpdateRefAdj;
            WarningsRefAdj = _warningsRefAdj;

            LastUpdateSetPVZero = _lastUpdateSetPVZero;
            WarningsSetPVZero = _warningsSetPVZero;
        }
    }
}

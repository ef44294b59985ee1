/*
 * Shows and edits a HART field device's identification data on one tab of the ConfigureHART
 * activity. Button handlers send read and write requests, mostly through the command interpreter,
 * each tagged with a string. The activity then raises InfoCommandReceived with the tagged reply,
 * and CommandReceived routes it by that tag to the matching decode method and properties. Each
 * property setter stores its value in a backing field and also writes it to a TextView, so values
 * outlive a rebuilt view and PopulateFields can replay them. RegisterViews has to run before any
 * setter or click handler. The identification bytes captured in OnCreate supply the
 * revision-dependent fields.
 */
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using Android.Content;
using System;

using SharpAndroidLogic;
using SharpAndroidLogic.InterpretedResponses;
using SharpAndroidLogic.HARTDevices;

namespace RalnoNex.Fragments
{
    public class Frag_Info : Fragment
    {
        /// <summary>
        /// Set by the one-argument constructor.
        /// </summary>
        public int mPosition;
        #region properties
        /// <summary>
        /// Both references come from the host in OnCreate. Every read, write and address switch in
        /// this class goes through them.
        /// </summary>
        public CommunicationManager mCommManager;
        public CommandInterpreter mCommandInterpreter;
        /// <summary>
        /// Identification bytes, taken from the activity once in OnCreate. PopulateFields reads
        /// fixed indices from it: revision, preambles, manufacturer code, variable count and
        /// modification number. The array may be null; PopulateFields then falls back to its catch
        /// values and shows "?".
        /// </summary>
        byte[] _commandZeroData;
        string _manufacturer = "";
        /// <summary>
        /// Every property in this region writes its view as well as its field. It may only be set
        /// after RegisterViews has filled the TextView fields, because before that the view
        /// reference is null.
        /// </summary>
        public string Manufacturer
        {
            get => _manufacturer;
            set
            {
                _manufacturer = value;
                mTxtManufacturer.Text = value;
            }
        }
        int _hartRevision;
        public int HartRevision
        {
            get => _hartRevision;
            set
            {
                _hartRevision = value;
                mTxtHartRevision.Text = value.ToString();
            }
        }

        int _maxVariables;
        public int MaxVariables
        {
            get => _maxVariables;
            set
            {
                _maxVariables = value;
                mTxtMaxVariables.Text = value.ToString();
            }
        }
        int _minPreambles;
        public int MinPreambles
        {
            get => _minPreambles;
            set
            {
                _minPreambles = value;
                mTxtMinPreambles.Text = value.ToString();
            }
        }
        int _modifNum;
        public int ModifNum
        {
            get => _modifNum;
            set
            {
                _modifNum = value;
                mTxtModifNum.Text = value.ToString();
            }
        }

        /// <summary>
        /// Each reply group keeps a response-code text and the time of its last reply.
        /// CommandReceived fills both, and PopulateFields replays them into a new view.
        /// </summary>
        string _warningsMessage = "";
        string _lastUpdateMessage = "";

        public string LastUpdateMessage
        {
            get => _lastUpdateMessage;
            set
            {
                _lastUpdateMessage = value;
                mTxtLastUpdateMessage.Text = value;
            }
        }
        public string WarningsMessage
        {
            get => _warningsMessage;
            set
            {
                _warningsMessage = value;
                mTxtWarningsMessage.Text = value;
            }
        }

        string _message = "";
        public String Message
        {
            get => _message;
            set
            {
                // A value longer than 32 characters is dropped without notice, leaving both the
                // field and the view unchanged. Null passes the check, because a lifted comparison
                // with null is false, and is stored as is.
                if(value?.Length > 32) return;

                _message = value;
                mTxtMessage.Text = value;
            }
        }

        string _warningsOtherInfo = "";
        string _lastUpdateOtherInfo = "";

        public string LastUpdateOtherInfo
        {
            get => _lastUpdateOtherInfo;
            set
            {
                _lastUpdateOtherInfo = value;
                mTxtLastUpdateOtherInfo.Text = value;
            }
        }
        public string WarningsOtherInfo
        {
            get => _warningsOtherInfo;
            set
            {
                _warningsOtherInfo = value;
                mTxtWarningsOtherInfo.Text = value;
            }
        }

        String _tag = "";
        public String MTag
        {
            get => _tag;
            set
            {
                // Same rule as Message, with a limit of 8: a 9-character tag is ignored and the
                // previous tag stays on screen.
                if(value?.Length > 8) return;
                
                _tag = value;
                mTxtTag.Text = value;
            }
        }
        String _descriptor = "";
        public String Descriptor
        {
            get => _descriptor;
            set
            {
                // Same rule with a limit of 16 characters.
                if(value?.Length > 16) return;

                _descriptor = value;
                mTxtDescriptor.Text = value;
            }
        }
        String _date = "";
        public String Date
        {
            get => _date;
            set
            {
                _date = value;
                mTxtDate.Text = value;
            }
        }
        public string _warningsLongTag = "";
        public string _lastUpdateLongTag = "";
        public string WarningsLongTag
        {
            get => _warningsLongTag;
            set
            {
                _warningsLongTag = value;
                mTxtWarningsLongTag.Text = value;
            }
        }
        public string LastUpdateLongTag
        {
            get => _lastUpdateLongTag;
            set
            {
                _lastUpdateLongTag = value;
                mTxtLastUpdateLongTag.Text = value;
            }
        }
        public string _longTag = "";
        public string LongTag
        {
            get => _longTag;
            set
            {
                // Same 32-character rule as Message.
                if(value?.Length > 32) return;

                _longTag = value;
                mTxtLongTag.Text = value;
            }
        }
        string _warningsShortAddress = "";
        string _lastUpdateShortAddress = "";
        public string WarningsShortAddress
        {
            get => _warningsShortAddress;
            set
            {
                _warningsShortAddress = value;
                mTxtWarningsShortAddress.Text = value;
            }
        }
        public string LastUpdateShortAddress
        {
            get => _lastUpdateShortAddress;
            set
            {
                _lastUpdateShortAddress = value;
                mTxtLastUpdateShortAddress.Text = value;
            }
        }
        /// <summary>
        /// Null means no address is known yet. The setter then shows an empty string instead of
        /// text.
        /// </summary>
        byte? _shortAddress;
        /// <summary>
        /// Built in OnViewCreated over the short-address code table. The send handler indexes it by
        /// the spinner's position to get the value to write.
        /// </summary>
        ByteStringAdapter _shortAdressesAdapter;
        public byte? ShortAddress
        {
            get => _shortAddress;
            set
            {
                _shortAddress = value;
                mTxtShortAddress.Text = value == null ? "" : value.ToString();
            }
        }
        string _warningsAssemblyNumber = "";
        string _lastUpdateAssemblyNumber = "";
        public string WarningsAssemblyNumber
        {
            get => _warningsAssemblyNumber;
            set
            {
                _warningsAssemblyNumber = value;
                mTxtWarningsAssemblyNumber.Text = value;
            }
        }
        public string LastUpdateAssemblyNumber
        {
            get => _lastUpdateAssemblyNumber;
            set
            {
                _lastUpdateAssemblyNumber = value;
                mTxtLastUpdateAssemblyNumber.Text = value;
            }
        }
        /// <summary>
        /// Like ShortAddress, a null number shows as an empty view rather than a text.
        /// </summary>
        uint? _assemblyNumber;
        public uint? AssemblyNumber
        {
            get => _assemblyNumber;
            set
            {
                _assemblyNumber = value;
                mTxtAssemblyNumber.Text = value == null ? "" : value.ToString();
            }
        }
        string _warningsTransducerInfo = "";
        string _lastUpdateTransducerInfo = "";
        public string WarningsTransducerInfo
        {
            get => _warningsTransducerInfo;
            set
            {
                _warningsTransducerInfo = value;
                mTxtWarningsTransducerInfo.Text = value;
            }
        }
        public string LastUpdateTransducerInfo
        {
            get => _lastUpdateTransducerInfo;
            set
            {
                _lastUpdateTransducerInfo = value;
                mTxtLastUpdateTransducerInfo.Text = value;
            }
        }
        uint? _serialNumber;
        public uint? SerialNumber
        {
            get => _serialNumber;
            set
            {
                _serialNumber = value;
                mTxtSerialNumber.Text = value == null ? "" : value.ToString();
            }
        }


        string _limitRangeUnits;
        public string UnitsRangeLimit
        {
            get => _limitRangeUnits;
            set
            {
                _limitRangeUnits = value;
                // One units string labels all three range values, so the chained assignment copies
                // it into the inferior-limit, minimum-span and superior-limit unit views.
                mTxtUnitsLimitInfRange.Text = mTxtUnitsMinSpan.Text = mTxtUnitsLimitSupRange.Text = value;
            }
        }
        float? _limitSupRange;
        public float? LimitSupRange
        {
            get => _limitSupRange;
            set
            {
                _limitSupRange = value;
                // Calling ToString on a float uses the current culture, so the decimal separator
                // shown follows the device's locale.
                mTxtLimitSupRange.Text = value == null ? "" : value.ToString();
            }
        }
        float? _limitInfRange;
        public float? LimitInfRange
        {
            get => _limitInfRange;
            set
            {
                _limitInfRange = value;
                mTxtLimitInfRange.Text = value == null ? "" : value.ToString();
            }
        }
        float? _minSpan;
        public float? MinSpan
        {
            get => _minSpan;
            set
            {
                _minSpan = value;
                mTxtMinSpan.Text = value == null ? "" : value.ToString();
            }
        }

        /// <summary>
        /// Date chosen in the picker. It stays at DateTime's default until UpdateDate runs, and the
        /// other-info send handler writes whatever it holds.
        /// </summary>
        DateTime _dateTime;
        #endregion

        /// <summary>
        /// For the platform, which recreates a fragment through a parameterless constructor.
        /// </summary>
        public Frag_Info()
        {
        }

        /// <summary>
        /// The position is this fragment's tab index, as passed in by the caller.
        /// </summary>
        public Frag_Info(int position)
        {
            mPosition = position;
        }
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // These casts assume the fragment is hosted by ConfigureHART inside a
            // SharpApplication. Any other host throws InvalidCastException here.
            mCommManager = ((SharpApplication)Activity.Application).mCommunicationManager;
            // The array reference is taken once here, so a new array assigned on the activity
            // later is not seen by this fragment.
            _commandZeroData = ((ConfigureHART)Activity).CommandZeroData;
            // From here on, replies for this tab reach CommandReceived through the activity's
            // event. The matching unsubscribe is in OnDestroy.
            mCommandInterpreter = ((ConfigureHART)Activity).mCommandInterpreter;
            ((ConfigureHART)Activity).InfoCommandReceived += CommandReceived;
        }

        public override void OnDestroy()
        {
            // The activity's events outlive this fragment, so its handlers come off them here.
            ((ConfigureHART)Activity).InfoCommandReceived -= CommandReceived;
            base.OnDestroy();
        }

        /// <summary>
        /// Decodes a tagged reply with the interpreter method for its group, then sets the response
        /// code, the timestamp and the decoded values through the properties, which also update the
        /// views. A tag must match exactly the string passed when its request went out in
        /// RegisterButtonClicks. Any other tag matches no case and is ignored.
        /// </summary>
        void CommandReceived(DataField commandResponse)
        {
            // The backslashes make the colons and slashes literal; unescaped, .NET would replace
            // them with the culture's time and date separators. Two spaces separate the time from
            // the date.
            string actualTime = DateTime.Now.ToString("HH\\:mm\\:ss  dd\\/MM\\/yy");

            switch(commandResponse.Tag)
            {
                // A read reply first stops the spinner that its refresh button started, then jumps
                // to the write case, because both are decoded the same way. Write replies never
                // touch a spinner.
                case "INFO - MESSAGE - READ":
                    mBtnRefreshMessage.StopRefresh();
                    goto case "INFO - MESSAGE - WRITE";
                case "INFO - MESSAGE - WRITE":
                    MessageResponse messageResponse = mCommandInterpreter.InterpretMessage(commandResponse);
                    WarningsMessage = messageResponse.ResponseCode;
                    LastUpdateMessage = actualTime;
                    // This runs after the code and timestamp are set. A decoded message over 32
                    // characters is refused by the setter, so the old message stays shown beside a
                    // fresh timestamp.
                    Message = messageResponse.Message;
                    break;


                case "INFO - OTHER INFO - READ":
                    mBtnRefreshOtherInfo.StopRefresh();
                    goto case "INFO - OTHER INFO - WRITE";
                case "INFO - OTHER INFO - WRITE":
                    OtherInfoResponse otherInfoResponse = mCommandInterpreter.InterpretOtherInfo(commandResponse);
                    WarningsOtherInfo = otherInfoResponse.ResponseCode;
                    LastUpdateOtherInfo = actualTime;
                    // Tag and descriptor pass through their 8- and 16-character checks here, so an
                    // over-long value leaves the previous one displayed.
                    MTag = otherInfoResponse.Tag;
                    Descriptor = otherInfoResponse.Descriptor;
                    Date = otherInfoResponse.Date;
                    break;


                case "INFO - LONG TAG - READ":
                    mBtnRefreshLongTag.StopRefresh();
                    goto case "INFO - LONG TAG - WRITE";
                case "INFO - LONG TAG - WRITE":
                    var longTagResponse = mCommandInterpreter.InterpretLongTag(commandResponse);
                    WarningsLongTag = longTagResponse.ResponseCode;
                    LastUpdateLongTag = actualTime;
                    LongTag = longTagResponse.Response;
                    break;


                case "INFO - SHORT ADDRESS - READ":
                    mBtnRefreshShortAddress.StopRefresh();
                    goto case "INFO - SHORT ADDRESS - WRITE";
                case "INFO - SHORT ADDRESS - WRITE":
                    ShortAddressResponse shortAdrressResponse = mCommandInterpreter.InterpretShortAddress(commandResponse);
                    WarningsShortAddress = shortAdrressResponse.ResponseCode;
                    LastUpdateShortAddress = actualTime;
                    ShortAddress = shortAdrressResponse.ShortAddress;
                    break;


                // Read and write are handled separately here, because only a write may also change
                // the address used to reach the device.
                case "INFO - ASSEMBLY NUMBER - READ":
                    mBtnRefreshAssemblyNumber.StopRefresh();
                    AssemblyNumberResponse assemblyNumberResponse = mCommandInterpreter.InterpretAssemblyNumber(commandResponse);
                    WarningsAssemblyNumber = assemblyNumberResponse.ResponseCode;
                    LastUpdateAssemblyNumber = actualTime;
                    AssemblyNumber = assemblyNumberResponse.AssemblyNumber;
                    break;
                case "INFO - ASSEMBLY NUMBER - WRITE":
                    AssemblyNumberResponse assemblyNumberWriteResponse = mCommandInterpreter.InterpretAssemblyNumber(commandResponse);
                    WarningsAssemblyNumber = assemblyNumberWriteResponse.ResponseCode;
                    LastUpdateAssemblyNumber = actualTime;
                    AssemblyNumber = assemblyNumberWriteResponse.AssemblyNumber;

                    // For an MSTSeries device, a write that came back with data rebuilds the long
                    // address with a new identification number taken from those bytes. The
                    // communication manager switches to it, so later commands use the new address.
                    // The cast assumes the current address is a LongAddress.
                    if (mCommandInterpreter.Device is MSTSeries && commandResponse.Data != null)
                        mCommManager.SwitchAddress((mCommManager.Address as LongAddress).ChangeIdentificationNumber(commandResponse.Data));
                    break;


                // Transducer info has no write path. Its reply also fills the serial number, both
                // range limits, the minimum span and the shared units label.
                case "INFO & ADJUST RANGE - TRANSDUCER INFO - READ":
                    TransducerInfoResponse transducerInfoResponse = mCommandInterpreter.InterpretTransducerInfo(commandResponse);
                    mBtnRefreshTransducerInfo.StopRefresh();
                    WarningsTransducerInfo = transducerInfoResponse.ResponseCode;
                    LastUpdateTransducerInfo = actualTime;
                    SerialNumber = transducerInfoResponse.SerialNumber;

                    UnitsRangeLimit = transducerInfoResponse.UnitsRangeLimit;
                    LimitSupRange = transducerInfoResponse.SuperiorLimit;
                    LimitInfRange = transducerInfoResponse.InferiorLimit;
                    MinSpan = transducerInfoResponse.MinSpan;
                    break;
            }
        }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // With attachToRoot false, the platform adds the returned view to the container
            // itself; attaching it here too would add it twice.
            return inflater.Inflate(Resource.Layout.frag_config_info, container, false);
        }
        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // RegisterViews must come first, because every later step, and every property setter,
            // uses the view fields it fills.
            RegisterViews();
            HideCollapsableLayouts();
            RegisterButtonClicks();
            // Limits the assembly-number box to digits, to match the uint parse in its send
            // handler.
            mNdtAssemblyNumber.mEdtText.InputType = Android.Text.InputTypes.ClassNumber;
            // The adapter must exist before RegisterButtonClicks' short-address send handler can
            // run, and it is attached to the spinner here.
            _shortAdressesAdapter = new ByteStringAdapter(Context, CommonTables.ShortAddressCodes);
            mSpnShortAddress.Adapter = _shortAdressesAdapter;
            SetDateEditor();

            // PopulateFields runs last because it writes through the setters into views that exist
            // only now. It restores any values kept from earlier replies.
            PopulateFields();
            // Tapping empty space in the tab asks the activity to hide the soft keyboard.
            mLylInfoTab.Click += ((ConfigureHART)Activity).HideKeyboard;
        }

        public LinearLayout mLylInfoTab;

        //General queries:
        public TextView mTxtManufacturer;
        public TextView mTxtHartRevision;
        public TextView mTxtMaxVariables;
        public TextView mTxtMinPreambles;
        public TextView mTxtModifNum;

        //Message:
        public RefreshButton mBtnRefreshMessage;
        public TextView mTxtLastUpdateMessage;
        public TextView mTxtWarningsMessage;
        public CollapsableLayout mLyrModifyMessage;
        public Button mBtnModifyMessage;

        public TextView mTxtMessage;
        public EditText mEdtMessage;  

        public Button mBtnSendMessage;
        public Button mBtnCancelMessage;


        //Other Info:
        public RefreshButton mBtnRefreshOtherInfo;
        public TextView mTxtLastUpdateOtherInfo;
        public TextView mTxtWarningsOtherInfo;
        public TextView mTxtTag;
        public TextView mTxtDescriptor;
        public TextView mTxtDate;
        public CollapsableLayout mLyrModifyOtherInfo;
        public Button mBtnModifyOtherInfo;

        public EditText mEdtTag;
        public EditText mEdtDescriptor;
        public NotifyingEditText mNdtDate;

        public Button mBtnSendOtherInfo;
        public Button mBtnCancelOtherInfo;

        //Long Tag:
        public RefreshButton mBtnRefreshLongTag;
        public TextView mTxtWarningsLongTag;
        public TextView mTxtLastUpdateLongTag;
        public TextView mTxtLongTag;
        public Button mBtnModifyLongTag;
        public CollapsableLayout mLyrModifyLongTag;

        public EditText mEdtLongTag;

        public Button mBtnSendLongTag;
        public Button mBtnCancelLongTag;

        //Short Address:
        public RefreshButton mBtnRefreshShortAddress;
        public TextView mTxtWarningsShortAddress;
        public TextView mTxtLastUpdateShortAddress;
        public TextView mTxtShortAddress;
        public Button mBtnModifyShortAddress;
        public CollapsableLayout mLyrModifyShortAddress;

        public Spinner mSpnShortAddress;

        public Button mBtnSendShortAddress;
        public Button mBtnCancelShortAddress;

        //Assembly Number:
        public RefreshButton mBtnRefreshAssemblyNumber;
        public TextView mTxtWarningsAssemblyNumber;
        public TextView mTxtLastUpdateAssemblyNumber;
        public TextView mTxtAssemblyNumber;
        public Button mBtnModifyAssemblyNumber;
        public CollapsableLayout mLyrModifyAssemblyNumber;

        public NotifyingEditText mNdtAssemblyNumber;

        public Button mBtnSendAssemblyNumber;
        public Button mBtnCancelAssemblyNumber;

        //Transducer Info:
        public RefreshButton mBtnRefreshTransducerInfo;
        public TextView mTxtWarningsTransducerInfo;
        public TextView mTxtLastUpdateTransducerInfo;
        public TextView mTxtSerialNumber;
        public TextView mTxtLimitSupRange;
        public TextView mTxtUnitsLimitSupRange;
        public TextView mTxtLimitInfRange;
        public TextView mTxtUnitsLimitInfRange;
        public TextView mTxtMinSpan;
        public TextView mTxtUnitsMinSpan;
        /// <summary>
        /// Looks every view up through the activity, not through the view passed to OnViewCreated,
        /// so each id must be found in the activity's hierarchy. An id that is not found leaves its
        /// field null, and the first use of that field throws.
        /// </summary>
        private void RegisterViews()
        {
            mLylInfoTab = Activity.FindViewById<LinearLayout>(Resource.Id.mLylInfoTab);

            //General queries:
            mTxtManufacturer = Activity.FindViewById<TextView>(Resource.Id.mTxtInfoFragment_Manufacturer);
            mTxtHartRevision = Activity.FindViewById<TextView>(Resource.Id.mTxtInfoFragment_HartRev);
            mTxtMaxVariables = Activity.FindViewById<TextView>(Resource.Id.mTxtInfoFragment_MaxVar);
            mTxtMinPreambles = Activity.FindViewById<TextView>(Resource.Id.mTxtInfoFragment_MinPreamb);
            mTxtModifNum = Activity.FindViewById<TextView>(Resource.Id.mTxtInfoFragment_ModifNum);

            //Message:
            mBtnRefreshMessage = Activity.FindViewById<RefreshButton>(Resource.Id.mBtnRefreshMessage);
            mTxtLastUpdateMessage = Activity.FindViewById<TextView>(Resource.Id.mTxtInfoFragment_LastUpdateMessage);
            mTxtWarningsMessage = Activity.FindViewById<TextView>(Resource.Id.mTxtInfoFragment_WarningsMessage);

            mLyrModifyMessage = Activity.FindViewById<CollapsableLayout>(Resource.Id.mLyrMessage);
            mTxtMessage = Activity.FindViewById<TextView>(Resource.Id.mTxtInfoFragment_Message);
            mBtnModifyMessage = Activity.FindViewById<Button>(Resource.Id.mBtnModifyMessage);

            mEdtMessage = Activity.FindViewById<EditText>(Resource.Id.mEdtMessage);
            mBtnSendMessage = Activity.FindViewById<Button>(Resource.Id.mBtnSendMessage);
            mBtnCancelMessage = Activity.FindViewById<Button>(Resource.Id.mBtnCancelMessage);

            //Other Info:
            mBtnRefreshOtherInfo = Activity.FindViewById<RefreshButton>(Resource.Id.mBtnRefreshOtherInfo);
            mTxtLastUpdateOtherInfo = Activity.FindViewById<TextView>(Resource.Id.mTxtInfoFragment_LastUpdateOtherInfo);
            mTxtWarningsOtherInfo = Activity.FindViewById<TextView>(Resource.Id.mTxtInfoFragment_WarningsOtherInfo);
            mTxtTag = Activity.FindViewById<TextView>(Resource.Id.mTxtInfoFragment_Tag);
            mTxtDescriptor = Activity.FindViewById<TextView>(Resource.Id.mTxtInfoFragment_Descriptor);
            mTxtDate = Activity.FindViewById<TextView>(Resource.Id.mTxtInfoFragment_Date);

            mLyrModifyOtherInfo = Activity.FindViewById<CollapsableLayout>(Resource.Id.mLyrOtherInfo);
            mBtnModifyOtherInfo = Activity.FindViewById<Button>(Resource.Id.mBtnModifyOtherInfo);

            mEdtTag = Activity.FindViewById<EditText>(Resource.Id.mEdtTag);
            mEdtDescriptor = Activity.FindViewById<EditText>(Resource.Id.mEdtDescriptor);
            mNdtDate = Activity.FindViewById<NotifyingEditText>(Resource.Id.mEtsytDate);

            mBtnSendOtherInfo = Activity.FindViewById<Button>(Resource.Id.mBtnSendOtherInfo);
            mBtnCancelOtherInfo = Activity.FindViewById<Button>(Resource.Id.mBtnCancelOtherInfo);

            //Long Tag:
            mBtnRefreshLongTag = Activity.FindViewById<RefreshButton>(Resource.Id.mBtnRefreshLongTag);
            mTxtWarningsLongTag = Activity.FindViewById<TextView>(Resource.Id.mTxtInfoFragment_WarningsLongTag);
            mTxtLastUpdateLongTag = Activity.FindViewById<TextView>(Resource.Id.mTxtInfoFragment_LastUpdateLongTag);
            mTxtLongTag = Activity.FindViewById<TextView>(Resource.Id.mTxtInfoFragment_LongTag);

            mBtnModifyLongTag = Activity.FindViewById<Button>(Resource.Id.mBtnModifyLongTag);
            mLyrModifyLongTag = Activity.FindViewById<CollapsableLayout>(Resource.Id.mLyrLongTag);

            mEdtLongTag = Activity.FindViewById<EditText>(Resource.Id.mEdtLongTag);

            mBtnSendLongTag = Activity.FindViewById<Button>(Resource.Id.mBtnSendLongTag);
            mBtnCancelLongTag = Activity.FindViewById<Button>(Resource.Id.mBtnCancelLongTag);

            //Short Address:
            mBtnRefreshShortAddress = Activity.FindViewById<RefreshButton>(Resource.Id.mBtnRefreshShortAdress);
            mTxtWarningsShortAddress = Activity.FindViewById<TextView>(Resource.Id.mTxtInfoFragment_WarningsShortAddress);
            mTxtLastUpdateShortAddress = Activity.FindViewById<TextView>(Resource.Id.mTxtInfoFragment_LastUpdateShortAddress);
            mTxtShortAddress = Activity.FindViewById<TextView>(Resource.Id.mTxtInfoFragment_ShortAddress);

            mBtnModifyShortAddress = Activity.FindViewById<Button>(Resource.Id.mBtnModifyShortAddress);
            mLyrModifyShortAddress = Activity.FindViewById<CollapsableLayout>(Resource.Id.mLyrShortAddress);

            mSpnShortAddress = Activity.FindViewById<Spinner>(Resource.Id.mSpnShortAddress);

            mBtnSendShortAddress = Activity.FindViewById<Button>(Resource.Id.mBtnSendShortAdress);
            mBtnCancelShortAddress = Activity.FindViewById<Button>(Resource.Id.mBtnCancelShortAdress);

            //Assembly Number:
            mBtnRefreshAssemblyNumber = Activity.FindViewById<RefreshButton>(Resource.Id.mBtnRefreshAssemblyNumber);
            mTxtWarningsAssemblyNumber = Activity.FindViewById<TextView>(Resource.Id.mTxtInfoFragment_WarningsAssemblyNumber);
            mTxtLastUpdateAssemblyNumber = Activity.FindViewById<TextView>(Resource.Id.mTxtInfoFragment_LastUpdateAssemblyNumber);
            mTxtAssemblyNumber = Activity.FindViewById<TextView>(Resource.Id.mTxtInfoFragment_AssemblyNumber);

            mBtnModifyAssemblyNumber = Activity.FindViewById<Button>(Resource.Id.mBtnModifyAssemblyNumber);
            mLyrModifyAssemblyNumber = Activity.FindViewById<CollapsableLayout>(Resource.Id.mLyrAssemblyNumber);

            mNdtAssemblyNumber = Activity.FindViewById<NotifyingEditText>(Resource.Id.mEdtNumInt_AssemblyNumber);

            mBtnSendAssemblyNumber = Activity.FindViewById<Button>(Resource.Id.mBtnSendAssemblyNumber);
            mBtnCancelAssemblyNumber = Activity.FindViewById<Button>(Resource.Id.mBtnCancelAssemblyNumber);

            //Transducer Info:
            mBtnRefreshTransducerInfo = Activity.FindViewById<RefreshButton>(Resource.Id.mBtnRefreshTransducerInfo);
            mTxtWarningsTransducerInfo = Activity.FindViewById<TextView>(Resource.Id.mTxtInfoFragment_WarningsTransducerInfo);
            mTxtLastUpdateTransducerInfo = Activity.FindViewById<TextView>(Resource.Id.mTxtInfoFragment_LastUpdateTransducerInfo);
            mTxtSerialNumber = Activity.FindViewById<TextView>(Resource.Id.mTxtInfoFragment_SerialNumber);
            mTxtLimitSupRange = Activity.FindViewById<TextView>(Resource.Id.mTxtInfoFragment_SupLimitRange);
            mTxtUnitsLimitSupRange = Activity.FindViewById<TextView>(Resource.Id.mTxtInfo_UnitsSupLimitRange);
            mTxtLimitInfRange = Activity.FindViewById<TextView>(Resource.Id.mTxtInfoFragment_InfLimitRange);
            mTxtUnitsLimitInfRange = Activity.FindViewById<TextView>(Resource.Id.mTxtInfo_UnitsInfLimitRange);
            mTxtMinSpan = Activity.FindViewById<TextView>(Resource.Id.mTxtInfoFragment_MinSpan);
            mTxtUnitsMinSpan = Activity.FindViewById<TextView>(Resource.Id.mTxtInfo_UnitsMinSpan);
        }
        /// <summary>
        /// Each group follows one pattern. Refresh starts the button's spinner and sends a read
        /// whose reply stops it; send issues a write and closes the edit panel; modify toggles the
        /// panel; cancel toggles it and clears the inputs. Handlers are added with +=, so calling
        /// this a second time would send every request twice.
        /// </summary>
        private void RegisterButtonClicks()
        {
            mBtnRefreshMessage.Click += (sender, e) =>
            {
                mBtnRefreshMessage.Refresh();
                // The message read skips the interpreter and hands 12 and the tag straight to the
                // communication manager. The tag is what brings the reply back to the MESSAGE -
                // READ case.
                mCommManager.SendAsync(12, "INFO - MESSAGE - READ");
            };
            mBtnSendMessage.Click += (sender, e) =>
            {
                // The text is upper-cased before sending. The reply returns under the WRITE tag,
                // so no spinner is stopped for it.
                mCommandInterpreter.WriteMessage(mEdtMessage.Text.ToUpperInvariant(), "INFO - MESSAGE - WRITE");
                mLyrModifyMessage.Toggle();
            };



            mBtnRefreshOtherInfo.Click += (sender, e) =>
            {
                mBtnRefreshOtherInfo.Refresh();
                mCommandInterpreter.ReadOtherInfo("INFO - OTHER INFO - READ");
            };

            mBtnSendOtherInfo.Click += (sender, e) =>
            {
                // Only the date is checked; an empty tag or descriptor is sent as it is.
                if (mNdtDate.Text == "")
                {
                    mNdtDate.SetError(GetString(Resource.String.emptyField));
                    return;
                }

                mNdtDate.ClearError();
                // Tag and descriptor are upper-cased. The date is sent as the DateTime kept by
                // UpdateDate, not as the field's text.
                mCommandInterpreter.WriteOtherInfo(mEdtTag.Text.ToUpperInvariant(), mEdtDescriptor.Text.ToUpperInvariant(), _dateTime, "INFO - OTHER INFO - WRITE");
                mLyrModifyOtherInfo.Toggle();
            };



            mBtnRefreshLongTag.Click += (sender, e) =>
            {
                mCommandInterpreter.ReadLongTag("INFO - LONG TAG - READ");
                mBtnRefreshLongTag.Refresh();
            };

            mBtnSendLongTag.Click += (sender, e) =>
            {
                // Unlike the message, tag and descriptor, the long tag is sent without
                // upper-casing.
                mCommandInterpreter.WriteLongTag(mEdtLongTag.Text, "INFO - LONG TAG - WRITE");
                mLyrModifyLongTag.Toggle();
            };



            mBtnRefreshShortAddress.Click += (sender, e) =>
            {
                mCommandInterpreter.ReadShortAddress("INFO - SHORT ADDRESS - READ");
                mBtnRefreshShortAddress.Refresh();
            };
            
            mBtnSendShortAddress.Click += (sender, e) =>
            {
                // The spinner's selected position indexes the adapter to get the value passed to
                // the write.
                mCommandInterpreter.WriteShortAddress(_shortAdressesAdapter[mSpnShortAddress.SelectedItemPosition], "INFO - SHORT ADDRESS - WRITE");
                mLyrModifyShortAddress.Toggle();
            };



            mBtnRefreshAssemblyNumber.Click += (sender, e) =>
            {
                mCommandInterpreter.ReadAssemblyNumber("INFO - ASSEMBLY NUMBER - READ");
                mBtnRefreshAssemblyNumber.Refresh();

            };
            
            mBtnSendAssemblyNumber.Click += (sender, e) =>
            {
                // TryParse refuses empty text, negative numbers and anything above uint.MaxValue.
                // For example, "4294967296" is refused, and every refusal shows the same
                // empty-field error.
                if(!uint.TryParse(mNdtAssemblyNumber.Text, out uint assemblyNumber))
                {
                    mNdtAssemblyNumber.SetError(GetText(Resource.String.emptyField));
                    return;
                }

                mNdtAssemblyNumber.ClearError();
                mCommandInterpreter.WriteAssemblyNumber(assemblyNumber, "INFO - ASSEMBLY NUMBER - WRITE");
                mLyrModifyAssemblyNumber.Toggle();
            };


            
            mBtnRefreshTransducerInfo.Click += (sender, e) =>
            {
                mBtnRefreshTransducerInfo.Refresh();
                mCommandInterpreter.ReadTransducerInfo("INFO & ADJUST RANGE - TRANSDUCER INFO - READ");
            };
            
            
            
            // Toggle itself is the handler, so each tap of a modify button opens or closes its
            // panel.
            mBtnModifyMessage.Click += mLyrModifyMessage.Toggle;
            mBtnModifyOtherInfo.Click += mLyrModifyOtherInfo.Toggle;
            mBtnModifyLongTag.Click += mLyrModifyLongTag.Toggle;
            mBtnModifyShortAddress.Click += mLyrModifyShortAddress.Toggle;
            mBtnModifyAssemblyNumber.Click += mLyrModifyAssemblyNumber.Toggle;



            mBtnCancelMessage.Click += (sender, e) =>
            {
                mLyrModifyMessage.Toggle();
                mEdtMessage.Text = "";
            };
            mBtnCancelOtherInfo.Click += (sender, e) =>
            {
                mLyrModifyOtherInfo.Toggle();
                mEdtTag.Text = "";
                mEdtDescriptor.Text = "";
                mNdtDate.ClearAll();
            };
            mBtnCancelLongTag.Click += (sender, e) =>
            {
                mLyrModifyLongTag.Toggle();
                mEdtLongTag.Text = "";
            };
            // Cancel for the short address only closes the panel; the spinner keeps its current
            // selection.
            mBtnCancelShortAddress.Click += mLyrModifyShortAddress.Toggle;
            mBtnCancelAssemblyNumber.Click += (sender, e) =>
            {
                mLyrModifyAssemblyNumber.Toggle();
                mNdtAssemblyNumber.ClearAll();
            };
        }
        /// <summary>
        /// All five edit panels start hidden, so the tab first shows only read values. The modify
        /// buttons reveal them through Toggle.
        /// </summary>
        private void HideCollapsableLayouts()
        {
            mLyrModifyMessage.Visibility = ViewStates.Gone;
            mLyrModifyOtherInfo.Visibility = ViewStates.Gone;
            mLyrModifyLongTag.Visibility = ViewStates.Gone;
            mLyrModifyShortAddress.Visibility = ViewStates.Gone;
            mLyrModifyAssemblyNumber.Visibility = ViewStates.Gone;
        }
        /// <summary>
        /// Fills the general fields from the identification bytes, then replays every stored value
        /// into the newly found views. Data from earlier replies therefore survives a rebuilt view
        /// while this fragment instance lives.
        /// </summary>
        private void PopulateFields()
        {
            try
            {
                // A null or too-short array throws here and lands in the catch.
                HartRevision = _commandZeroData[4];
                MinPreambles = _commandZeroData[3];
                // At this point only the stored number is shown again. The device's value is read
                // further down when the revision allows it.
                ModifNum = _modifNum;
            }
            catch(Exception) 
            {
                // The catch keeps numeric fallbacks in the fields, so the revision tests below
                // still have a value, while the views show "?". With the revision fallback of 5,
                // the test further down takes the not-applicable branch. That branch then replaces
                // the "?" for max variables and modification number.
                HartRevision = 5;
                MinPreambles = 10;
                ModifNum = 0;
                mTxtHartRevision.Text = "?";
                mTxtMinPreambles.Text = "?";
                mTxtModifNum.Text = "?";
            }

            // Below revision 7 the manufacturer is a single byte at index 1; unknown codes fall
            // back to a fixed name. Without identification data it shows "?", as above.
            if (_commandZeroData == null)
                mTxtManufacturer.Text = "?";
            else if (HartRevision < 7)
                Manufacturer = CommonTables.ManufacturerIdentificationCodes.ContainsKey(_commandZeroData[1])
                                        ? CommonTables.ManufacturerIdentificationCodes[_commandZeroData[1]] : "Valnelia";
            else //Extended Manufacturer Identification Code two bytes, starting on _commandZeroData[17];
            {
                // Codes missing from this table fall back to the same fixed name as the
                // single-byte branch.
                var code = TypeConverter.TwoBytesToInt(_commandZeroData, 17);
                Manufacturer = CommonTables.ExtendedManufacturerIdentificationCodes.ContainsKey(code)
                                        ? CommonTables.ExtendedManufacturerIdentificationCodes[code] : "Valnelia";
            }

            // Each assignment re-runs its setter to push the kept value into the new view. For
            // Message, MTag, Descriptor and LongTag, the stored value already passed its length
            // check, so it is accepted again.
            LastUpdateMessage = _lastUpdateMessage;
            WarningsMessage = _warningsMessage;
            Message = _message;

            LastUpdateOtherInfo = _lastUpdateOtherInfo;
            WarningsOtherInfo = _warningsOtherInfo;
            MTag = _tag;
            Descriptor = _descriptor;
            Date = _date;

            LastUpdateLongTag = _lastUpdateLongTag;
            WarningsLongTag = _warningsLongTag;
            LongTag = _longTag;

            LastUpdateShortAddress = _lastUpdateShortAddress;
            WarningsShortAddress = _warningsShortAddress;
            ShortAddress = _shortAddress;

            LastUpdateAssemblyNumber = _lastUpdateAssemblyNumber;
            WarningsAssemblyNumber = _warningsAssemblyNumber;
            AssemblyNumber = _assemblyNumber;

            LastUpdateTransducerInfo = _lastUpdateTransducerInfo;
            WarningsTransducerInfo = _warningsTransducerInfo;
            SerialNumber = _serialNumber;
            LimitSupRange = _limitSupRange;
            LimitInfRange = _limitInfRange;
            MinSpan = _minSpan;
            UnitsRangeLimit = _limitRangeUnits;

            // Revision 6 and above carry a variable count at index 13 and a two-byte modification
            // number. Below that, both views show not-applicable.
            if (HartRevision >= 6)
            {
                MaxVariables = _commandZeroData[13];
                // Most significant byte first, as HART sends it: bytes 0x01, 0x02 at indices 14–15
                // give 258.
                ModifNum = TypeConverter.TwoBytesToInt(_commandZeroData, 14);
            }
            else
            {
                // Only the texts change here; the fields keep whatever they held before.
                mTxtMaxVariables.Text = Resources.GetString(Resource.String.notApplicable);
                mTxtModifNum.Text = Resources.GetString(Resource.String.notApplicable);
            }
        }
        private void SetDateEditor()
        {
            // With input type Null the soft keyboard cannot type into the date box, so a date can
            // only come from the picker.
            mNdtDate.mEdtText.InputType = Android.Text.InputTypes.Null;
            mNdtDate.mEdtText.Click += ShowDatePicker;
            // A click or gaining focus opens the picker. FocusChange also fires when focus is
            // lost, so the IsFocused check keeps that case from opening it.
            mNdtDate.mEdtText.FocusChange += (sender, e) =>
            {
                if (mNdtDate.mEdtText.IsFocused == true)
                    ShowDatePicker();
            };
        }

        protected void UpdateDate(object sender, OnDatePickedEventArgs e)
        {
            // Keeps the picked date for WriteOtherInfo. The text shows day/month/year with no zero
            // padding.
            _dateTime = new DateTime(e.Year, e.Month, e.Day);
            mNdtDate.Text = e.Day.ToString() + "/" + e.Month.ToString() + "/" + e.Year.ToString();
        }
        private void ShowDatePicker()
        {
            // Parameterless form for the focus handler, which has no sender or EventArgs to pass
            // on.
            ShowDatePicker(null, null);
        }
        private void ShowDatePicker(object sender, EventArgs e)
        {
            // A click and a focus change can both fire for one tap, so a picker already found
            // under this tag stops a second one from opening.
            if (FragmentManager.FindFragmentByTag("dateFragment") != null) return;

            var transaction = FragmentManager.BeginTransaction();
            // The picker starts from the current text of the date field.
            var pickerFragment = new Frag_DatePicker(mNdtDate.Text);
            // UpdateDate is attached to each new picker, so the date picked there reaches this
            // fragment.
            pickerFragment.OnDatePicked += UpdateDate;
            pickerFragment.Show(transaction, "dateFragment");
        }
    }
}

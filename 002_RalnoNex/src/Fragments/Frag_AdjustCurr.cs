/*
 * Provides a tab page for working with a HART device's current: fixing it at a chosen value,
 * leaving that fixed mode, reading it back, and trimming its minimum and maximum. OnCreate takes
 * the command interpreter from the hosting ConfigureHART activity and subscribes to that
 * activity's AdjustCurrCommandReceived event, and OnDestroy removes the subscription. Button
 * handlers send commands, each labelled with a tag string. When a response arrives,
 * CommandReceived picks the matching interpreter method by that tag and writes the results through
 * the properties. Each property keeps its value in a field as well as showing it in a view, so
 * PopulateFields can replay the values into a freshly inflated layout.
 */
using System;
using System.Globalization;
using Android.OS;
using Android.Views;
using Android.App;
using Android.Content;
using Android.Support.V4.App;
using Android.Widget;

using Android.Graphics;
using Android.Graphics.Drawables;


using SharpAndroidLogic;
using SharpAndroidLogic.InterpretedResponses;
using SharpAndroidLogic.HARTDevices;

namespace RalnoNex.Fragments
{
    public class Frag_AdjustCurr : Android.Support.V4.App.Fragment
    {
        // mPosition is set in the constructor, you can think of it as a kind of id number
        public int mPosition;
        public CommunicationManager mCommManager;
        public CommandInterpreter mCommandInterpreter;
        /// <summary>
        /// Null means no current has been read or returned yet, and the Current setter then shows
        /// empty text.
        /// </summary>
        private float? _current = null;
        private string _lastUpdateFixCurrent = "";
        private string _warningsFixCurrent = "";
        /// <summary>
        /// Starts at 4, which is the selector's minimum, so sending a fixed current before the
        /// selector is touched sends the lowest value on offer.
        /// </summary>
        private float _newCurrent = 4;
        private string _lastUpdateCurrent = "";
        private string _warningsCurrent = "";
        private string _lastUpdateTrimCurrent = "";
        private string _warningsTrimCurrent = "";

        /// <summary>
        /// These change only through the TrimMax and TrimMin setters; the trim click handlers parse
        /// the edit text directly and do not read these fields.
        /// </summary>
        private string _trimMax = "";
        private string _trimMin = "";


        // View Fields

        private LinearLayout mLylAdjCurr;


        private TextView mTxtLastUpdateFixCurrent;
        private TextView mTxtWarningsFixCurrent;


        private NumberSelector mNbsNewCurrent;

        private Button mBtnFixCurrent;
        private Button mBtnExitFixCurrent;


        private RefreshButton mBtnRefreshCurrent;
        private TextView mTxtLastUpdateCurrent;
        private TextView mTxtWarningsCurrent;
        private TextView mTxtCurrent;

        private TextView mTxtLastUpdateTrimCurrent;
        private TextView mTxtWarningsTrimCurrent;

        private NotifyingEditText mNdtTrimMax;

        private NotifyingEditText mNdtTrimMin;

        private Button mBtnTrimMax;
        private Button mBtnTrimMin;

        /// <summary>
        /// Like the other string properties here, the setter writes the backing field and the bound
        /// text view, so it may only run after RegisterViews has found the views.
        /// </summary>
        public string LastUpdateFixCurrent
        {
            get
            {
                return _lastUpdateFixCurrent;
            }
            set
            {
                _lastUpdateFixCurrent = value;
                mTxtLastUpdateFixCurrent.Text = value;
            }
        }

        public string WarningsFixCurrent
        {
            get
            {
                return _warningsFixCurrent;
            }
            set
            {
                _warningsFixCurrent = value;
                mTxtWarningsFixCurrent.Text = value;
            }
        }

        /// <summary>
        /// Unlike the other properties, this one has no view behind it: the selector's ValueChanged
        /// handler pushes values in, and PopulateFields pushes the stored value back to the
        /// selector.
        /// </summary>
        public float NewCurrent
        {
            get
            {
                return _newCurrent;
            }
            set
            {
                _newCurrent = value;
            }
        }

        public string LastUpdateCurrent
        {
            get
            {
                return _lastUpdateCurrent;
            }
            set
            {
                _lastUpdateCurrent = value;
                mTxtLastUpdateCurrent.Text = value;
            }
        }

        public string WarningsCurrent
        {
            get
            {
                return _warningsCurrent;
            }
            set
            {
                _warningsCurrent = value;
                mTxtWarningsCurrent.Text = value;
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
                // Formatting uses the invariant culture, so the decimal point does not depend on
                // the device locale; for example, 12.5 shows as "12.5000".
                mTxtCurrent.Text = value == null ? "" : value.Value.ToString("0.0000", CultureInfo.InvariantCulture);
            }
        }

        public string LastUpdateTrimCurrent
        {
            get
            {
                return _lastUpdateTrimCurrent;
            }
            set
            {
                _lastUpdateTrimCurrent = value;
                mTxtLastUpdateTrimCurrent.Text = value;
            }
        }

        public string WarningsTrimCurrent
        {
            get
            {
                return _warningsTrimCurrent;
            }
            set
            {
                _warningsTrimCurrent = value;
                mTxtWarningsTrimCurrent.Text = value;
            }
        }

        public string TrimMax
        {
            get
            {
                return _trimMax;
            }
            set
            {
                _trimMax = value;
                mNdtTrimMax.Text = value;
            }
        }

        public string TrimMin
        {
            get
            {
                return _trimMin;
            }
            set
            {
                _trimMin = value;
                mNdtTrimMin.Text = value;
            }
        }

        /// <summary>
        /// For the platform, which recreates a fragment through a parameterless constructor.
        /// </summary>
        public Frag_AdjustCurr()
        {
        }

        /// <summary>
        /// The position is this fragment's tab index, as passed in by the caller.
        /// </summary>
        public Frag_AdjustCurr(int position)
        {
            mPosition = position;
        }


        /// <summary>
        /// Assumes the host activity is a ConfigureHART. Command responses for this page arrive
        /// only through its AdjustCurrCommandReceived event, which is hooked up here.
        /// </summary>
        public override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            mCommManager = ((SharpApplication)Activity.Application).mCommunicationManager;
            mCommandInterpreter = ((ConfigureHART)Activity).mCommandInterpreter;
            ((ConfigureHART)Activity).AdjustCurrCommandReceived += CommandReceived;
            ((ConfigureHART)Activity).TabChanged += OnTabChanged;
        }

        public override void OnDestroy()
        {
            // The activity's events outlive this fragment, so its handlers come off them here.
            ((ConfigureHART)Activity).AdjustCurrCommandReceived -= CommandReceived;
            ((ConfigureHART)Activity).TabChanged -= OnTabChanged;
            base.OnDestroy();
        }

        private void OnTabChanged(int currentPosition, int newPosition)
        {
        }

        /// <summary>
        /// The tag on a response is the string that was passed when the command was sent, so each
        /// case label must match a tag used in RegisterButtonClicks exactly; responses with any
        /// other tag are ignored.
        /// </summary>
        private void CommandReceived(DataField commandResponse)
        {
            // The backslashes make the colons and slashes literal rather than culture separators,
            // giving hours:minutes:seconds, two spaces, then day/month/two-digit year.
            string update = DateTime.Now.ToString(@"HH\:mm\:ss  dd\/MM\/yy");

            switch (commandResponse.Tag)
            {
                case "ADJUST CURRENT - CURRENT FIX - WRITE":
                    // A fix response also carries a current value, so it updates both the fix
                    // panel and the current reading panel.
                    var fixResponse = mCommandInterpreter.InterpretFixExitCurrent(commandResponse);
                    WarningsFixCurrent = fixResponse.ResponseCode;
                    LastUpdateFixCurrent = update;
                    LastUpdateCurrent = update;
                    Current = fixResponse.Response;
                    break;
                case "ADJUST CURRENT - CURRENT EXIT - WRITE":
                    // Leaving fixed mode uses the same interpreter as fixing, but it updates only
                    // the fix panel and leaves the shown current as it was.
                    var exitResponse = mCommandInterpreter.InterpretFixExitCurrent(commandResponse);
                    WarningsFixCurrent = exitResponse.ResponseCode;
                    LastUpdateFixCurrent = update;
                    break;
                case "MONITORING & ADJUST CURRENT - CURRENT - READ":
                    var readResponse = mCommandInterpreter.InterpretReadCurrent(commandResponse);
                    // This stops the animation that the refresh button's click handler started
                    // when it sent the read.
                    mBtnRefreshCurrent.StopRefresh();
                    WarningsCurrent = readResponse.ResponseCode;
                    LastUpdateCurrent = update;
                    Current = readResponse.Current;
                    break;
                case "ADJUST CURRENT - CURRENT TRIM MIN - WRITE":
                    var interpretedResponseMin = mCommandInterpreter.InterpretTrimCurrentZero(commandResponse);
                    WarningsTrimCurrent = interpretedResponseMin.ResponseCode;
                    LastUpdateTrimCurrent = update;
                    break;
                case "ADJUST CURRENT - CURRENT TRIM MAX - WRITE":
                    var interpretedResponseMax = mCommandInterpreter.InterpretTrimCurrentGain(commandResponse);
                    WarningsTrimCurrent = interpretedResponseMax.ResponseCode;
                    LastUpdateTrimCurrent = update;
                    break;
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.fragment_adjust_current, container, false);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // RegisterViews has to run first, because every later step here and every property
            // setter touches the views it binds.
            RegisterViews();
            RegisterButtonClicks();
            SetCurrentNumberSelector();
            // Tapping the page background hides the soft keyboard, using the activity's handler.
            mLylAdjCurr.Click += ((ConfigureHART)Activity).HideKeyboard;

            // PopulateFields runs last so it can restore stored values into views that are bound
            // and set up, including the selector's range.
            PopulateFields();
        }

        /// <summary>
        /// Views are looked up by id through the activity's view tree.
        /// </summary>
        private void RegisterViews()
        {
            mLylAdjCurr              = Activity.FindViewById<LinearLayout>(Resource.Id.lylAdjCurr);
            mTxtLastUpdateFixCurrent = Activity.FindViewById<TextView>(Resource.Id.txtLastUpdateFixCurrent);
            mTxtWarningsFixCurrent   = Activity.FindViewById<TextView>(Resource.Id.txtWarningsFixCurrent);
            mNbsNewCurrent           = Activity.FindViewById<NumberSelector>(Resource.Id.nbsNewCurrent);
            mBtnFixCurrent           = Activity.FindViewById<Button>(Resource.Id.btnFixCurrent);
            mBtnExitFixCurrent       = Activity.FindViewById<Button>(Resource.Id.btnExitFixCurrent);
            mBtnRefreshCurrent       = Activity.FindViewById<RefreshButton>(Resource.Id.btnRefreshCurrent);
            mTxtLastUpdateCurrent    = Activity.FindViewById<TextView>(Resource.Id.txtLastUpdateCurrent);
            mTxtWarningsCurrent      = Activity.FindViewById<TextView>(Resource.Id.txtWarningsCurrent);
            mTxtCurrent              = Activity.FindViewById<TextView>(Resource.Id.txtCurrent);
            mTxtLastUpdateTrimCurrent = Activity.FindViewById<TextView>(Resource.Id.txtLastUpdateTrimCurrent);
            mTxtWarningsTrimCurrent = Activity.FindViewById<TextView>(Resource.Id.txtWarningsTrimCurrent);

            mNdtTrimMax = Activity.FindViewById<NotifyingEditText>(Resource.Id.ndtTrimMax);
            mBtnTrimMax = Activity.FindViewById<Button>(Resource.Id.btnTrimMax);

            mNdtTrimMin = Activity.FindViewById<NotifyingEditText>(Resource.Id.ndtTrimMin);
            mBtnTrimMin = Activity.FindViewById<Button>(Resource.Id.btnTrimMin);
        }

        private void RegisterButtonClicks()
        {
            // The handler reads NewCurrent when the button is clicked, so it sends whatever value
            // the selector last reported.
            mBtnFixCurrent.Click += (object sender, EventArgs e) => mCommandInterpreter.FixExitCurrent(NewCurrent, "ADJUST CURRENT - CURRENT FIX - WRITE");
            // Leaving fixed mode goes through the same FixExitCurrent call with a value of 0. The
            // tag is what separates its response from a fix response.
            mBtnExitFixCurrent.Click += (object sender, EventArgs e) => mCommandInterpreter.FixExitCurrent(0, "ADJUST CURRENT - CURRENT EXIT - WRITE"); ;

            // Sends a read and starts the button's refresh animation, which CommandReceived stops
            // when the response with this tag comes back.
            mBtnRefreshCurrent.Click += (object sender, EventArgs e) =>
            {
                mCommandInterpreter.ReadCurrent("MONITORING & ADJUST CURRENT - CURRENT - READ");
                mBtnRefreshCurrent.Refresh();
            };

            mBtnTrimMin.Click += (sender, e) =>
            {

                // If the text does not parse, the field shows an error and nothing is sent.
                // Otherwise the error is cleared before the command goes out.
                if (!StringParser.ParseToFloatSubstituteComma(mNdtTrimMin.Text, out float newValue))
                {
                    mNdtTrimMin.SetError(GetString(Resource.String.error_invalid_number));
                    return;
                }

                mNdtTrimMin.ClearError();

                // Trim min is sent through TrimCurrentZero and trim max through TrimCurrentGain.
                // Their responses are routed back by these tags to the matching cases in
                // CommandReceived.
                mCommandInterpreter.TrimCurrentZero(newValue, "ADJUST CURRENT - CURRENT TRIM MIN - WRITE");

                ((ConfigureHART)Activity).CommandSentToast.Show();

            };

            mBtnTrimMax.Click += (sender, e) =>
            {

                if (!StringParser.ParseToFloatSubstituteComma(mNdtTrimMax.Text, out float newValue))
                {
                    mNdtTrimMax.SetError(GetString(Resource.String.error_invalid_number));
                    return;
                }

                mNdtTrimMax.ClearError();

                mCommandInterpreter.TrimCurrentGain(newValue, "ADJUST CURRENT - CURRENT TRIM MAX - WRITE");

                ((ConfigureHART)Activity).CommandSentToast.Show();

            };
        }

        /// <summary>
        /// The range is 4.0 to 20.0 in steps of 0.5, which gives (20 − 4) / 0.5 + 1 = 33 selectable
        /// values.
        /// </summary>
        private void SetCurrentNumberSelector()
        {
            mNbsNewCurrent.MinValue = 4.0f;
            mNbsNewCurrent.MaxValue = 20.0f;
            mNbsNewCurrent.Increment = 0.5f;
            mNbsNewCurrent.ValueType = ValueType.FLOAT;
            mNbsNewCurrent.ValueChanged += (object sender, EventArgs e) =>
            {
                // Keeps NewCurrent in step with the selector, so the fix button sends the value
                // shown on screen.
                NewCurrent = mNbsNewCurrent.Value;
            };
        }

        /// <summary>
        /// Each assignment goes through a property setter that writes the field's own value back
        /// into the new view; the selector is set directly because NewCurrent has no view behind
        /// it.
        /// </summary>
        private void PopulateFields()
        {
            LastUpdateFixCurrent = _lastUpdateFixCurrent;
            WarningsFixCurrent = _warningsFixCurrent;
            mNbsNewCurrent.Value = _newCurrent;
            LastUpdateCurrent = _lastUpdateCurrent;
            WarningsCurrent = _warningsCurrent;
            Current = _current;
            LastUpdateTrimCurrent = _lastUpdateTrimCurrent;
            WarningsTrimCurrent = _warningsTrimCurrent;
        }

    }
}

/*
 * Shows and edits the display settings of three device screens for an RP2000Gen2 device. OnCreate
 * takes the communication objects from the application and the ConfigureHART activity, and
 * subscribes to that activity's command event. OnViewCreated builds the views, checks the device
 * type and wires the buttons. Refresh and send ask the device to read or write its settings under
 * fixed tags. CommandReceived matches those tags when the response arrives, stamps the time and
 * status, and applies each returned screen through SetScreenSettings, which also stores it in
 * _screensConfigs so that PopulateFields can replay it onto a rebuilt view.
 */
using System;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using SharpAndroidLogic;
using SharpAndroidLogic.InterpretedResponses;
using Android.Support.V4.App;
using Button = Android.Widget.Button;
using View = Android.Views.View;
using Android.App;
using SharpAndroidLogic.HARTDevices;
using Enumerable = System.Linq.Enumerable;


namespace RalnoNex.Fragments
{
    public class Frag_DisplaySPT : Android.Support.V4.App.Fragment
    {
        private const string TAG = "++ FRAG_DISPLAY_SPT ++";

        public int mPosition;
        public CommunicationManager mCommManager;
        public SharpAndroidLogic.CommandInterpreter mCommandInterpreter;
        public RP2000Gen2 mRPGen2Device;

        /// <summary>
        /// Backing text for the last-update and status labels, kept apart from the views so that
        /// PopulateFields can restore it onto a rebuilt view.
        /// </summary>
        string _lastUpdateDisplayOpts = "";
        string _warningsDisplayOpts = "";
        /// <summary>
        /// Last known settings of screens 0, 1 and 2, one slot per index. Each slot starts as a
        /// ScreenSettings built from the index alone and is overwritten by SetScreenSettings on
        /// each read response.
        /// </summary>
        ScreenSettings[] _screensConfigs = { new ScreenSettings(0), new ScreenSettings(1), new ScreenSettings(2) };

        LinearLayout mLylDisplaySPT;
        RefreshButton mBtnRefreshDisplayOpts;
        TextView mTxtLastUpdateDisplayOpts;
        TextView mTxtWarningsDisplayOpts;
        LinearLayout mLylScreenDisplayer;
        Button mBtnModifyDisplayOpts;
        LinearLayout mLylScreenEditor;
        CollapsableLayout mLyrModifyDisplayOpts;
        Button mBtnSendDisplayOpts;
        Button mBtnCancelDisplayOpts;

        /// <summary>
        /// The setter writes both the field and its label, so RegisterViews must have found the
        /// label first; the same holds for WarningsDisplayOpts.
        /// </summary>
        public string LastUpdateDisplayOpts
        {
            get { return _lastUpdateDisplayOpts; }
            set
            {
                _lastUpdateDisplayOpts = value;
                mTxtLastUpdateDisplayOpts.Text = value;
            }
        }

        public string WarningsDisplayOpts
        {
            get { return _warningsDisplayOpts; }
            set
            {
                _warningsDisplayOpts = value;
                mTxtWarningsDisplayOpts.Text = value;
            }
        }

        /// <summary>
        /// For the platform, which recreates a fragment through a parameterless constructor.
        /// </summary>
        public Frag_DisplaySPT()
        {
        }

        /// <summary>
        /// The position is this fragment's tab index, as passed in by the caller.
        /// </summary>
        public Frag_DisplaySPT(int position)
        {
            mPosition = position;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // These casts throw if the application is not a SharpApplication or the host activity
            // is not a ConfigureHART. This runs before OnViewCreated, which reads
            // mCommandInterpreter.
            mCommManager = ((SharpApplication)Activity.Application).mCommunicationManager;
            mCommandInterpreter = ((ConfigureHART)Activity).mCommandInterpreter;
            ((ConfigureHART)Activity).DisplaySPTCommandReceived += CommandReceived;
            ((ConfigureHART)Activity).TabChanged += OnTabChanged;
        }

        public override void OnDestroy()
        {
            // The activity's events outlive this fragment, so its handlers come off them here.
            ((ConfigureHART)Activity).DisplaySPTCommandReceived -= CommandReceived;
            ((ConfigureHART)Activity).TabChanged -= OnTabChanged;
            base.OnDestroy();
        }

        private void OnTabChanged(int currentPosition, int newPosition)
        {
            //Do nothing yet
        }

        /// <summary>
        /// Called by the activity for DisplaySPT responses. Only the two display-option tags are
        /// handled; any other tag returns before the time or the labels change.
        /// </summary>
        private void CommandReceived(DataField commandResponse)
        {
            string strDateAndTime;
            {
                // The backslashes make ':' and '/' literal, so the stamp reads
                // hours:minutes:seconds, two spaces, then day/month/two-digit year, whatever the
                // culture's separators are.
                var now = DateTime.Now;
                strDateAndTime = now.ToString(@"HH\:mm\:ss  dd\/MM\/yy");
            }

            switch (commandResponse.Tag)
            {
                // These tags must equal the strings passed to ReadDisplaySettings and
                // WriteDisplaySettings in RegisterButtonClicks. Only the read stops the refresh
                // button's animation, which the refresh click started.
                case ("DISPLAY SPT - OPTIONS - READ"):

                    mBtnRefreshDisplayOpts.StopRefresh();
                    break;

                case ("DISPLAY SPT - OPTIONS - WRITE"):
                    break;

                //Default Case: Not a display options response
                default:
                    return;
            }

            // Both tags reach this point. The interpreted response supplies the status text and a
            // collection of screen settings, and each setting goes through ReadScreenSettings so
            // that one failing entry is logged without stopping the rest.
            var response = mRPGen2Device?.InterpretScreenSettings(commandResponse);
            WarningsDisplayOpts = response.ResponseCode;
            LastUpdateDisplayOpts = strDateAndTime;

            foreach (var setting in response.ScreenSettingsCollection)
                ReadScreenSettings(setting);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.frag_dev_display_spt, container, false);
        }

        public override void OnViewCreated(Android.Views.View view, Android.OS.Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // Views are looked up first because the device check hides mLylDisplaySPT and
            // PopulateFields writes to the labels and displayers.
            RegisterViews();

            //Show the layout only if we have the correct device
            if (mCommandInterpreter.Device is RP2000Gen2)
                mRPGen2Device = mCommandInterpreter.Device as RP2000Gen2;
            else
                mLylDisplaySPT.Visibility = ViewStates.Invisible;

            // With a device other than RP2000Gen2, mRPGen2Device stays null and the refresh and
            // send handlers skip their device calls through ?. An Invisible layout still keeps its
            // space.
            RegisterButtonClicks();
            PopulateFields();

            //Hide keyboard when clicking outside EditText
            mLylDisplaySPT.Click += ((ConfigureHART)Activity).HideKeyboard;
        }

        void RegisterViews()
        {
            mLylDisplaySPT = Activity.FindViewById<LinearLayout>(Resource.Id.LylDisplaySPT);

            mLylScreenDisplayer = Activity.FindViewById<LinearLayout>(Resource.Id.LylScreensDisplayer);
            // Three displayers, and below them three editors, are added in index order, so child i
            // matches screen index i for GetDisplayerAt, GetEditorAt and the three slots of
            // _screensConfigs.
            for (int i = 0; i < 3; i++)
            {
                var displayer = new ScreenDisplayer(Context, i);
                var layoutParams = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                mLylScreenDisplayer.AddView(displayer, layoutParams);
            }

            mLylScreenEditor = Activity.FindViewById<LinearLayout>(Resource.Id.LylScreensEditor);
            for (int i = 0; i < 3; i++)
            {
                var editor = new ScreenEditor(Context, i);
                var layoutParams = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                mLylScreenEditor.AddView(editor, layoutParams);
            }


            mBtnRefreshDisplayOpts = Activity.FindViewById<RefreshButton>(Resource.Id.BtnRefreshSPTDisplayOps);
            mTxtLastUpdateDisplayOpts = Activity.FindViewById<TextView>(Resource.Id.TxtDisplayOptsLastUpdate);
            mTxtWarningsDisplayOpts = Activity.FindViewById<TextView>(Resource.Id.TxtDevDisplayOptsStatus);
            mBtnModifyDisplayOpts = Activity.FindViewById<Button>(Resource.Id.BtnModifyDisplayOpts);
            mLyrModifyDisplayOpts = Activity.FindViewById<CollapsableLayout>(Resource.Id.LylModifyDispOpts);
            mBtnSendDisplayOpts = Activity.FindViewById<Button>(Resource.Id.BtnSendDisplayOpts);
            mBtnCancelDisplayOpts = Activity.FindViewById<Button>(Resource.Id.BtnCancelDisplayOpts);

            mLyrModifyDisplayOpts.Visibility = ViewStates.Gone;
        }

        void RegisterButtonClicks()
        {
            //REFRESH
            mBtnRefreshDisplayOpts.Click += (sender, e) =>
            {
                // The response comes back later through CommandReceived, which stops the spinner
                // started on the next line.
                mRPGen2Device?.ReadDisplaySettings("DISPLAY SPT - OPTIONS - READ");
                mBtnRefreshDisplayOpts.Refresh();
            };

            //OPEN EDIT
            mBtnModifyDisplayOpts.Click += mLyrModifyDisplayOpts.Toggle;

            //SEND EDIT
            mBtnSendDisplayOpts.Click += (sender, e) =>
            {
                //Get data from editors
                var screensInfo = new ScreenSettings[mLylScreenEditor.ChildCount];
                // Builds one ScreenSettings per editor, using the loop index as the screen index.
                // If any child is not a ScreenEditor, the handler returns, nothing is written and
                // the panel stays as it is.
                for (byte i = 0; i < mLylScreenEditor.ChildCount; i++)
                {
                    var editor = GetEditorAt(i);

                    if (editor == null)
                        return;

                    var mode = editor.ScreenMode;
                    var variable = editor.ScreenVariableCode;
                    var precision = editor.ScreenPrecision;

                    screensInfo[i] = new ScreenSettings(i, mode, variable, precision);
                }

                // Toggling after the write closes the panel that the modify button opened. The
                // written values appear on the displayers only once the write response is
                // interpreted.
                mRPGen2Device?.WriteDisplaySettings(screensInfo, "DISPLAY SPT - OPTIONS - WRITE");
                mLyrModifyDisplayOpts.Toggle();
            };

            //CANCEL EDIT
            mBtnCancelDisplayOpts.Click += (sender, e) =>
            {
                mLyrModifyDisplayOpts.Toggle();
            };
        }

        void PopulateFields()
        {
            // Assigning each field to itself goes through the setters, which copies the stored
            // text onto the labels found by RegisterViews.
            LastUpdateDisplayOpts = _lastUpdateDisplayOpts;
            WarningsDisplayOpts = _warningsDisplayOpts;
            for (int i = 0; i < _screensConfigs.Length; i++)
                ReadScreenSettings(_screensConfigs[i]);
        }

        #region --- HELPER METHODS ---
        ScreenDisplayer GetDisplayerAt(int? index)
        {
            if (index == null)
                return null;

            return mLylScreenDisplayer?.GetChildAt(index.Value) as ScreenDisplayer;
        }

        ScreenEditor GetEditorAt(int? index)
        {
            if (index == null)
                return null;

            return mLylScreenEditor?.GetChildAt(index.Value) as ScreenEditor;
        }

        /// <summary>
        /// Catches any exception from SetScreenSettings, such as an index with no matching
        /// displayer, and logs it instead of passing it to the caller.
        /// </summary>
        void ReadScreenSettings(ScreenSettings screenSettings)
        {
            try
            {
                SetScreenSettings(screenSettings);
            }
            catch
            {
                Log.Debug(TAG, "COULD NOT READ SCREEN SETTINGS!");
            }
        }

        public void SetScreenSettings(ScreenSettings screenSettings)
        {
            if (screenSettings.ScreenIndex == null)
                return;

            var screenDisplayer = GetDisplayerAt(screenSettings.ScreenIndex);
            screenDisplayer.ScreenModeCode = screenSettings.ScreenMode;
            screenDisplayer.ScreenVariableCode = screenSettings.ScreenVariable;
            screenDisplayer.ScreenPrecision = screenSettings.ScreenPrecision;

            // The settings are stored only after the displayer is updated, so an entry whose
            // displayer update threw is not kept.
            _screensConfigs[screenSettings.ScreenIndex.Value] = screenSettings;
        }
        #endregion
    }
}

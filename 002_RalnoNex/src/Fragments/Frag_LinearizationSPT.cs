/*
 * Shows and edits an RP2000Gen2 device's linearization setup: a mode, a number of points, and up
 * to five x/y points labelled in mbar. Buttons send read or write requests through the device
 * object, and each request carries a tag string. The hosting ConfigureHART activity later raises
 * LinearizationSPTCommandReceived with the reply. CommandReceived matches that same tag and fills
 * either the options views or the points views. Every shown value is also kept in a backing field,
 * so PopulateFields can refill the views after they are inflated again. OnCreate must run before
 * OnViewCreated, because the latter reads mCommandInterpreter.
 */
using Android.Content;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Service.Carrier;
using Android.Views;
using Android.Widget;
using System;
using System.Diagnostics.Tracing;
using System.Globalization;
using System.Linq;
using System.Runtime.ConstrainedExecution;

using AlertDialog = Android.App.AlertDialog;
using AndroidResource = Android.Resource;
using Log = Android.Util.Log;
using Fragment = Android.Support.V4.App.Fragment;

using SharpAndroidLogic;
using SharpAndroidLogic.InterpretedResponses;
using SharpAndroidLogic.HARTDevices;

namespace RalnoNex.Fragments
{
    public class Frag_LinearizationSPT : Fragment
    {
        #region Private Members
        /// <summary>
        /// Tag for the debug log lines written when a received point cannot be shown or stored.
        /// </summary>
        private const string TAG = "++ FRAG_LINEARIZATION_SPT ++";

        /// <summary>
        /// Tab position given by the constructor. It stays 0 when the platform uses the
        /// parameterless constructor.
        /// </summary>
        public int mPosition;
        public CommunicationManager mCommManager;
        public CommandInterpreter mCommandInterpreter;
        /// <summary>
        /// Set in OnViewCreated only when the interpreter's device is an RP2000Gen2. The
        /// null-conditional calls on it send nothing while it is null.
        /// </summary>
        public RP2000Gen2 mRPGen2Device;

        /// <summary>
        /// Unit label given to every PointDisplayer and PointEditor built in RegisterViews.
        /// </summary>
        const string UNIT = "mbar";

        /// <summary>
        /// Backing fields outlive the views, so PopulateFields can push them into a newly inflated
        /// layout.
        /// </summary>
        private string _linearizationMode;
        private byte? _numPoints;

        /// <summary>
        /// Each Opts/Points pair holds the time of the last reply and its response code text for
        /// that section.
        /// </summary>
        private string _lastUpdateLinearizationOpts = "";
        private string _warningsLinearizationOpts = "";

        private string _lastUpdateLinearizationPoints = "";
        private string _warningsLinearizationPoints = "";

        /// <summary>
        /// Row i is point index i (0-4). Column 0 holds x and column 1 holds y, and null means no
        /// value has been received yet. SetPoint writes it and PopulateFields copies it back into
        /// the displayers.
        /// </summary>
        public float?[,] _points = new float?[5, 2];

        /// <summary>
        /// Adapters are kept so the send handler can turn spinner positions back into the values
        /// they list.
        /// </summary>
        private ByteStringAdapter _adapterMode;
        private SequentialIntArrayAdapter _adapterNumPoints;
        #endregion

        #region Private Properties



        #endregion

        #region Private Components

        private LinearLayout mLylLinearizationSPT;
        private RefreshButton mBtnRefreshLinearizationOpts;
        private TextView mTxtLastUpdateLinearizationOpts;
        private TextView mTxtWarningsLinearizationOpts;

        private TextView mTxtLinearizationMode;
        private TextView mTxtLinearizationNumberPoints;
        private Button mBtnModifyLinearizationOpts;
        private CollapsableLayout mLyrModifyLinearizationOpts;
        private Spinner mSpnLinearizationMode;
        private Spinner mSpnLinearizationNumberPoints;
        private Button mBtnSendLinearizationOpts;
        private Button mBtnCancelLinearizationOpts;

        private RefreshButton mBtnRefreshLinearizationPoints;
        private TextView mTxtLastUpdateLinearizationPoints;
        private TextView mTxtWarningsLinearizationPoints;
        private LinearLayout mLylPointDisplayer;
        private Button mBtnModifyLinearizationPoints;
        private LinearLayout mLylPointEditor;
        private CollapsableLayout mLyrModifyLinearizationPoints;
        private Button mBtnSendLinearizationPoints;
        private Button mBtnCancelLinearizationPoints;

        #endregion

        #region Public Properties

        /// <summary>
        /// Each setter stores the value and writes it to its TextView. Setting one before
        /// RegisterViews has found that view throws NullReferenceException, while the getters work
        /// at any time.
        /// </summary>
        public string LastUpdateLinearizationOpts
        {
            get => _lastUpdateLinearizationOpts;
            set
            {
                _lastUpdateLinearizationOpts = value;
                mTxtLastUpdateLinearizationOpts.Text = value;
            }
        }
        public string WarningsLinearizationOpts
        {
            get => _warningsLinearizationOpts;
            set
            {
                _warningsLinearizationOpts = value;
                mTxtWarningsLinearizationOpts.Text = value;
            }
        }

        public string Mode
        {
            get => _linearizationMode; set
            {
                _linearizationMode = value;
                mTxtLinearizationMode.Text = value;
            }
        }
        /// <summary>
        /// Null shows as empty text, so an unread count leaves the field blank. Otherwise the
        /// number is shown, e.g. 3 shows "3".
        /// </summary>
        public byte? NumPoints
        {
            get => _numPoints; set
            {
                _numPoints = value;
                mTxtLinearizationNumberPoints.Text = value == null ? "" : value.ToString();
            }
        }
        public string LastUpdateLinearizationPoints
        {
            get => _lastUpdateLinearizationPoints;
            set
            {
                _lastUpdateLinearizationPoints = value;
                mTxtLastUpdateLinearizationPoints.Text = value;
            }
        }
        public string WarningsLinearizationPoints
        {
            get => _warningsLinearizationPoints;
            set
            {
                _warningsLinearizationPoints = value;
                mTxtWarningsLinearizationPoints.Text = value;
            }
        }


        #endregion

        #region Public Methods

        /// <summary>
        /// For the platform, which recreates a fragment through a parameterless constructor.
        /// </summary>
        public Frag_LinearizationSPT()
        {
        }

        public Frag_LinearizationSPT(int position) => mPosition = position;

        #endregion

        #region Overridden Methods
        /// <summary>
        /// Both casts require the hosting activity to be a ConfigureHART inside a SharpApplication.
        /// The two handlers added here are removed in OnDestroy.
        /// </summary>
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            mCommManager = ((SharpApplication)Activity.Application).mCommunicationManager;
            mCommandInterpreter = ((ConfigureHART)Activity).mCommandInterpreter;

            ((ConfigureHART)Activity).LinearizationSPTCommandReceived += CommandReceived;
            ((ConfigureHART)Activity).TabChanged += OnTabChanged;

        }

        public override void OnDestroy()
        {
            // The activity's events outlive this fragment, so its handlers come off them here.
            ((ConfigureHART)Activity).LinearizationSPTCommandReceived -= CommandReceived;
            ((ConfigureHART)Activity).TabChanged -= OnTabChanged;
            base.OnDestroy();
        }

        /// <summary>
        /// Subscribed to TabChanged, but switching tabs has no effect on this one.
        /// </summary>
        private void OnTabChanged(int currentPosition, int newPosition)
        {

        }

        /// <summary>
        /// Runs for each reply the activity routes to this tab. The backslashes in the format make
        /// ':' and '/' literal, so the stamp is always hour:minute:second, two spaces, then
        /// day/month/two-digit year, whatever the culture's separators are.
        /// </summary>
        private void CommandReceived(DataField commandResponse)
        {
            var timeStamp = DateTime.Now.ToString("HH\\:mm\\:ss  dd\\/MM\\/yy");
            // Read and write replies share one path. Only a read stops the refresh animation,
            // because only the refresh buttons start it.
            switch (commandResponse.Tag)
            {
                case ("LINEARIZATION SPT - OPTIONS - READ"):
                case ("LINEARIZATION SPT - OPTIONS - WRITE"):
                    {
                        if (commandResponse.Tag == "LINEARIZATION SPT - OPTIONS - READ")
                            mBtnRefreshLinearizationOpts.StopRefresh();
                        // The device object decodes the reply into a response code, a mode and a
                        // number of points, and each goes to its property and from there to its
                        // view.
                        var linOpt = mRPGen2Device?.InterpretLinearizationConfiguration(commandResponse);
                        WarningsLinearizationOpts = linOpt.ResponseCode;
                        LastUpdateLinearizationOpts = timeStamp;
                        Mode = linOpt.Mode;
                        NumPoints = linOpt.NumberOfPoints;
                        break;
                    }
                case ("LINEARIZATION SPT - POINTS - READ"):
                case ("LINEARIZATION SPT - POINTS - WRITE"):
                    {
                        if (commandResponse.Tag == "LINEARIZATION SPT - POINTS - READ")
                            mBtnRefreshLinearizationPoints.StopRefresh();
                        var linPt = mRPGen2Device?.InterpretLinearizationPoints(commandResponse);
                        // Each decoded point carries its own index, so ReadPoint can place it in
                        // the matching displayer whatever order the points come in.
                        WarningsLinearizationPoints = linPt.ResponseCode; ;
                        LastUpdateLinearizationPoints = timeStamp;
                        foreach (var point in linPt.Points)
                            ReadPoint(point);
                        break;
                    }
            }
        }
        /// <summary>
        /// Inflated with attachToRoot false because the fragment manager adds the returned view to
        /// the container itself.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.tab_hartconfig_linearizationSPT, container, false);
        }
        /// <summary>
        /// Order matters. RegisterViews must come first, because every later step touches the views
        /// it finds. SetSpinners must precede any send click, because the send handlers index the
        /// adapters.
        /// </summary>
        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            RegisterViews();

            // Any other device hides the whole section with Invisible, which keeps its space in
            // the layout. mRPGen2Device then stays null.
            if (mCommandInterpreter.Device is RP2000Gen2)
            {
                mRPGen2Device = mCommandInterpreter.Device as RP2000Gen2;
            }
            else
                mLylLinearizationSPT.Visibility = ViewStates.Invisible;

            RegisterButtonClicks();
            HideCollapsableLayouts();

            SetSpinners();


            // Restores the values kept from earlier replies into the views just found.
            PopulateFields();

            // Tapping the section background hides the soft keyboard.
            mLylLinearizationSPT.Click += ((ConfigureHART)Activity).HideKeyboard;

        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Register components to variables
        /// </summary>
        private void RegisterViews()
        {
            // Views are looked up on the activity rather than on the fragment's view, so these ids
            // must be unique in the activity's layout.
            mLylLinearizationSPT = Activity.FindViewById<LinearLayout>(Resource.Id.lylLinearizationSPT);

            mLylPointDisplayer = Activity.FindViewById<LinearLayout>(Resource.Id.lylPointDisplayer);

            // GetDisplayerAt and GetEditorAt find these rows by child position. Index i maps to
            // point i only if these five rows are the containers' only children.
            for (int i = 0; i < 5; i++)
            {
                var displayer = new PointDisplayer(Context, i, UNIT);
                var layoutParams = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent);
                mLylPointDisplayer.AddView(displayer, layoutParams);
            }
            mLylPointEditor = Activity.FindViewById<LinearLayout>(Resource.Id.lylPointEditor);

            for (int i = 0; i < 5; i++)
            {
                var editor = new PointEditor(Context, i, UNIT);
                var layoutParams = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent);
                mLylPointEditor.AddView(editor, layoutParams);
            }




            mBtnRefreshLinearizationOpts = Activity.FindViewById<RefreshButton>(Resource.Id.btnRefreshLinearizationOpts);
            mTxtLastUpdateLinearizationOpts = Activity.FindViewById<TextView>(Resource.Id.txtLastUpdateLinearizationOpts);
            mTxtWarningsLinearizationOpts = Activity.FindViewById<TextView>(Resource.Id.txtWarningsLinearizationOpts);


            mTxtLinearizationMode = Activity.FindViewById<TextView>(Resource.Id.txtLinearizationMode);
            mTxtLinearizationNumberPoints = Activity.FindViewById<TextView>(Resource.Id.txtLinearizationNumberPoints);
            mBtnModifyLinearizationOpts = Activity.FindViewById<Button>(Resource.Id.btnModifyLinearizationOpts);
            mLyrModifyLinearizationOpts = Activity.FindViewById<CollapsableLayout>(Resource.Id.lyrModifyLinearizationOpts);
            mSpnLinearizationMode = Activity.FindViewById<Spinner>(Resource.Id.spnLinearizationMode);
            mSpnLinearizationNumberPoints = Activity.FindViewById<Spinner>(Resource.Id.spnLinearizationNumberPoints);
            mBtnSendLinearizationOpts = Activity.FindViewById<Button>(Resource.Id.btnSendLinearizationOpts);
            mBtnCancelLinearizationOpts = Activity.FindViewById<Button>(Resource.Id.btnCancelLinearizationOpts);

            mBtnRefreshLinearizationPoints = Activity.FindViewById<RefreshButton>(Resource.Id.btnRefreshLinearizationPoints);
            mTxtLastUpdateLinearizationPoints = Activity.FindViewById<TextView>(Resource.Id.txtLastUpdateLinearizationPoints);
            mTxtWarningsLinearizationPoints = Activity.FindViewById<TextView>(Resource.Id.txtWarningsLinearizationPoints);

            mBtnModifyLinearizationPoints = Activity.FindViewById<Button>(Resource.Id.btnModifyLinearizationPoints);

            mLyrModifyLinearizationPoints = Activity.FindViewById<CollapsableLayout>(Resource.Id.lyrModifyLinearizationPoints);
            mBtnSendLinearizationPoints = Activity.FindViewById<Button>(Resource.Id.btnSendLinearizationPoints);
            mBtnCancelLinearizationPoints = Activity.FindViewById<Button>(Resource.Id.btnCancelLinearizationPoints);


        }

        /// <summary>
        /// Register Button Click events
        /// </summary>
        private void RegisterButtonClicks()
        {
            // Sends the read and then starts the refresh animation. CommandReceived stops it when
            // the tagged read reply arrives.
            mBtnRefreshLinearizationOpts.Click += (sender, e) =>
            {
                mRPGen2Device?.ReadLinearizationConfiguration("LINEARIZATION SPT - OPTIONS - READ");
                mBtnRefreshLinearizationOpts.Refresh();
            };
            // Modify and Cancel both just open or close the options editor. Cancel resends
            // nothing.
            mBtnModifyLinearizationOpts.Click += mLyrModifyLinearizationOpts.Toggle;
            // The chosen mode and count are read from the adapters built in SetSpinners at the
            // spinners' current positions. The editor closes at once, and the device's answer
            // arrives later under the WRITE tag.
            mBtnSendLinearizationOpts.Click += (sender, e) =>
            {

                var mode = _adapterMode[mSpnLinearizationMode.SelectedItemPosition];
                var numPoints = (byte)_adapterNumPoints[mSpnLinearizationNumberPoints.SelectedItemPosition];

                mRPGen2Device?.WriteLinearizationConfiguration(mode, numPoints, "LINEARIZATION SPT - OPTIONS - WRITE");
                mLyrModifyLinearizationOpts.Toggle();
            };
            mBtnCancelLinearizationOpts.Click += mLyrModifyLinearizationOpts.Toggle;
            mBtnRefreshLinearizationPoints.Click += (sender, e) =>
            {
                mRPGen2Device?.ReadLinearizationPoints("LINEARIZATION SPT - POINTS - READ");
                mBtnRefreshLinearizationPoints.Refresh();
            };
            mBtnModifyLinearizationPoints.Click += mLyrModifyLinearizationPoints.Toggle;
            // Sends one write per editor whose two fields both parse. For example, with editors 0
            // and 2 filled and editor 1 empty, only indexes 0 and 2 are written. The editor then
            // closes even if some inputs were rejected.
            mBtnSendLinearizationPoints.Click += (sender, e) =>
            {
                byte index = 0;
                var count = mLylPointEditor.ChildCount;
                while (index < count)
                {
                    var editor = GetEditorAt(index);
                    if (editor != null && CheckPointInput(editor, out var x, out var y))
                    {
                        mRPGen2Device.WriteLinearizationPoint(index, x, y, "LINEARIZATION SPT - POINTS - WRITE");
                    }

                    index++;
                }

                mLyrModifyLinearizationPoints.Toggle();
            };
            // Empties every editor before collapsing, so the next opening starts blank.
            mBtnCancelLinearizationPoints.Click += (sender, e) =>
            {
                int index = 0;
                var count = mLylPointEditor.ChildCount;
                while (index < count)
                {
                    GetEditorAt(index)?.ClearAll();
                    index++;
                }

                mLyrModifyLinearizationPoints.Toggle();
            };


        }

        /// <summary>
        /// Hide collapsable layouts on start
        /// </summary>
        private void HideCollapsableLayouts()
        {
            // Gone, unlike Invisible, removes the editors from the layout until they are toggled.
            mLyrModifyLinearizationOpts.Visibility = ViewStates.Gone;
            mLyrModifyLinearizationPoints.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Set up spinners
        /// </summary>
        private void SetSpinners()
        {
            // The mode spinner lists the CommonTables.OnOff entries, and the selected entry is
            // what the send handler writes.
            _adapterMode = new ByteStringAdapter(Context, CommonTables.OnOff);
            mSpnLinearizationMode.Adapter = _adapterMode;

            _adapterNumPoints = new SequentialIntArrayAdapter(Context, 2, 5);
            mSpnLinearizationNumberPoints.Adapter = _adapterNumPoints;
        }

        // Fill fields with saved data
        private void PopulateFields()
        {
            LastUpdateLinearizationOpts = _lastUpdateLinearizationOpts;
            WarningsLinearizationOpts = _warningsLinearizationOpts;

            Mode = _linearizationMode;
            NumPoints = _numPoints;

            LastUpdateLinearizationPoints = _lastUpdateLinearizationPoints;
            WarningsLinearizationPoints = _warningsLinearizationPoints;

            int length = _points.GetLength(0);
            for (int i = 0; i < length; i++)
            {
                GetDisplayerAt(i).XPoint = _points[i, 0];
                GetDisplayerAt(i).YPoint = _points[i, 1];
            }

        }

        /// <summary>
        /// Tries to parse inputs for a write operation
        /// </summary>
        /// <param name="pointEditor"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns>true if succeeds</returns>
        private bool CheckPointInput(PointEditor pointEditor, out float x, out float y)
        {
            // Out parameters must be assigned before the early return.
            x = 0;
            y = 0;

            if (!pointEditor.mNdtXPoint.Enabled || !pointEditor.mNdtYPoint.Enabled)
                return false;

            if (StringParser.ParseToFloatSubstituteComma(pointEditor.XPoint, NumberStyles.Any, CultureInfo.InvariantCulture, out x) &&
                StringParser.ParseToFloatSubstituteComma(pointEditor.YPoint, NumberStyles.Any, CultureInfo.InvariantCulture, out y))
            {
                pointEditor.ClearError('x');
                pointEditor.ClearError('y');

                return true;
            }
            // Parses again only to tell which field failed. An empty field gets no error mark.
            if (pointEditor.XPoint != "" && !StringParser.ParseToFloatSubstituteComma(pointEditor.XPoint, NumberStyles.Any, CultureInfo.InvariantCulture, out x))
                pointEditor.SetError('x');

            if (pointEditor.YPoint != "" && !StringParser.ParseToFloatSubstituteComma(pointEditor.YPoint, NumberStyles.Any, CultureInfo.InvariantCulture, out y))
                pointEditor.SetError('y');

            return false;
        }

        /// <summary>
        /// A null index, an index with no child, or a child of another type all give null.
        /// </summary>
        private PointDisplayer GetDisplayerAt(int? index)
        {
            if (index == null) return null;
            return mLylPointDisplayer?.GetChildAt(index.Value) as PointDisplayer;
        }

        private PointEditor GetEditorAt(int? index)
        {
            if (index == null) return null;
            return mLylPointEditor?.GetChildAt(index.Value) as PointEditor;
        }

        /// <summary>
        /// A null or unmatched index gives a null displayer, and the exception SetPoint then raises
        /// is caught here. One bad point is logged and the loop in CommandReceived goes on with the
        /// rest.
        /// </summary>
        private void ReadPoint(NumberedPoint<float?> point)
        {
            try
            {
                var ptDisplayer = GetDisplayerAt(point.Index);
                SetPoint(ptDisplayer, point.XPoint, point.YPoint);


            }
            catch { Log.Debug(TAG, "COULD NOT READ POINT!"); }
        }

        /// <summary>
        /// Updates the displayer first and then row PointIndex of _points. An index of 5 or more
        /// throws after the display has changed, so the view shows the point but _points does not
        /// keep it.
        /// </summary>
        public void SetPoint(PointDisplayer ptDisplayer, float? xPoint, float? yPoint)
        {
            if (ptDisplayer.PointIndex == null) return;

            try
            {
                ptDisplayer.XPoint = xPoint;
                ptDisplayer.YPoint = yPoint;

                _points[ptDisplayer.PointIndex.Value, 0] = xPoint;
                _points[ptDisplayer.PointIndex.Value, 1] = yPoint;

            }
            catch { Log.Debug(TAG, "EXCEPTION - COULD NOT SET POINT!"); }
        }

        #endregion
    }
}

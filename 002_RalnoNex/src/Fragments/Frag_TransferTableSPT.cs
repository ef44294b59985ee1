/*
 * Shows and edits a transfer table of up to 21 X/Y points (in percent) on an RP2000Gen2 device,
 * plus the table's point-count option. OnCreate takes the command interpreter from the hosting
 * ConfigureHART activity and subscribes to its table event. OnViewCreated then finds the views,
 * builds 21 point displayers and 21 editors, wires the buttons and restores cached values. Each
 * button sends a read or write with a tag string, and the reply comes back through
 * CommandReceived, which picks its handling by that same tag. Last-update times, warnings, point
 * count and points are kept in fields so PopulateFields can refill a recreated view.
 */
using System;
using System.Globalization;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;

using SharpAndroidLogic;
using SharpAndroidLogic.HARTDevices;
using SharpAndroidLogic.InterpretedResponses;

namespace RalnoNex.Fragments
{
	public class Frag_TransferTableSPT
		: Fragment
	{
		private const string TAG = "++ FRAG_TRANSFER_TABLE_SPT ++";
		public int mPosition;
		public CommunicationManager mCommManager;
		public CommandInterpreter mCommandInterpreter;
		public RP2000Gen2 mRPGen2Device;

		/// <summary>
		/// Unit label passed to every point displayer and editor.
		/// </summary>
		const String UNIT = "%";
		
		#region LAYOUTS

		private LinearLayout mLylTableSPT;

		private RefreshButton mBtnRefreshTableOpts;
		private TextView mTxtLastUpdateTableOpts;
		private TextView mTxtWarningsTableOpts;
		private Button mBtnModifyTableOpts;
		private CollapsableLayout mLyrModifyTableOpts;
		public String LastUpdateTableOpts {
			get {
				return _lastUpdateTableOpts;
			} set {
				_lastUpdateTableOpts = value;
				mTxtLastUpdateTableOpts.Text = value;
			}
		}
		public String WarningsTableOpts {
			get {
				return _warningsTableOpts;
			} set {
				_warningsTableOpts = value;
				mTxtWarningsTableOpts.Text = value;
			}
		}
		private String _lastUpdateTableOpts = "";
		private String _warningsTableOpts = "";

		private TextView mTxtTableNumberPoints;
		private Spinner mSpnTableNumberPoints;
		private byte? _numPoints;
		public byte? NumPoints {
			get {
				return _numPoints;
			} set {
				_numPoints = value;
				mTxtTableNumberPoints.Text = value == null ? "" : value.Value.ToString();
			}
		}
		private SequentialIntArrayAdapter _adapterNumPoints;
		private Button mBtnSendTableOpts;
		private Button mBtnCancelTableOpts;

		private RefreshButton mBtnRefreshTablePoints;
		private TextView mTxtLastUpdateTablePoints;
		private TextView mTxtWarningsTablePoints;
		private LinearLayout mLylPointDisplayer;
		private Button mBtnModifyTablePoints;
		private LinearLayout mLylPointEditor;
		private CollapsableLayout mLyrModifyTablePoints;
		private Button mBtnSendTablePoints;
		private Button mBtnCancelTablePoints;
		public String LastUpdateTablePoints {
			get {
				return _lastUpdateTablePoints;
			}
			set {
				_lastUpdateTablePoints = value;
				mTxtLastUpdateTablePoints.Text = value;
			}
		}
		public String WarningsTablePoints {
			get {
				return _warningsTablePoints;
			}
			set {
				_warningsTablePoints = value;
				mTxtWarningsTablePoints.Text = value;
			}
		}
		private String _lastUpdateTablePoints = "";
		private String _warningsTablePoints = "";
		/// <summary>
		/// Cache of the points shown: the row is the point index 0–20, column 0 is X and column 1
		/// is Y, and null marks a point not yet read. The row count must match the 21 displayers
		/// built in RegisterViews, since PopulateFields walks every row.
		/// </summary>
		public Single?[,] _points = new Single?[21, 2];

		#endregion LAYOUTS
		#region CONSTRUCTORS

		/// <summary>
		/// For the platform, which recreates a fragment through a parameterless constructor.
		/// </summary>
		public Frag_TransferTableSPT() {
		}

		public Frag_TransferTableSPT(int position) : base() {
			this.mPosition = position;
		}

		#endregion CONSTRUCTORS
		#region FRAGMENT INFLATER METHODS

		public override void OnCreate(Bundle savedInstanceState) {
			base.OnCreate(savedInstanceState);

			this.mCommManager = (Activity.Application as SharpApplication).mCommunicationManager;
			// The hosting activity must be a ConfigureHART, because both its command interpreter
			// and its events below are used by this fragment.
			this.mCommandInterpreter = (ConfigureHART)this.Activity == null ? null : ((ConfigureHART)this.Activity).mCommandInterpreter;

			(this.Activity as ConfigureHART).TableSPTCommandReceived += CommandReceived;
			(this.Activity as ConfigureHART).TabChanged += OnTabChanged;
		}

		public override void OnDestroy() {
			// The activity's events outlive this fragment, so its handlers come off them here.
			(this.Activity as ConfigureHART).TableSPTCommandReceived -= CommandReceived;
			(this.Activity as ConfigureHART).TabChanged -= OnTabChanged;
			base.OnDestroy();
		}

		private void OnTabChanged(int currentPosition, int newPosition) {
		}
		
		private void CommandReceived(DataField commandResponse) {
			String lastUpdate;
			// Time of the reply as hours:minutes:seconds, two spaces, then day/month/two-digit
			// year. The backslashes keep ':' and '/' literal instead of letting the culture choose
			// its separators.
			lastUpdate = DateTime.Now.ToString("HH\\:mm\\:ss  dd\\/MM\\/yy");

			// Tags match the ones passed with each request in RegisterButtonClicks. A read reply
			// first stops its refresh animation and then jumps to the write case, so read and
			// write replies are interpreted the same way.
			switch (commandResponse.Tag) {
				case "TABLE SPT - OPTIONS - READ":
					mBtnRefreshTableOpts.StopRefresh();
					goto case "TABLE SPT - OPTIONS - WRITE";

				case "TABLE SPT - OPTIONS - WRITE":
					GenericResponse<byte?> resultOptions;
					// The interpreted options reply carries a response-code text for the warnings
					// line and the table's point count, which may be null.
					resultOptions = mRPGen2Device?.InterpretTransferTableConfiguration(commandResponse);
					WarningsTableOpts = resultOptions.ResponseCode;
					LastUpdateTableOpts = lastUpdate;
					NumPoints = resultOptions.Response;
					break;

				case "TABLE SPT - POINTS - READ":
					mBtnRefreshTablePoints.StopRefresh();
					goto case "TABLE SPT - POINTS - WRITE";

				case "TABLE SPT - POINTS - WRITE":
					PointResponse resultPoints;
					resultPoints = mRPGen2Device?.InterpretTransferTablePoints(commandResponse);
					WarningsTablePoints = resultPoints.ResponseCode;
					LastUpdateTablePoints = lastUpdate;
					// Each point goes through ReadPoint, which catches failures, so one point that
					// cannot be shown does not stop the rest.
					foreach (var point in resultPoints.Points)
						ReadPoint(point);
					break;
			}
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) {
			return inflater.Inflate(Resource.Layout.frag_transfer_table_spt, container, false);
		}

		public override void OnViewCreated(View view, Bundle savedInstanceState) {
			base.OnViewCreated(view, savedInstanceState);

			// Views must be found before anything below, because the property setters and the
			// click wiring write to them.
			RegisterViews();

			// Only an RP2000Gen2 device has this table. For any other device the whole section is
			// hidden and mRPGen2Device stays null, so the refresh and options handlers, which call
			// it with ?., do nothing.
			if (mCommandInterpreter.Device as RP2000Gen2 != null)
				mRPGen2Device = mCommandInterpreter.Device as RP2000Gen2;
			else
				mLylTableSPT.Visibility = ViewStates.Invisible;

			RegisterButtonClicks();
			SetSpinners();

			// Runs last so the restored values are written into views that now exist.
			PopulateFields();

			//Hide keyboard on left panel click
			mLylTableSPT.Click += (Activity as ConfigureHART).HideKeyboard;
		}

		void RegisterViews() {
			mLylTableSPT = Activity.FindViewById<LinearLayout>(Resource.Id.lyl_table_spt);

			//Points Displayers and Editors instantiation
			mLylPointDisplayer = Activity.FindViewById<LinearLayout>(Resource.Id.lyl_point_displayer);
			// Child i of this layout shows point i, which GetDisplayerAt and SetPoint rely on; the
			// count 21 matches the rows of _points.
			for (int i = 0; i < 21; i++) {
				PointDisplayer displayer = new PointDisplayer(Context, i, UNIT);
				LinearLayout.LayoutParams displayerParams = new LinearLayout.LayoutParams(
					ViewGroup.LayoutParams.MatchParent,
					ViewGroup.LayoutParams.WrapContent);
				mLylPointDisplayer.AddView(displayer, displayerParams);
			}

			mLylPointEditor = Activity.FindViewById<LinearLayout>(Resource.Id.lyl_point_editor);
			// Editors are laid out the same way, with child i editing point i; the send handler
			// uses the child position as the point index it writes.
			for (int i = 0; i < 21; i++) {
				PointEditor editor = new PointEditor(Context, i, UNIT);
				LinearLayout.LayoutParams editorParams = new LinearLayout.LayoutParams(
					ViewGroup.LayoutParams.MatchParent,
					ViewGroup.LayoutParams.WrapContent);
				mLylPointEditor.AddView(editor, editorParams);
			}

			//Table Options
			mBtnRefreshTableOpts = Activity.FindViewById<RefreshButton>(Resource.Id.btn_refresh_table_options);
			mTxtLastUpdateTableOpts = Activity.FindViewById<TextView>(Resource.Id.txt_last_update_table_options);
			mTxtWarningsTableOpts = Activity.FindViewById<TextView>(Resource.Id.txt_warnings_table_options);
			mTxtTableNumberPoints = Activity.FindViewById<TextView>(Resource.Id.txt_table_number_points);
			mBtnModifyTableOpts = Activity.FindViewById<Button>(Resource.Id.btn_modify_table_options);
			mLyrModifyTableOpts = Activity.FindViewById<CollapsableLayout>(Resource.Id.ctl_modify_table_options);
			mSpnTableNumberPoints = Activity.FindViewById<Spinner>(Resource.Id.spn_table_number_points);
			mBtnSendTableOpts = Activity.FindViewById<Button>(Resource.Id.btn_send_table_options);
			mBtnCancelTableOpts = Activity.FindViewById<Button>(Resource.Id.btn_cancel_table_options);

			//Table Points
			mBtnRefreshTablePoints = Activity.FindViewById<RefreshButton>(Resource.Id.btn_refresh_table_points);
			mTxtLastUpdateTablePoints = Activity.FindViewById<TextView>(Resource.Id.txt_last_update_table_points);
			mTxtWarningsTablePoints = Activity.FindViewById<TextView>(Resource.Id.txt_warnings_table_points);
			mBtnModifyTablePoints = Activity.FindViewById<Button>(Resource.Id.btn_modify_table_points);
			mLyrModifyTablePoints = Activity.FindViewById<CollapsableLayout>(Resource.Id.ctl_modify_table_points);
			mBtnSendTablePoints = Activity.FindViewById<Button>(Resource.Id.btn_send_table_points);
			mBtnCancelTablePoints = Activity.FindViewById<Button>(Resource.Id.btn_cancel_table_points);

			//Hide Modify Layouts
			mLyrModifyTableOpts.Visibility = ViewStates.Gone;
			mLyrModifyTablePoints.Visibility = ViewStates.Gone;
		}

		void RegisterButtonClicks() {
			mBtnRefreshTableOpts.Click += (object sender, EventArgs e) => {
				// The tag returns with the reply and routes it to the matching case in
				// CommandReceived, which also stops this animation.
				mRPGen2Device?.ReadTransferTableConfiguration("TABLE SPT - OPTIONS - READ");
				mBtnRefreshTableOpts.Refresh();
			};

			mBtnModifyTableOpts.Click += mLyrModifyTableOpts.Toggle;

			mBtnSendTableOpts.Click += (object sender, EventArgs e) => {
				// Reads the value the adapter holds at the selected spinner position and narrows
				// it to a byte for the write request.
				byte numPoints = (byte)_adapterNumPoints[mSpnTableNumberPoints.SelectedItemPosition];
				mRPGen2Device?.WriteTransferTableConfiguration(numPoints, "TABLE SPT - OPTIONS - WRITE");
				mLyrModifyTableOpts.Toggle();
			};

			mBtnCancelTableOpts.Click += mLyrModifyTableOpts.Toggle;

			mBtnRefreshTablePoints.Click += (object sender, EventArgs e) => {
				mRPGen2Device?.ReadTransferTablePoints("TABLE SPT - POINTS - READ");
				mBtnRefreshTablePoints.Refresh();
			};

			mBtnModifyTablePoints.Click += mLyrModifyTablePoints.Toggle;

			mBtnSendTablePoints.Click += (object sender, EventArgs e) => {
				// Each editor is checked on its own, and only points that pass CheckPointInput are
				// written, one request per point with its position as the index. Invalid or
				// disabled rows are skipped without stopping the loop, and the panel collapses
				// either way.
				for (byte pointIndex = 0; pointIndex < mLylPointEditor.ChildCount; pointIndex++) {
					PointEditor pointEditor = GetEditorAt(pointIndex);
					Single x, y;
					if (pointEditor != null && CheckPointInput(pointEditor, out x, out y)) {
						mRPGen2Device.WriteTransferTablePoint(pointIndex, x, y, "TABLE SPT - POINTS - WRITE");
					}
				}
				mLyrModifyTablePoints.Toggle();
			};

			// Cancelling empties every editor before collapsing, so the next edit starts blank.
			mBtnCancelTablePoints.Click += (object sender, EventArgs e) => {
				for (int i = 0; i < mLylPointEditor.ChildCount; i++) {
					GetEditorAt(i)?.ClearAll();
				}
				mLyrModifyTablePoints.Toggle();
			};
		}

		void SetSpinners() {
			// Fills the point-count spinner from a SequentialIntArrayAdapter built with 2 and 21.
			_adapterNumPoints = new SequentialIntArrayAdapter(Context, 2, 21);
			mSpnTableNumberPoints.Adapter = _adapterNumPoints;
		}

		/// <summary>
		/// Pushes the cached field values back through the property setters, which write them into
		/// the freshly found views; on a first creation these are empty strings and nulls.
		/// </summary>
		void PopulateFields() {
			LastUpdateTableOpts = _lastUpdateTableOpts;
			WarningsTableOpts = _warningsTableOpts;
			NumPoints = _numPoints;
			LastUpdateTablePoints = _lastUpdateTablePoints;
			WarningsTablePoints = _warningsTablePoints;

			// Restores every displayer from the cache; rows never read stay null.
			for (int i = 0; i < _points.GetLength(0); i++) {
				GetDisplayerAt(i).XPoint = _points[i, 0];
				GetDisplayerAt(i).YPoint = _points[i, 1];
			}
		}

		/// <summary>
		/// Returns true with the parsed X and Y only when both editor fields are enabled and both
		/// texts parse under the invariant culture. On failure an error mark goes only on a field
		/// that is non-empty and does not parse: X empty and Y "abc" marks just y, while X "abc"
		/// and Y "2" marks just x. A disabled field returns false with x and y left at 0.
		/// </summary>
		bool CheckPointInput(PointEditor pointEditor, out Single x, out Single y) {
			x = 0;
			y = 0;

			if (!pointEditor.mNdtXPoint.Enabled || !pointEditor.mNdtYPoint.Enabled)
				return false;

			if (StringParser.ParseToFloatSubstituteComma(pointEditor.XPoint, NumberStyles.Any, CultureInfo.InvariantCulture, out x)
				&& StringParser.ParseToFloatSubstituteComma(pointEditor.YPoint, NumberStyles.Any, CultureInfo.InvariantCulture, out y)) {
				pointEditor.ClearError('x');
				pointEditor.ClearError('y');
				return true;
			} else {
				if (pointEditor.XPoint != "" && !StringParser.ParseToFloatSubstituteComma(pointEditor.XPoint, NumberStyles.Any, CultureInfo.InvariantCulture, out x))
					pointEditor.SetError('x');
				if (pointEditor.YPoint != "" && !StringParser.ParseToFloatSubstituteComma(pointEditor.YPoint, NumberStyles.Any, CultureInfo.InvariantCulture, out y))
					pointEditor.SetError('y');
				return false;
			}
		}

		/// <summary>
		/// Returns null for a null index or a missing layout, and also when the child at that
		/// position is absent or is not a PointDisplayer.
		/// </summary>
		PointDisplayer GetDisplayerAt(int? index) {
			if (index != null)
				return mLylPointDisplayer?.GetChildAt(index.Value) as PointDisplayer;
			return null;
		}
		PointEditor GetEditorAt(int? index) {
			if (index != null)
				return mLylPointEditor?.GetChildAt(index.Value) as PointEditor;
			return null;
		}

		/// <summary>
		/// Any exception from SetPoint is logged and dropped. For example, a reply point with index
		/// 25 finds no displayer, so setting its X throws and only the log line remains.
		/// </summary>
		private void ReadPoint(NumberedPoint<Single?> point) {
			try {
				SetPoint(point);
			} catch {
				Log.Debug(TAG, "COULD NOT READ POINT!");
			}
		}
		/// <summary>
		/// Points without an index are ignored. The displayer is updated first, then the cache row
		/// is taken from the displayer's own PointIndex, so the view and _points stay in step for
		/// PopulateFields.
		/// </summary>
		public void SetPoint(NumberedPoint<Single?> point) {
			if (point.Index == null) return;

			PointDisplayer displayer = GetDisplayerAt(point.Index);
			displayer.XPoint = point.XPoint;
			displayer.YPoint = point.YPoint;
			
			_points[displayer.PointIndex.Value, 0] = point.XPoint;
			_points[displayer.PointIndex.Value, 1] = point.YPoint;
		}

		#endregion FRAGMENT INFLATER METHODS
	} // !class
}

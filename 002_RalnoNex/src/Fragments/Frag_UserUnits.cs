/*
 * Shows and edits the user-units configuration of an RP2000Gen2 device: a base-units code with a
 * superior and an inferior value. OnCreate takes the command interpreter from the hosting
 * ConfigureHART activity and subscribes to its user-units event. OnViewCreated finds the views,
 * wires the buttons, collapses the edit panel and fills the base-units spinner. Refresh sends a
 * read and Send sends a write, each tagged, and CommandReceived routes the reply by that tag into
 * the properties, whose setters both store the value and update the screen. The stored values let
 * PopulateFields refill a recreated view.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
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
	public class Frag_UserUnits
		: Fragment
	{
		private const string TAG = "++ FRAG_USER_UNITS ++";
		public int mPosition;
		public CommunicationManager mCommManager;
		public CommandInterpreter mCommandInterpreter;
		public RP2000Gen2 mRPGen2Device;
		
		#region LAYOUTS

		public LinearLayout mLylUserUnitsOpts;
		public RefreshButton mBtnRefreshUserUnitsOpts;
		public TextView mTxtLastUpdateUserUnitsOpts;
		public TextView mTxtWarningsUserUnitsOpts;
		public String LastUpdateUserUnitsOpts {
			get {
				return _lastUpdateUserUnitsOpts;
			} set {
				_lastUpdateUserUnitsOpts = value;
				mTxtLastUpdateUserUnitsOpts.Text = value;
			}
		}
		public String WarningsUserUnitsOpts {
			get {
				return _warningsUserUnitsOpts;
			} set {
				_warningsUserUnitsOpts = value;
				mTxtWarningsUserUnitsOpts.Text = value;
			}
		}
		private String _lastUpdateUserUnitsOpts = "";
		private String _warningsUserUnitsOpts = "";

		public TextView mTxtSupValue;
		public TextView mTxtUnitsSupValue;
		public TextView mTxtInfValue;
		public TextView mTxtUnitsInfValue;
		private Single? _supValue;
		private Single? _infValue;
		public Single? SupValue {
			get {
				return _supValue;
			}
			set {
				_supValue = value;
				// Shown with exactly four decimals under the invariant culture, so 12.5 becomes
				// "12.5000"; null shows an empty text.
				mTxtSupValue.Text = value == null ? "" : value.Value.ToString("0.0000", CultureInfo.InvariantCulture);
			}
		}
		public Single? InfValue {
			get {
				return _infValue;
			} set {
				_infValue = value;
				mTxtInfValue.Text = value == null ? "" : value.Value.ToString("0.0000", CultureInfo.InvariantCulture);
			}
		}
		public Button mBtnModifyUserUnitsOpts;

		public ResizableTextView mTxtNewUnitsSupValue;
		public ResizableTextView mTxtNewUnitsInfValue;
		private String _baseUnits = "";
		private String _newBaseUnits = "";
		/// <summary>
		/// The same units text labels both the superior and the inferior value.
		/// </summary>
		public String BaseUnits {
			get {
				return _baseUnits;
			}
			set {
				_baseUnits = value;
				mTxtUnitsSupValue.Text = value;
				mTxtUnitsInfValue.Text = value;
			}
		}
		/// <summary>
		/// Units chosen in the edit panel, shown beside both new values and set from the spinner
		/// selection.
		/// </summary>
		public String NewBaseUnits {
			get {
				return _newBaseUnits;
			}
			set {
				_newBaseUnits = value;
				mTxtNewUnitsSupValue.Text = value;
				mTxtNewUnitsInfValue.Text = value;
			}
		}
		public Spinner mSpnBaseUnits;
		public NotifyingEditText mNdtSupValue;
		public NotifyingEditText mNdtInfValue;
		public Button mBtnSendUserUnitsOpts;
		public Button mBtnCancelUserUnitsOpts;
		public CollapsableLayout mLyrModifyUserUnitsOpts;

		#endregion LAYOUTS
		#region CONSTRUCTORS

		/// <summary>
		/// For the platform, which recreates a fragment through a parameterless constructor.
		/// </summary>
		public Frag_UserUnits() {
		}

		public Frag_UserUnits(int position) : base() {
			this.mPosition = position;
		}

		#endregion CONSTRUCTORS
		#region FRAGMENT INFLATER METHODS

		public override void OnCreate(Bundle savedInstanceState) {
			base.OnCreate(savedInstanceState);

			this.mCommManager = (Activity.Application as SharpApplication).mCommunicationManager;
			this.mCommandInterpreter = (ConfigureHART)this.Activity == null ? null : ((ConfigureHART)this.Activity).mCommandInterpreter;

			(this.Activity as ConfigureHART).UserUnitCommandReceived += CommandReceived;
			(this.Activity as ConfigureHART).TabChanged += OnTabChanged;
		}

		public override void OnDestroy() {
			// The activity's events outlive this fragment, so its handlers come off them here.
			(this.Activity as ConfigureHART).UserUnitCommandReceived -= CommandReceived;
			(this.Activity as ConfigureHART).TabChanged -= OnTabChanged;
			base.OnDestroy();
		}

		private void OnTabChanged(int currentPosition, int newPosition) {
		}
		
		private void CommandReceived(DataField commandResponse) {
			String lastUpdate;
			lastUpdate = DateTime.Now.ToString("HH\\:mm\\:ss  dd\\/MM\\/yy");

			switch (commandResponse.Tag) {
				// A read reply falls through to the write case after stopping the animation, so
				// both replies are interpreted the same way.
				case "USER UNITS - OPTIONS - READ":
					//Stop refresh animation from the refresh button
					mBtnRefreshUserUnitsOpts.StopRefresh();
					goto case "USER UNITS - OPTIONS - WRITE";

				case "USER UNITS - OPTIONS - WRITE":
					// The interpreted reply fills the update time, warnings, units text and both
					// limits, and each setter refreshes its own views.
					UserUnitsConfigResponse result = mRPGen2Device.InterpretUserUnitsConfiguration(commandResponse);
					LastUpdateUserUnitsOpts = lastUpdate;
					WarningsUserUnitsOpts = result.ResponseCode;
					BaseUnits = result.BaseUnits;
					SupValue = result.SuperiorValue;
					InfValue = result.InferiorValue;
					break;
			}
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) {
			return inflater.Inflate(Resource.Layout.frag_user_units, container, false);
		}

		public override void OnViewCreated(View view, Bundle savedInstanceState) {
			base.OnViewCreated(view, savedInstanceState);

			RegisterViews();
			RegisterButtonClicks();
			// Runs after RegisterViews, because it needs the panel found there.
			HideCollapsableLayouts();

			// Only an RP2000Gen2 device is handled; for any other device the section is hidden and
			// mRPGen2Device stays null.
			if (mCommandInterpreter.Device as RP2000Gen2 != null)
				mRPGen2Device = mCommandInterpreter.Device as RP2000Gen2;
			else
				mLylUserUnitsOpts.Visibility = ViewStates.Invisible;

			// The spinner is filled before PopulateFields restores the cached texts.
			SetSpinners();

			PopulateFields();

			//Hide keyboard on left panel click
			mLylUserUnitsOpts.Click += (Activity as ConfigureHART).HideKeyboard;
		}

		void RegisterViews() {
			mLylUserUnitsOpts = Activity.FindViewById<LinearLayout>(Resource.Id.lyl_user_units);
			mBtnRefreshUserUnitsOpts = Activity.FindViewById<RefreshButton>(Resource.Id.btn_refresh_user_units_opts);
			mTxtLastUpdateUserUnitsOpts = Activity.FindViewById<TextView>(Resource.Id.txt_last_update_user_units_opts);
			mTxtWarningsUserUnitsOpts = Activity.FindViewById<TextView>(Resource.Id.txt_warnings_user_units_opts);
			mTxtSupValue = Activity.FindViewById<TextView>(Resource.Id.txt_user_units_sup_value);
			mTxtUnitsSupValue = Activity.FindViewById<TextView>(Resource.Id.txt_units_user_units_sup_value);
			mTxtInfValue = Activity.FindViewById<TextView>(Resource.Id.txt_user_units_inf_value);
			mTxtUnitsInfValue = Activity.FindViewById<TextView>(Resource.Id.txt_units_user_units_inf_value);
			mBtnModifyUserUnitsOpts = Activity.FindViewById<Button>(Resource.Id.btn_modify_user_units_opts);
			mSpnBaseUnits = Activity.FindViewById<Spinner>(Resource.Id.spn_base_units);
			mNdtSupValue = Activity.FindViewById<NotifyingEditText>(Resource.Id.ndt_user_units_sup_value);
			mNdtInfValue = Activity.FindViewById<NotifyingEditText>(Resource.Id.ndt_user_units_inf_value);
			mTxtNewUnitsSupValue = Activity.FindViewById<ResizableTextView>(Resource.Id.txt_units_user_units_new_sup_value);
			mTxtNewUnitsInfValue = Activity.FindViewById<ResizableTextView>(Resource.Id.txt_units_user_units_new_inf_value);
			mBtnSendUserUnitsOpts = Activity.FindViewById<Button>(Resource.Id.btn_send_user_units_opts);
			mBtnCancelUserUnitsOpts = Activity.FindViewById<Button>(Resource.Id.btn_cancel_user_units_opts);
			mLyrModifyUserUnitsOpts = Activity.FindViewById<CollapsableLayout>(Resource.Id.ctl_modify_user_units_opts);
		}

		void RegisterButtonClicks() {
			mBtnRefreshUserUnitsOpts.Click += (object sender, EventArgs e) => {
				// The animation starts before the read is sent and stops when the reply tagged as
				// a read arrives in CommandReceived.
				mBtnRefreshUserUnitsOpts.Refresh();
				mRPGen2Device.ReadUserUnitsConfiguration("USER UNITS - OPTIONS - READ");
			};

			mBtnModifyUserUnitsOpts.Click += mLyrModifyUserUnitsOpts.Toggle;

			// Validation checks the superior value first: if it fails, the handler returns before
			// the inferior text is checked. The panel collapses and the write goes out only when
			// both parse. For example, "10" and "x" clears the superior error, marks the inferior
			// one, keeps the panel open and sends nothing.
			mBtnSendUserUnitsOpts.Click += (object sender, EventArgs e) => {
				Single sup, inf;
				if (!StringParser.ParseToFloatSubstituteComma(mNdtSupValue.Text, NumberStyles.Any, CultureInfo.InvariantCulture, out sup)) {
					mNdtSupValue.SetError(this.Resources.GetString(Resource.String.user_units_error_sup));
					return;
				}

				mNdtSupValue.ClearError();

				if (!StringParser.ParseToFloatSubstituteComma(mNdtInfValue.Text, NumberStyles.Any, CultureInfo.InvariantCulture, out inf)) {
					mNdtInfValue.SetError(this.Resources.GetString(Resource.String.user_units_error_inf));
					return;
				}

				mNdtInfValue.ClearError();
				mLyrModifyUserUnitsOpts.Toggle();
				// The units code sent is the one the adapter holds at the spinner's selected
				// position.
				mRPGen2Device.WriteUserUnitsConfiguration(
					_baseUnitsAdapter[mSpnBaseUnits.SelectedItemPosition],
					sup, inf, "USER UNITS - OPTIONS - WRITE");
			};

			// Cancel collapses the panel and empties both edit fields.
			mBtnCancelUserUnitsOpts.Click += (object sender, EventArgs e) => {
				mLyrModifyUserUnitsOpts.Toggle();
				mNdtSupValue.ClearAll();
				mNdtInfValue.ClearAll();
			};
		}

		void HideCollapsableLayouts() {
			//ModifyLayout vis
			mLyrModifyUserUnitsOpts.Visibility = ViewStates.Gone;
		}

		/// <summary>
		/// Adapter over the engineering-units table; indexing it by spinner position yields a byte
		/// unit code.
		/// </summary>
		UnitsAdapter _baseUnitsAdapter;
		void SetSpinners() {
			_baseUnitsAdapter = new UnitsAdapter(Context, CommonTables.EngineeringUnitsCodes);
			mSpnBaseUnits.Adapter = _baseUnitsAdapter;

			// On each selection the code is looked up in the same table to show its units text
			// beside the new values, falling back to "?" when the code has no entry.
			mSpnBaseUnits.ItemSelected += (object sender, AdapterView.ItemSelectedEventArgs e) => {
				byte code = _baseUnitsAdapter[mSpnBaseUnits.SelectedItemPosition];
				NewBaseUnits = CommonTables.EngineeringUnitsCodes.ContainsKey(code) ?
					CommonTables.EngineeringUnitsCodes[code] : "?";
			};
		}

		/// <summary>
		/// Writes the cached fields back through the setters so a recreated view shows the last
		/// received values; on first creation they are empty or null.
		/// </summary>
		void PopulateFields() {
			LastUpdateUserUnitsOpts = _lastUpdateUserUnitsOpts;
			WarningsUserUnitsOpts = _warningsUserUnitsOpts;
			SupValue = _supValue;
			InfValue = _infValue;
			BaseUnits = _baseUnits;
			NewBaseUnits = _newBaseUnits;
		}

		#endregion FRAGMENT INFLATER METHODS
	} // !class
}

/*
 * Shows a dialog with a spinner of units for one classification and reports the chosen unit as a
 * byte. OnCreateView inflates the layout, OnActivityCreated drops the title bar, and OnViewCreated
 * binds the spinner to a UnitsAdapter built from the stored classification. The select button
 * raises PVUnitsPicked with the adapter's item at the spinner's position and closes; cancel only
 * closes. Handlers must be attached to PVUnitsPicked before select is pressed.
 */
#region Using Directives

using System;

using Android.Widget;
using Android.OS;
using Android.Views;
using Android.Support.V4.App;
using Android.Content;

using SharpAndroidLogic;
#endregion

namespace RalnoNex
{
    public class Frag_PVUnitsPicker : DialogFragment
    {
        const string TAG = "++ FRAG_PVUNITSPICKER ++";
        UnitsAdapter? _pvUnitsAdapter;
        public Spinner? mSpnPVUnits;
        public Button? mBtnSelectUnits, mBtnCancelUnits;
        public event Action<Byte>? PVUnitsPicked;

        /// <summary>
        /// Stays 0xFF when the parameterless constructor is used; it is passed unchanged to
        /// UnitsAdapter in OnViewCreated.
        /// </summary>
        Byte _pvClassification = 0xFF;

        public Frag_PVUnitsPicker() { }

        public Frag_PVUnitsPicker(Byte pvClassification)
        {
            _pvClassification = pvClassification;
        }

        public override void OnCreate(Bundle? savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View? OnCreateView(LayoutInflater inflater, ViewGroup? container, Bundle? savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.datagram_unit_select, container, false);
        }

        public override void OnActivityCreated(Bundle? savedInstanceState)
        {
            // Called before base.OnActivityCreated, which puts the view into the dialog; a window
            // feature has to be requested before the window gets its content.
            Dialog!.Window!.RequestFeature(WindowFeatures.NoTitle);
            base.OnActivityCreated(savedInstanceState);
        }

        public override void OnViewCreated(View view, Bundle? savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            mSpnPVUnits = view.FindViewById<Spinner>(Resource.Id.spnSelectPVUnit);
            mBtnSelectUnits = view.FindViewById<Button>(Resource.Id.btnSelectPVUnit);
            mBtnCancelUnits = view.FindViewById<Button>(Resource.Id.btnCancelPVUnit);


            _pvUnitsAdapter = new UnitsAdapter(Context!, _pvClassification);
            mSpnPVUnits!.Adapter = _pvUnitsAdapter;

            mBtnSelectUnits!.Click += (sender, e) =>
            {
                // The byte raised is the adapter's item at the spinner's current position; with no
                // handler attached the dialog still closes.
                PVUnitsPicked?.Invoke(_pvUnitsAdapter[mSpnPVUnits.SelectedItemPosition]);
                Dismiss();
            };

            mBtnCancelUnits!.Click += (sender, e) =>
            {
                Dismiss();
            };
        }
    }
}

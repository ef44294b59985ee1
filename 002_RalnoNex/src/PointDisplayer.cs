/*
 * Read-only view of one point: a title, the X and Y values and the same units text beside each.
 * Constructors taking numPoint set a zero-based index that the title shows plus one, and the one
 * taking units stores it before InitializeViews copies it to both unit labels. The attribute
 * constructors leave the title as the layout has it. Assigning XPoint or YPoint stores the number
 * and rewrites its text.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using SharpAndroidLogic;
using System;
using System.Globalization;


namespace RalnoNex
{
    /// <summary>
    /// Componente para la visualización de las Punt. derivadora y tasa.
    /// </summary>
    public class PointDisplayer : LinearLayout
    {
        public int? PointIndex = null;

        /// <summary>
        /// Null means no value; the getters return the number as stored, while the text shows the
        /// rounded form.
        /// </summary>
        private float? _x = null;
        private float? _y = null;

        public TextView mTxtTitle;
        public TextView mTxtXPoint;
        public TextView mTxtYPoint;

        public ResizableTextView mTxtUnitXPoint;
        public ResizableTextView mTxtUnitYPoint;

        private readonly string _units = "";


        public float? XPoint
        {
            get { return _x; }
            set
            {
                _x = value;
                // Null shows a dash placeholder; otherwise four decimals with a dot in any locale,
                // so 3.14159 shows as 3.1416.
                mTxtXPoint.Text = value == null ? "-------" : value.Value.ToString("0.0000", CultureInfo.InvariantCulture);
            }
        }


        public float? YPoint
        {
            get { return _y; }
            set
            {
                _y = value;
                mTxtYPoint.Text = value == null ? "-------" : value.Value.ToString("0.0000", CultureInfo.InvariantCulture);
            }
        }


        #region Constructors
        public PointDisplayer(Context context) : base(context)
        {
            InitializeViews();
        }

        public PointDisplayer(Context context, int numPoint) : base(context)
        {
            InitializeViews(numPoint);
        }


        public PointDisplayer(Context context, int numPoint, string units) : base(context)
        {
            _units = units;
            InitializeViews(numPoint);
        }


        public PointDisplayer(Context context, IAttributeSet attr) : base(context, attr)
        {
            InitializeViews();
        }


        public PointDisplayer(Context context, IAttributeSet attr, int defStyle) : base(context, attr, defStyle)
        {
            InitializeViews();
        }
        #endregion


        #region Methods
        /// <summary>
        /// Initialize the components
        /// </summary>
        private void InitializeViews(int? numPoint = null)
        {
            PointIndex = numPoint;

            Inflate(base.Context, Resource.Layout.app_point_displayer, this);

            mTxtTitle = FindViewById<TextView>(Resource.Id.txtTitle);
            mTxtXPoint = FindViewById<TextView>(Resource.Id.txtXPoint);
            mTxtUnitXPoint = FindViewById<ResizableTextView>(Resource.Id.txtUnitXPoint);
            mTxtYPoint = FindViewById<TextView>(Resource.Id.txtYPoint);
            mTxtUnitYPoint = FindViewById<ResizableTextView>(Resource.Id.txtUnitYPoint);

            mTxtUnitXPoint.Text = mTxtUnitYPoint.Text = _units;

            // Runs only when an index was given: PointIndex 0 shows the resource text followed by
            // 1.
            if (PointIndex.HasValue)
                mTxtTitle.Text = base.Context.GetText(Resource.String.lblPuntoTitle) + (PointIndex + 1).ToString();
        }
        #endregion
    }
}

using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using System;
using SharpAndroidLogic;


namespace RalnoNex
{
    /// <summary>
    /// Componente para la edición de las Punt. derivadora y tasa.
    /// </summary>
    public class PointEditor : LinearLayout
    {
        /// <summary>
        /// Zero-based; the title shows PointIndex + 1.
        /// </summary>
        public int? PointIndex = null;


        public TextView mTxtTitle;
        public NotifyingEditText mNdtXPoint;
        public NotifyingEditText mNdtYPoint;

        public ResizableTextView mTxtUnitPointX;
        public ResizableTextView mTxtUnitPointY;

        private readonly string _units = "";

        /// <summary>
        /// Propiedad de lectura para el texto de la textbox para la X.
        /// </summary>
        public string XPoint
        {
            get
            {
                return mNdtXPoint.Text;
            }
        }

        /// <summary>
        /// Propiedad de lectura para el texto de la textbox para la Y.
        /// </summary>
        public string YPoint
        {
            get
            {
                return mNdtYPoint.Text;
            }
        }


        #region Constructors
        public PointEditor(Context context) : base(context)
        {
            InitializeViews();
        }

        public PointEditor(Context context, int numPoint) : base(context)
        {
            InitializeViews(numPoint);
        }


        public PointEditor(Context context, int numPoint, string units) : base(context)
        {
            // Units must be set before InitializeViews, which copies them into both unit labels.
            _units = units;
            InitializeViews(numPoint);
        }


        public PointEditor(Context context, IAttributeSet attr) : base(context, attr)
        {
            InitializeViews();
        }


        public PointEditor(Context context, IAttributeSet attr, int defStyle) : base(context, attr, defStyle)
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

            Inflate(base.Context, Resource.Layout.app_point_editor, this);

            mTxtTitle = FindViewById<TextView>(Resource.Id.txtTitle);
            mNdtXPoint = FindViewById<NotifyingEditText>(Resource.Id.ndtXPoint);
            mNdtYPoint = FindViewById<NotifyingEditText>(Resource.Id.ndtYPoint);

            mTxtUnitPointX = FindViewById<ResizableTextView>(Resource.Id.txtUnitPointX);
            mTxtUnitPointY = FindViewById<ResizableTextView>(Resource.Id.txtUnitPointY);

            mTxtUnitPointX.Text = mTxtUnitPointY.Text = _units;

            // Unlike PointDisplayer, the title is always set; without an index it is just the
            // label with no number.
            mTxtTitle.Text = base.Context.GetText(Resource.String.lblPuntoTitle) + ((PointIndex == null) ? "" : ( (PointIndex + 1).ToString() ) );
        }

        /// <summary>
        /// Sets an error in the samplex or sampley EditText.
        /// </summary>
        /// <param name="coordinate">char</param>
        public void SetError(char coordinate)
        {
            switch(coordinate)
            {
                case 'x':
                    mNdtXPoint.SetError(Context.GetText(Resource.String.lblTextoRequeridoCapilar));
                    break;
                case 'y':
                    mNdtYPoint.SetError(Context.GetText(Resource.String.lblTextoRequeridoCapilar));
                    break;
            }
        }


        /// <summary>
        /// Clears an error in the samplex or sampley EditText.
        /// </summary>
        /// <param name="coordinate"></param>
		public void ClearError(char coordinate)
        {
            // Any character other than 'x' or 'y' is ignored.
            switch(coordinate)
            {
                case 'x':
                    mNdtXPoint.ClearError();
                    break;
                case 'y':
                    mNdtYPoint.ClearError();
                    break;
            }
        }


        /// <summary>
        /// Clears alls error and texts in the samplex and sampley EditTexts.
        /// </summary>
        public void ClearAll()
        {
            mNdtXPoint.ClearAll();
            mNdtYPoint.ClearAll();
        }


        /// <summary>
        /// Enables the EditTexts
        /// </summary>
        public void Enable()
        {
            // Sets Enabled on the NotifyingEditText containers, not on the inner EditText views.
            mNdtXPoint.Enabled = mNdtYPoint.Enabled = true;
        }


        /// <summary>
        /// Disables the EditTexts
        /// </summary>
		public void Disable()
        {
            mNdtXPoint.Enabled = mNdtYPoint.Enabled = false;
        }
        #endregion
    }
}

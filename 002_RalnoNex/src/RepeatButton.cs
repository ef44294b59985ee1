using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using System;
using System.Timers;

namespace RalnoNex
{
    public class RepeatButton : ImageButton
    {
        #region Fields
        /// <summary>
        /// Both intervals are in milliseconds and start at the default listener's until assigned.
        /// </summary>
        private int _normalInterval = 100;
        private int _initialInterval = 600;
        #endregion


        #region Properties
        /// <summary>
        /// Assigns listeners for holding the button with the new normal interval
        /// </summary>
        public int NormalInterval
        {
            get { return _normalInterval; }
            set
            {
                _normalInterval = value;
                // Each assignment replaces the touch listener. If only one property has been set,
                // the other keeps its default.
                SetOnTouchListener(new RepeatTouchListener(_initialInterval, value));
            }
        }

        /// <summary>
        /// Assigns listeners and the new normal interval for holding the button.
        /// </summary>
        public int InitialInterval
        {
            get { return _initialInterval; }
            set
            {
                _initialInterval = value;
                SetOnTouchListener(new RepeatTouchListener(value, _normalInterval));
            }
        }
        #endregion


        #region Constructors
        public RepeatButton(Context context) : base(context)
        {
            // The default listener waits 600 ms before the first repeat, then repeats every 100
            // ms.
            this.SetOnTouchListener(new RepeatTouchListener());
        }


        public RepeatButton(Context context, IAttributeSet attr) : base(context, attr)
        {
            this.SetOnTouchListener(new RepeatTouchListener());
        }


        public RepeatButton(Context context, IAttributeSet attr, int defStyle) : base(context, attr, defStyle)
        {
            this.SetOnTouchListener(new RepeatTouchListener());
        }
        #endregion


        public class RepeatTouchListener : Java.Lang.Object, Android.Views.View.IOnTouchListener
        {
            #region Fields
            private readonly int _normalInterval;		// Intervalo para llamar la retención
            private readonly int _initialInterval;		// Intervalo (más largo) para la primera llamada
            private readonly System.Timers.Timer _timer;		// Timer
            /// <summary>
            /// Remembered from the last touch so the timer thread can click the same view.
            /// </summary>
            private Android.Views.View _view;           // Vista

            #endregion


            #region Constructors
            /// <summary>
            /// Default constructor
            /// </summary>
			public RepeatTouchListener() : this(600, 100)
            {

            }


            /// <summary>
            /// Constructor that sets the timer interval.
            /// </summary>
            /// <param name="initialInterval">The interval in milliseconds for the first calling</param>
            /// <param name="normalInterval">The rest of the consecutive calls after the first one</param>
            public RepeatTouchListener(int initialInterval, int normalInterval)
            {
                _initialInterval = initialInterval;
                _normalInterval = normalInterval;

                _timer = new System.Timers.Timer(_initialInterval) { Enabled = false };
                _timer.Elapsed += HandleTimerElapsed; // Assign handler
            }
            #endregion


            #region Methods
            public bool OnTouch(View v, MotionEvent e)
            {
                _view = v;

                switch (e.Action)
                {
                    case MotionEventActions.Down:
                        // The click fires immediately on press; the timer then adds repeats after
                        // the initial interval.
                        _timer.Enabled = true;
                        _timer.Start();
                        _view.CallOnClick();
                        return true;
                    case MotionEventActions.Up:
                    case MotionEventActions.Cancel:
                        _timer.Stop();
                        // The initial delay is restored so the next press waits the longer
                        // interval again.
                        _timer.Interval = _initialInterval;
                        return true;
                }
                return false;
            }


            /// <summary>
            /// Runs on a System.Timers thread, not the UI thread, so the click is posted to the UI
            /// thread. After the first tick the interval shortens to the normal repeat rate.
            /// </summary>
            private void HandleTimerElapsed(object sender, ElapsedEventArgs e)
            {
                var view = _view;
                view.Post(() => view.CallOnClick());
                _timer.Interval = _normalInterval;
            }

            protected override void Dispose(bool disposing)
            {
                _timer?.Dispose();

                base.Dispose(disposing);
            }
            #endregion
        }
    }
}

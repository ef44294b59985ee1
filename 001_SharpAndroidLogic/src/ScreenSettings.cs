namespace SharpAndroidLogic
{
    /// <summary>
    /// Stores what graph and what variable is displayed on the graph and at what precision. Also may store the actual value.
    /// </summary>
    public class ScreenSettings
    {
        /// <summary>
        /// For RT: the screen we are doing recording on (1-4).
        /// </summary>
        public int? ScreenIndex;

        /// <summary>
        /// The screen mode. Always 255 on write
        /// </summary>
        public byte? ScreenMode;

        /// <summary>
        /// For RT: The variable we are doing recording on.
        /// </summary>
        public byte? ScreenVariable;

        /// <summary>
        /// For RT: The precision to use for FFT recording. 8 or 16.
        /// </summary>
        public byte? ScreenPrecision;

        /// <summary>
        /// Default constructor.
        /// </summary>
        public ScreenSettings()
        {
        }

        /// <summary>
        /// Index only constructor.
        /// </summary>
        /// <param name="index">The screen index for RT.</param>
        public ScreenSettings(int index)
        {
            // Only the index is set here; mode, variable and precision stay null.
            ScreenIndex = index;
        }

        /// <summary>
        /// Constructor used in write command.
        /// </summary>
        /// <param name="screenIndex">The index of the screen for RT.</param>
        /// <param name="screenMode">The screen mode</param>
        /// <param name="screenVariable">The variable to use for RT.</param>
        /// <param name="screenPrecision">The precision of the RT.</param>
        public ScreenSettings(int? screenIndex, byte? screenMode, byte? screenVariable, byte? screenPrecision)
        {
            // Values are stored as given. The 1–4 index, 8 or 16 precision and mode 255 noted on
            // the fields are not checked here.
            ScreenIndex = screenIndex;
            ScreenMode = screenMode;
            ScreenVariable = screenVariable;
            ScreenPrecision = screenPrecision;
        }
    }
}

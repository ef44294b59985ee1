/*
 * Holds exactly three screen settings entries.
 */
namespace SharpAndroidLogic.InterpretedResponses
{
    public class ScreenSettingsResponse : InterpretedResponse
    {
        public ScreenSettings[] ScreenSettingsCollection = new ScreenSettings[3];

        public ScreenSettingsResponse()
        {
        }

        public ScreenSettingsResponse(ScreenSettings[] screenSettingsCollection)
        {
            // An array of any other length is ignored, keeping the fresh three-slot default; a
            // null array throws here.
            if(screenSettingsCollection.Length == 3)
            {
                ScreenSettingsCollection = screenSettingsCollection;
            }
        }
    }
}

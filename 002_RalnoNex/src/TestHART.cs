/*
 * Starts a HART connection attempt through the communication manager and hands the first response
 * on to ConfigureHART. OnCreate points the manager's messages at a main-looper handler. OnStart
 * reads from the launching intent which command to send and sends command 0, 11 or 21. The handler
 * then calls CommandReceived with the deserialized response, or closes the screen on a
 * communication error.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Widget;
using Newtonsoft.Json;
using SharpAndroidLogic;
using Enumerable = System.Linq.Enumerable;

namespace RalnoNex
{
    [Activity(Label = "TestHART", Theme = "@style/NoActionBar", ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.KeyboardHidden | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class TestHART : LocaleAdaptativeActivity
    {
        private const string TAG = "--- TEST HART ---"; const bool Debug = true;
        public CommunicationManager mCommManager;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            mCommManager = ((SharpApplication)Application).mCommunicationManager;

            // This is set before OnStart sends anything, so the response and error messages for
            // this attempt reach this activity's handler.
            mCommManager.MessageHandler = new TestHartHandler(this);
            SetContentView(Resource.Layout.activity_test_hart);
        }

        protected override void OnStart()
        {
            base.OnStart();

            AttemptHartConnection();
        }

        public override void OnBackPressed()
        {
            base.OnBackPressed();
            Finish();
            OverridePendingTransition(Resource.Animation.replace_left_out, Resource.Animation.replace_right_in);
        }

        #region --- HELPER METHODS ---

        private void AttemptHartConnection()
        {
            // A missing extra falls back to 0. Any value that matches none of the three command
            // types shows the unknown-error toast and closes the screen.
            int connCommand = Intent.GetIntExtra("Hart Connection Command", 0);

            switch (connCommand)
            {
                case (int)HARTCommandType.CommandZero://######### Command 0 ##########

                    byte shortAddress = (byte)Intent.GetByteExtra("Hart Short Address", 0);
                    Log.Debug(TAG, "Short Address: " + shortAddress.ToString());
                    mCommManager.SendZeroCommandAsync(shortAddress);
                    break;

                case (int)HARTCommandType.CommandEleven://######### Command 11 ##########

                    string tag = Intent.GetStringExtra("Hart Tag");
                    // The tag is packed by StringToPackedASCII with a length argument of 8; the
                    // long tag below is sent as Latin-1 bytes.
                    mCommManager.SendTagAsync(TypeConverter.StringToPackedASCII(tag, 8));
                    break;

                case (int)HARTCommandType.CommandTwentyOne://######### Command 21 ##########

                    string longTag = Intent.GetStringExtra("Hart Long Tag");
                    mCommManager.SendLongTagAsync(TypeConverter.StringToLatin1(longTag));
                    break;

                default:
                    Toast.MakeText(this, GetText(Resource.String.POPUP_TestHART_UnknownError), ToastLength.Long).Show();
                    Finish();
                    OverridePendingTransition(Resource.Animation.replace_left_out, Resource.Animation.replace_right_in);
                    break;
            }
        }

        /// <summary>
        /// Runs on the main thread through the handler. A response without data ends the attempt
        /// the same way an unknown command does.
        /// </summary>
        public void CommandReceived(DataField data)
        {
            if (data.Data == null)
            {
                Log.Debug(TAG, "COMMAND RECEIVED ERROR! Data is NULL!");
                Toast.MakeText(this, GetText(Resource.String.POPUP_TestHART_UnknownError), ToastLength.Long).Show();
                Finish();
                OverridePendingTransition(Resource.Animation.replace_left_out, Resource.Animation.replace_right_in);
                return;
            }

            // BitConverter.ToString writes the bytes as hyphen-separated hex pairs; for example,
            // bytes 0x01 and 0xAB become "01-AB".
            Log.Info(TAG, "DataField received at activity! " + BitConverter.ToString(data.Data));

            // The raw response is passed on under the "Command Zero Result" key whichever of the
            // three commands was sent. Finishing afterwards keeps this screen out of the back
            // stack.
            Intent intentNext = new Intent(this, typeof(ConfigureHART));
            //Pass by primitive type:
            intentNext.PutExtra("Command Zero Result", data.Data);
            StartActivity(intentNext);

            OverridePendingTransition(Resource.Animation.push_left_in, Resource.Animation.push_right_out);
            Finish();
        }
        #endregion

        #region --- HANDLER CLASS ---

        /// <summary>
        /// Bound to the main looper, so HandleMessage runs on the UI thread, where toasts and
        /// activity calls are allowed.
        /// </summary>
        private class TestHartHandler : Handler
        {
            readonly TestHART _testHart;
            public TestHartHandler(TestHART testHart)
                : base(Looper.MainLooper)
            {
                _testHart = testHart;
            }

            public override void HandleMessage(Message msg)
            {
                switch ((MessageType)msg.What)
                {
                    case MessageType.COMMAND_RECEIVED:

                        // The response travels as a JSON string under "response_command" and is
                        // turned back into a DataField here.
                        var responseCommand = JsonConvert.DeserializeObject<DataField>(msg.Data.GetString("response_command"));
                        _testHart.CommandReceived(responseCommand);
                        break;

                    case MessageType.HART_COMMUNICATION_ERROR:

                        Log.Info(TAG, "HART_COMMUNICATION_ERROR");
                        // Only Sending errors get their own message; every other error type,
                        // including unlisted values, shows the generic one.
                        string errorMessage = (HARTErrorType)msg.Arg1 switch
                        {
                            HARTErrorType.IO_EXCEPTION => _testHart.GetText(Resource.String.POPUP_TestHART_SendingError),
                            HARTErrorType.NO_RESPONSE => _testHart.GetText(Resource.String.POPUP_TestHART_UnknownError),
                            HARTErrorType.COMMUNICATION_STATUS_ERROR => _testHart.GetText(Resource.String.POPUP_TestHART_UnknownError),
                            _ => _testHart.GetText(Resource.String.POPUP_TestHART_UnknownError)
                        };
                        Toast.MakeText(_testHart, errorMessage, ToastLength.Long).Show();
                        _testHart.Finish();
                        _testHart.OverridePendingTransition(Resource.Animation.replace_left_out, Resource.Animation.replace_right_in);
                        break;

                    // State changes and connection problems are only logged. Any other message
                    // type falls through the switch and is ignored.
                    case MessageType.CONNECTION_STATE_CHANGE:

                        Log.Info(TAG, "MESSAGE_STATE_CHANGE: " + msg.Arg1.ToString());
                        break;

                    case MessageType.CONNECTION_PROBLEM:

                        Log.Info(TAG, "MESSAGE_CONNECTION_PROBLEM: " + msg.Arg1.ToString());
                        break;

                }
            }
        }
        #endregion
    }
}

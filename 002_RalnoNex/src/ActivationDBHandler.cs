/*
 * Sends a product key to the activation web service and turns the outcome into an
 * ActivationResult. Activate is the public entry point: it delegates to ActivateSharp and converts
 * any escaping exception into UnkownError, so callers always get a result rather than an
 * exception. ActivateSharp runs its stages in order: key length, then MAC address, then the form
 * post, then the response lookup. Each failing stage returns its own code before the next one
 * runs.
 */
using Android.Util;
using SharpAndroidLogic;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;


namespace RalnoNex
{
    public class ActivationDBHandler
    {
        //-----------------
        // Constants
        //-----------------
        private const string TAG = "--- ACTIVATION DB HANDLER ---";
        /// <summary>
        /// The request URL is baseUrl followed directly by controllerUrl, so baseUrl must keep its
        /// trailing slash for the two to join into one path.
        /// </summary>
        public const string baseUrl = "https://activation.example/";
        public const string controllerUrl = "ralnoNexActivation/activate";

        // Mapping the possible responses over the WebService to the ActivationResult Enumeration
        private static readonly Dictionary<string, ActivationResult> ResponseTable = new Dictionary<string, ActivationResult>()
        {
            { "SUCCESS" , ActivationResult.Activated },
            { "DATABASE_ERROR", ActivationResult.UpdateError },
            { "KEY_ALREADY_USED", ActivationResult.RepeatedKey },
            { "INVALID_KEY", ActivationResult.InvalidKey },
            { "DATA_ERROR", ActivationResult.ValidationError },
        };


        //----------------
        // Constructor
        //----------------
        public ActivationDBHandler()
        { }

        //--------------------------------
        // Method(s)
        //--------------------------------
        public async Task<ActivationResult> Activate(ValidationUser user)
        {
            try
            {
                // Exceptions not caught inside ActivateSharp land in the catch below. For example,
                // a null ProductKey fails on its Length check.
                return await ActivateSharp(user);
            }
            catch (Exception ex)
            {
                Log.Debug(TAG, "[!] Unkown error activating RalnoNex: ", ex.Message);
                return ActivationResult.UnkownError;
            }
        }

        private async Task<ActivationResult> ActivateSharp(ValidationUser user)
        {
            // Check for broken product keys
            if (user.ProductKey.Length < 4)
            {
                // Keys of 0 to 3 characters are rejected locally with no network call; a
                // 4-character key goes on to the server.
                return ActivationResult.InvalidKey;
            }

            // Current device MAC Address
            string mac;
            try
            {
                mac = user.GetMacAddressFromSystem();
            }
            catch (Exception)
            {
                Log.Debug(TAG, "[!] Exception while obtaining MAC address");
                return ActivationResult.MACError;
            }

            string response;
            try
            {

                // Make url and data create post request with valid url and data using postData
                // Documentation > https://docs.microsoft.com/pt-br/dotnet/api/system.net.http.httpclient.postasync?view=netcore-3.1

                HttpClient client = new HttpClient();

                Dictionary<string, string> postData = new Dictionary<string, string>();
                postData.Add("productkey", user.ProductKey);
                postData.Add("macaddress", mac);
                postData.Add("info", user.GetInfo());
                postData.Add("androidversion", user.AndroidVersion);

                FormUrlEncodedContent content = new FormUrlEncodedContent(postData);

                // The HTTP status code is not inspected: whatever body comes back, even with an
                // error status, goes to ParseResponse.
                HttpResponseMessage result = await client.PostAsync(baseUrl + controllerUrl, content);

                // Only space characters are removed. "KEY_ALREADY_USED " becomes
                // "KEY_ALREADY_USED" and maps to RepeatedKey, but a newline or tab stays in and
                // prevents a match.
                response = (await result.Content.ReadAsStringAsync()).Replace(" ", "");
            }
            catch (Exception ex)
            {
                Log.Debug(TAG, "[!] Exception while accessing web service! \n" + ex.Message);
                return ActivationResult.ConnectionError;
            }

            return ParseResponse(response);
        }

        private static ActivationResult ParseResponse(string response)
        {
            // The lookup is exact and case-sensitive with the default string comparer, so
            // "success" or any text not in the table gives UnkownError.
            return !ResponseTable.ContainsKey(response)
                ? ActivationResult.UnkownError
                : ResponseTable[response];
        }
    }
}

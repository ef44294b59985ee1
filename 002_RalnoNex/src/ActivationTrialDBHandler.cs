/*
 * Activates a trial key by posting the key, the device MAC address and device info as a form to a
 * remote service, then mapping the service's one-word reply to an ActivationResult. Activate is
 * the public entry point. It wraps ActivateSharpTrial so that any exception that escapes becomes
 * UnkownError. ActivateSharpTrial rejects short keys before any network call and returns MACError
 * if the MAC lookup throws. It returns ConnectionError if the request fails, and otherwise passes
 * the reply text to ParseResponse.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

using Android.Util;

namespace RalnoNex
{
    public class ActivationTrialDBHandler
    {
        private const string TAG = "--- ACTIVATION TRIAL DB HANDLER ---";

        public const string baseUrl = "https://trial-service.example/";
        public const string controllerUrl = "ralnoNexTrial/activate";

        /// <summary>
        /// Replies are matched exactly, case included, after spaces are stripped; ParseResponse
        /// turns any reply missing from this table into UnkownError.
        /// </summary>
        private static readonly Dictionary<string, ActivationResult> ResponseTable = new Dictionary<string, ActivationResult>()
        {
            { "SUCCESS",            ActivationResult.Activated },
            { "DATABASE_ERROR",     ActivationResult.ConnectionError },
            { "KEY_ALREADY_USED",   ActivationResult.RepeatedKey },
            { "INVALID_KEY",        ActivationResult.InvalidKey },
            { "DATA_ERROR",         ActivationResult.UnkownError }
        };

        public async Task<ActivationResult> Activate(ValidationUser user)
        {
            try
            {
                return await ActivateSharpTrial(user);
            }
            catch (Exception e)
            {
                Log.Debug(TAG, "Unkown error activating RalnoNex TRIAL: ", e.Message);
                return ActivationResult.UnkownError;
            }
        }

        /// <summary>
        /// Keys under four characters return InvalidKey with no request sent; a null ProductKey
        /// throws here and Activate reports it as UnkownError.
        /// </summary>
        private async Task<ActivationResult> ActivateSharpTrial(ValidationUser user)
        {
            // validate user key code
            if (user.ProductKey.Length < 4)
                return ActivationResult.InvalidKey;
            
            // retrieving MAC address
            string macAddress;

            try
            {
                macAddress = user.GetMacAddressFromSystem();
            }
            catch (Exception)
            {
                Log.Debug(TAG, "[!] Exception while obtaining MAC address");
                return ActivationResult.MACError;
            }

            // web server requisition
            string response;
            try
            {
                var client = new HttpClient();

                var values = new Dictionary<string, string>
                {
                    { "usertrialcode",   user.ProductKey },
                    { "macaddress",     macAddress },
                    { "info",           user.GetInfo() }
                };
                var content = new FormUrlEncodedContent(values);
                var serverResponse = await client.PostAsync(baseUrl + controllerUrl, content);
                // Only space characters are removed, so " SUCCESS " matches, but a reply ending in
                // a newline does not; the result depends on the body alone, whatever the HTTP
                // status.
                response = (await serverResponse.Content.ReadAsStringAsync()).Replace(" ", "");
            }
            catch (Exception e)
            {
                Log.Debug(TAG, "[!] Exception while accessing web service! \n" + e.Message);
                return ActivationResult.ConnectionError;
            }

            return ParseResponse(response);
        }

        private static ActivationResult ParseResponse(string response)
        {
            if (!ResponseTable.ContainsKey(response))
                return ActivationResult.UnkownError;

            return ResponseTable[response];
        }
    }
}

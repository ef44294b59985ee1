/*
 * Asks a remote service to send a confirmation email for a trial registration. SetRecord must run
 * first: it copies the name, email and trial code from a TrialRecord into fields and builds a
 * language code from LocaleSetter. SendEmail posts those fields as a form and maps the reply text
 * through ResponseTable. Request failures become MailServiceError. SendEmailConfirmation wraps
 * SendEmail so that any other exception becomes UnkownError.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Android.Content;
using Android.Util;

namespace RalnoNex
{
    public class EmailConfirmationService 
    {
        private const string TAG = "-- EMAIL CONFIRMATION SERVICE --";

        public const string baseUrl = "https://trial-service.example/";
        public const string controllerUrl = "ralnoNexTrial/sendconfirmation";

        private string _languageCode;
        private string _recipientAddress;
        private string _recipientName;
        private string _activationCode;

        private Context _context;

        /// <summary>
        /// Keys are compared exactly after spaces are removed from the reply; anything not listed
        /// becomes UnkownError in ParseResponse.
        /// </summary>
        private static Dictionary<string, SendEmailConfirmationResult> ResponseTable =
            new Dictionary<string, SendEmailConfirmationResult>()
            {
                { "SUCCESS",            SendEmailConfirmationResult.Success },
                { "EMAIL_FAILURE",      SendEmailConfirmationResult.MailServiceError },
                { "DATA_ERROR",         SendEmailConfirmationResult.UnkownError }
            };

        public EmailConfirmationService(Context context)
        {
            _context = context;
        }

        /// <summary>
        /// Must be called before SendEmail, which only reads these fields; a later call replaces
        /// the values for the next send.
        /// </summary>
        public void SetRecord (TrialRecord trialRecord)
        {
            // With Language "pt" and Country "BR" this gives "pt-BR"; if LocaleSetter was never
            // set, both are empty and the code is just "-".
            _languageCode = LocaleSetter.Language + "-" + LocaleSetter.Country;
            _recipientName = trialRecord.UserName;
            _recipientAddress = trialRecord.UserEmail;
            _activationCode = trialRecord.UserTrialCode;
        }

        public async Task<SendEmailConfirmationResult> SendEmailConfirmation()
        {
            try
            {
                return await SendEmail();
            } catch (Exception e)
            {
                Log.Debug(TAG, "[!] Exception while sending confirmation email!\n" + e.Message);
                return SendEmailConfirmationResult.UnkownError;
            }
        }

        /// <summary>
        /// Public, so it can be called without SendEmailConfirmation's outer catch; failures of the
        /// request itself are still caught here and reported as MailServiceError.
        /// </summary>
        public async Task<SendEmailConfirmationResult> SendEmail()
        {
            string response;
            try
            {
                var client = new HttpClient();
                var values = new Dictionary<string, string>
                {
                    { "languageCode",   _languageCode },
                    { "username",       _recipientName },
                    { "useremail",      _recipientAddress },
                    { "activationCode", _activationCode }
                };
                var content = new FormUrlEncodedContent(values);
                var serverResponse = await client.PostAsync(baseUrl + controllerUrl, content);
                // Spaces are stripped so padded replies still match the table; other whitespace is
                // kept and leads to UnkownError.
                response = (await serverResponse.Content.ReadAsStringAsync()).Replace(" ", "");
            } catch (Exception e)
            {
                Log.Debug(TAG, "[!] Exception in web service!\n" + e.Message);
                return SendEmailConfirmationResult.MailServiceError;
            }

            return ParseResponse(response);
        }

        private static SendEmailConfirmationResult ParseResponse(string response)
        {
            if (!ResponseTable.ContainsKey(response))
                return SendEmailConfirmationResult.UnkownError;

            return ResponseTable[response];
        }
    }
}

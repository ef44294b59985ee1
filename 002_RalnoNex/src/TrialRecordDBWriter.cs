/*
 * Registers a trial record by posting its fields, with the device's current local time, as a form
 * to the service and mapping the reply to WriteRecordResult. WriteRecord is the public entry point
 * and turns any escaped exception into UnkwownError. WriteRecordOnDatabase first checks the
 * record, returns DBConnectionError if the request fails, and otherwise parses the reply. Here an
 * unlisted reply becomes DBException rather than an unknown-error value.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Android.Util;

namespace RalnoNex
{
    public class TrialRecordDBWriter
    {
        private const string TAG = "--- TRIAL RECORD WRITER ---";
        private const string baseUrl = "https://trial-service.example/";
        private const string controllerUrl = "ralnoNexTrial/register";

        /// <summary>
        /// DATABASE_ERROR and DATA_ERROR both map to DBException, so callers cannot tell them
        /// apart; DEVICE_TRIAL_ALREADY_USED is the case that marks the trial as expired upstream.
        /// </summary>
        private static readonly Dictionary<string, WriteRecordResult> ResponseTable = new Dictionary<string, WriteRecordResult>()
        {
            { "SUCCESS",                    WriteRecordResult.Success },
            { "DEVICE_TRIAL_ALREADY_USED",  WriteRecordResult.AlreadyActivated },
            { "DATABASE_ERROR",             WriteRecordResult.DBException },
            { "DATA_ERROR",                 WriteRecordResult.DBException },
        };

        public async Task<WriteRecordResult> WriteRecord(TrialRecord trialRecord)
        {
            try
            {
                return await WriteRecordOnDatabase(trialRecord);
            } catch (Exception e)
            {
                Log.Debug(TAG,"[!] Exception in WriteRecord(): \n" + e.Message);
                return WriteRecordResult.UnkwownError;
            }
        }

        private async Task<WriteRecordResult> WriteRecordOnDatabase(TrialRecord trialRecord)
        {
            // The null test runs first and short-circuits; a record whose UserTrialCode is null
            // throws here, and WriteRecord returns UnkwownError for it.
            if (trialRecord == null || trialRecord.UserTrialCode.Length < 4)
                return WriteRecordResult.InvalidRecord;

            string response;
            try
            {
                var client = new HttpClient();
                // The date is the device's local time in yyyy-MM-dd HH:mm:ss form, taken when the
                // request is built, not a value from the record.
                var values = new Dictionary<string, string>
                {
                    { "username",           trialRecord.UserName },
                    { "useremail",          trialRecord.UserEmail },
                    { "usercompany",        trialRecord.UserCompany },
                    { "phonenumber",        trialRecord.UserPhoneNumber },
                    { "country",            trialRecord.UserCountry },
                    { "usertrialcode",       trialRecord.UserTrialCode },
                    { "date",               System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") },
                    { "macaddress",         trialRecord.UserMacAddress },
                    { "info",               trialRecord.UserDeviceInfo },
                    { "androidversion",     trialRecord.UserAndroidVersion }
                };
                var content = new FormUrlEncodedContent(values);
                var serverResponse = await client.PostAsync(baseUrl + controllerUrl, content);
                // Only spaces are removed before the table lookup; the reply body decides the
                // result whatever the HTTP status.
                response = (await serverResponse.Content.ReadAsStringAsync()).Replace(" ", "");
            }
            catch (Exception e)
            {
                Log.Debug(TAG,"[!] Exception while accessing web service! \n" + e.Message);
                // Exceptions from sending the request or reading its body count as connection
                // errors, not unknown ones.
                return WriteRecordResult.DBConnectionError;
            }

            return ParseResponse(response);
        }

        private static WriteRecordResult ParseResponse(string response)
        {
            if (!ResponseTable.ContainsKey(response))
                return WriteRecordResult.DBException;

            return ResponseTable[response];
        }
    }
}

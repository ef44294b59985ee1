/*
 * Turns the status of a HART command reply into a localized message and a set of flags on an
 * InterpretedResponse. CheckResponseCodeErrors is the entry point. A transport failure recorded in
 * the DataField takes priority over everything else. Otherwise a nonzero response code from the
 * command status is translated through InterpretResponseCode, which picks a string resource by
 * response code and, for codes whose meaning depends on the command, by command number.
 * IsResponseCodeError classifies codes by numeric range alone. All text comes from string
 * resources through the context passed to the constructor, so that context must stay usable while
 * messages are built.
 */
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using System;

namespace SharpAndroidLogic
{
    public class ResponseCodeInterpreter
    {
        /// <summary>
        /// Used for every GetText lookup in this class. It is public and can be replaced after
        /// construction, and a null value makes any message lookup throw.
        /// </summary>
        public Context mContext;

        public ResponseCodeInterpreter(Context context)
        {
            mContext = context;
        }

        //CommunicationError is when the serial data we sent wasn't received correctly or the device did not respond
        //If these are true, no other results are valid and we return true.
        //ResponseCode is the first byte of the Response Status

        public bool CheckResponseCodeErrors(DataField commandResponse, InterpretedResponse interpretedResponse)
        {
            // The else branch, which reads CommandStatus, runs only when no communication error is
            // flagged, so a failed transfer never reaches the response code logic.
            if (commandResponse.HasCommunicationError)
            {
                interpretedResponse.HasComunicationError = true;
                // Only these five error types are mapped to text. Any other value leaves
                // ResponseCode as it was, yet the method still returns true because
                // HasCommunicationError was set.
                switch (commandResponse.CommunicationErrorType)
                {
                    case HARTErrorType.NO_RESPONSE:
                        interpretedResponse.ResponseCode = mContext.GetText(Resource.String.no_response);
                        break;
                    case HARTErrorType.COMMUNICATION_STATUS_ERROR:
                        interpretedResponse.ResponseCode = mContext.GetText(Resource.String.status_error);
                        break;
                    case HARTErrorType.IO_EXCEPTION:
                        interpretedResponse.ResponseCode = mContext.GetText(Resource.String.io_exception);
                        break;
                    case HARTErrorType.CHECKSUM_ERROR:
                        interpretedResponse.ResponseCode = mContext.GetText(Resource.String.checksum_error);
                        break;
                    case HARTErrorType.UNKNOWN_EXCEPTION:
                        interpretedResponse.ResponseCode = mContext.GetText(Resource.String.generic_error);
                        break;
                }
                return true;
            }
            else
            {
                // Zero means the device reported no problem, so no flag or message is set and
                // control falls through to return false.
                byte responseCode = commandResponse.CommandStatus.ResponseCode;
                if (responseCode != 0)
                {
                    interpretedResponse.HasResponseCode = true;
                    // HasResponseCodeError comes from the numeric ranges in IsResponseCodeError
                    // and is set whether or not a message is found below. For example, code 9
                    // after command 1 gets HasResponseCodeError true, but InterpretResponseCode
                    // returns an empty string, so the warning branch is taken and the method
                    // returns false.
                    interpretedResponse.HasResponseCodeError = IsResponseCodeError(responseCode);
                    // A non-empty text is treated as an error that cancels the command. The
                    // message is the error prefix, that text, then the cancelled suffix, with no
                    // separator added here, so any spacing must come from the resource strings.
                    // InterpretResponseCode depends only on the code and the command, so both
                    // calls return the same text.
                    if (InterpretResponseCode(commandResponse) != "")
                    {
                        interpretedResponse.ResponseCode = mContext.GetText(Resource.String.error) + InterpretResponseCode(commandResponse) + mContext.GetText(Resource.String.command_cancelled);
                        return true;
                    }
                    else
                    {
                        // Codes with no mapped text, such as 21 to 27, or 8 after command 50,
                        // produce the warning message. ResponseCode is filled in but the method
                        // returns false, so the caller can go on using the reply.
                        interpretedResponse.ResponseCode = mContext.GetText(Resource.String.warning) + mContext.GetText(Resource.String.command_cancelled);
                    }
                }
            }
            // False means the reply can be used: either the code was zero or only a warning was
            // recorded.
            return false;
        }

        /// <summary>
        /// Returns the localized text for the reply's response code, or an empty string when that
        /// code has no text for this command. The empty string is exactly what
        /// CheckResponseCodeErrors uses to choose the warning path over the error path. Codes 1 to
        /// 7, 17 to 20, 28 and 32 to 36 map to one text whatever the command, while codes 8 to 16
        /// and 29 also test the command byte.
        /// </summary>
        public string InterpretResponseCode(DataField commandResponse)
        {
            byte responseCode = commandResponse.CommandStatus.ResponseCode;
            byte command = commandResponse.Command;
            // Code 0 and codes above 127 have no case and reach the empty return at the end.
            switch (responseCode)
            {
                case 1:
                    return mContext.GetText(Resource.String.undefined);
                case 2:
                    return mContext.GetText(Resource.String.invalid_selection);
                case 3:
                    return mContext.GetText(Resource.String.value_high);
                case 4:
                    return mContext.GetText(Resource.String.value_low);
                case 5:
                    return mContext.GetText(Resource.String.insuficient_bytes);
                case 6:
                    return mContext.GetText(Resource.String.device_error);
                case 7:
                    return mContext.GetText(Resource.String.in_protect_mode);
                // From here through code 16 the same code means different things per command, so
                // each case tests the command byte. Apart from code 16, each ends with an empty
                // string for unlisted commands. For example, code 8 after command 35 yields
                // rounded_near, and after command 2 it yields update_fail.
                case 8:
                    //update fail
                    if (command == 1 || command == 2 || command == 3 || command == 9)
                    {
                        return mContext.GetText(Resource.String.update_fail);
                    }
                    //rounded near
                    else if (command == 34 || command == 35 || command == 36)
                    {
                        return mContext.GetText(Resource.String.rounded_near);
                    }
                    return "";
                case 9:
                    //inf high
                    if (command == 35)
                    {
                        return mContext.GetText(Resource.String.inf_high);
                    }
                    //applied high
                    else if (command == 36 || command == 37 || command == 43 || command == 52)
                    {
                        return mContext.GetText(Resource.String.applied_high);
                    }
                    //wrong current mode
                    else if (command == 45 || command == 46)
                    {
                        return mContext.GetText(Resource.String.wrong_current_mode);
                    }
                    //invalid date
                    else if (command == 18)
                    {
                        return mContext.GetText(Resource.String.invalid_date);
                    }

                    return "";
                case 10:
                    //inf low
                    if (command == 35)
                    {
                        return mContext.GetText(Resource.String.inf_low);
                    }
                    //applied low
                    else if (command == 36 || command == 37 || command == 43 || command == 52)
                    {
                        return mContext.GetText(Resource.String.applied_low);
                    }
                    //invalid lock code
                    else if (command == 255)
                    {
                        return mContext.GetText(Resource.String.invalid_lock_code);
                    }


                    return "";
                case 11:
                    //sup high
                    if (command == 35)
                    {
                        return mContext.GetText(Resource.String.sup_high);
                    }
                    //multidrop
                    else if (command == 40 || command == 45 || command == 46)
                    {
                        return mContext.GetText(Resource.String.multidrop);
                    }
                    //invalid variable code
                    else if (command == 53)
                    {
                        return mContext.GetText(Resource.String.invalid_variable_code);
                    }
                    else if (command == 255)
                    {
                        return mContext.GetText(Resource.String.cannot_lock);
                    }
                    else if (command == 130)
                    {
                        return mContext.GetText(Resource.String.trim_error);
                    }
                    return "";

                case 12:
                    //sup low
                    if (command == 35)
                    {
                        return mContext.GetText(Resource.String.sup_low);
                    }
                    //invalid units
                    else if (command == 53)
                    {
                        return mContext.GetText(Resource.String.invalid_units);
                    }
                    //slot invalid
                    else if (command == 255)
                    {
                        return mContext.GetText(Resource.String.slot_invalid);
                    }
                    //invalid mode
                    else if (command == 255)
                    {
                        return mContext.GetText(Resource.String.invalid_mode);
                    }
                    return "";
                
                // The tests run in order and the first match returns, so here command 255 gives
                // invalid_transfer_function and command 35 gives range_out_limits.
                case 13:
                    //Invalid Transfer function
                    if (command == 255)
                    {
                        return mContext.GetText(Resource.String.invalid_transfer_function);
                    }
                    //Range out of limits
                    else if (command == 35)
                    {
                        return mContext.GetText(Resource.String.range_out_limits);
                    }
                    //Computation Error
                    else if (command == 255)
                    {
                        return mContext.GetText(Resource.String.computation_error);
                    }
                    //Command not supported
                    else if (command == 255)
                    {
                        return mContext.GetText(Resource.String.command_not_supported);
                    }
                    return "";

                // Command 37 gives range_error rather than span_too_small, because it is absent
                // from the first test.
                case 14:
                    //Span too small
                    if (command == 35 || command == 36 || command == 82)
                    {
                        return mContext.GetText(Resource.String.span_too_small);
                    }
                    //Upper and lower range diferrent
                    else if (command == 37)
                    {
                        return mContext.GetText(Resource.String.range_error);
                    }
                    return "";

                case 15:
                    //Invalid analog channel
                    if (command == 255)
                    {
                        return mContext.GetText(Resource.String.invalid_analog_channel);
                    }
                    return "";

                // This is the only command-dependent case with no empty fallback. Commands 143 and
                // 149 give turn_totalization_off, and every other command gives access_restricted.
                case 16:
                    //totalization turned off
                    if (command == 149 || command == 143)
                    {
                        return mContext.GetText(Resource.String.turn_totalization_off);
                    }
                    //access restricted
                    else 
                    {
                        return mContext.GetText(Resource.String.access_restricted);
                    }

                // Codes 17 to 20 ignore the command. Code 18 reuses the same invalid_units text
                // that code 12 gives after command 53.
                case 17:
                    return mContext.GetText(Resource.String.variable_unavailable);

                case 18:
                    return mContext.GetText(Resource.String.invalid_units);

                case 19:
                    return mContext.GetText(Resource.String.variable_unaccessible);

                case 20:
                    return mContext.GetText(Resource.String.invalid_ext_command);

                // Codes 21 to 27, 30, 31, 37 to 63 and 65 to 127 all return an empty string.
                // CheckResponseCodeErrors therefore records them as warnings even where
                // IsResponseCodeError calls them errors, for example code 22.
                case 21:
                    return "";

                case 22:
                    return "";
                case 23:
                    return "";
                case 24:
                    return "";
                case 25:
                    return "";
                case 26:
                    return "";
                case 27:
                    return "";
                case 28:
                    return mContext.GetText(Resource.String.invalid_range_units);
                case 29:
                    //invalid span
                    if (command == 35 || command == 36 || command == 37)
                    {
                        return mContext.GetText(Resource.String.invalid_span);
                    }
                    return "";

                case 30:
                    return "";
                case 31:
                    return "";
                case 32:
                    // Codes 32 to 36 select the busy and delayed-response texts whatever the
                    // command was.
                    return mContext.GetText(Resource.String.busy);
                case 33:
                    return mContext.GetText(Resource.String.delayed_init);
                case 34:
                    return mContext.GetText(Resource.String.delayed_running);
                case 35:
                    return mContext.GetText(Resource.String.delayed_dead);
                case 36:
                    return mContext.GetText(Resource.String.delayed_conflicted);
                case 37:
                case 38:
                case 39:
                    return "";
                case 40:
                    return "";
                case 41:
                    return "";
                case 42:
                    return "";
                case 43:
                    return "";
                case 44:
                    return "";
                case 45:
                    return "";
                case 46:
                    return "";
                case 47:
                    return "";
                case 48:
                    return "";
                case 49:
                    return "";
                case 50:
                    return "";
                case 51:
                    return "";
                case 52:
                    return "";
                case 53:
                    return "";
                case 54:
                    return "";
                case 55:
                    return "";
                case 56:
                    return "";
                case 57:
                    return "";
                case 58:
                    return "";
                case 59:
                    return "";
                case 60:
                    return "";
                case 61:
                    return "";
                case 62:
                    return "";
                case 63:
                    return "";
                case 64:
                    // Code 64 is the only value above 36 with its own text.
                    return mContext.GetText(Resource.String.command_not_implemented);
                case 65:
                    return "";
                case 66:
                    return "";
                case 67:
                    return "";
                case 68:
                    return "";
                case 69:
                    return "";
                case 70:
                    return "";
                case 71:
                    return "";
                case 72:
                    return "";
                case 73:
                    return "";
                case 74:
                    return "";
                case 75:
                    return "";
                case 76:
                    return "";
                case 77:
                    return "";
                case 78:
                    return "";
                case 79:
                    return "";
                case 80:
                    return "";
                case 81:
                    return "";
                case 82:
                    return "";
                case 83:
                    return "";
                case 84:
                    return "";
                case 85:
                    return "";
                case 86:
                    return "";
                case 87:
                    return "";
                case 88:
                    return "";
                case 89:
                    return "";
                case 90:
                    return "";
                case 91:
                    return "";
                case 92:
                    return "";
                case 93:
                    return "";
                case 94:
                    return "";
                case 95:
                    return "";
                case 96:
                    return "";
                case 97:
                    return "";
                case 98:
                    return "";
                case 99:
                    return "";
                case 100:
                    return "";
                case 101:
                    return "";
                case 102:
                    return "";
                case 103:
                    return "";
                case 104:
                    return "";
                case 105:
                    return "";
                case 106:
                    return "";
                case 107:
                    return "";
                case 108:
                    return "";
                case 109:
                    return "";
                case 110:
                    return "";
                case 111:
                    return "";
                case 112:
                    return "";
                case 113:
                    return "";
                case 114:
                    return "";
                case 115:
                    return "";
                case 116:
                    return "";
                case 117:
                    return "";
                case 118:
                    return "";
                case 119:
                    return "";
                case 120:
                    return "";
                case 121:
                    return "";
                case 122:
                    return "";
                case 123:
                    return "";
                case 124:
                    return "";
                case 125:
                    return "";
                case 126:
                    return "";
                case 127:
                    return "";
            }
            // Reached for code 0 and for codes 128 to 255, which have no case.
            return "";
        }

        /// <summary>
        /// Classifies a code by range alone. Codes 0 to 7, 9 to 13, 15 to 23, 28, 29 and 32 to 95
        /// count as errors, while 8, 14, 24 to 27, 30, 31 and 96 to 255 do not. Code 0 also returns
        /// true, so callers must rule out zero first, as CheckResponseCodeErrors does. The method
        /// is static and never touches the context.
        /// </summary>
        public static bool IsResponseCodeError(byte responseCode)
        {
            // && binds tighter than ||, so the unparenthesized last clause is still read as the
            // single range 32 to 95.
            if (responseCode <= 7 || (9 <= responseCode && responseCode <= 13) || (15 <= responseCode && responseCode <= 23) || (28 <= responseCode && responseCode <= 29) || 32 <= responseCode && responseCode <= 95)
            {
                return true;
            }
            return false;
        }

    }
}

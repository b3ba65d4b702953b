/*
 * Turns error strings and exceptions into the error code and message out-parameters used across
 * the connector's methods.
 */
using System;
using System.Security.Cryptography;

namespace Gardavik.Connector.Client
{
    public static class Error
    {
        internal const string ErrorOverig199 = "199-Overige foutmelding: ";
        /// <summary>
        /// Expects a string that starts with a three-digit code. For "199-Overige foutmelding: "
        /// errorCode becomes 199 and errorMessage "-Overige foutmelding: ", keeping the dash. A
        /// string shorter than three characters throws, and a non-numeric prefix sets errorCode to
        /// 0.
        /// </summary>
        public static void SetError(string error, ref int errorCode, ref string errorMessage)
        {
            int.TryParse(error.Substring(0, 3), out errorCode);
            errorMessage = error.Substring(3);
        }

        internal static void SetExceptionError(Exception ex, out bool successful, out int errorOut, out string message, bool log)
        {
            SetExceptionError(ex, string.Empty, out successful, out errorOut, out message, log);
        }

        internal static void SetExceptionError(Exception ex, string error, out bool successful, out int errorOut, out string message, bool log)
        {
            // With no error text given, the result falls back to code 199, and the exception
            // message is appended after that text.
            if (string.IsNullOrEmpty(error))
            {
                error = ErrorOverig199;
            }
            successful = false;
            errorOut = 0;
            message = string.Empty;
            Error.SetError(error, ref errorOut, ref message);
            message += ex.Message;
            if(log)
            {
                Connector.Log.Error(ex.Message);
            }
        }
    }   
}

/*
 * Turns coded error texts into failure results. Each constant holds a numeric code, a dash and a
 * message. SetError splits such a text with ErrorSplitter and logs it. It then writes the code,
 * the message with any extra text, and a false success flag, either into an IReturnValue or into
 * ref variables. All SetError overloads end in the five-parameter one. SetExceptionError defaults
 * to ErrOverig and appends the exception's message after the parsed text.
 */
namespace Gardavik.Connector.Webservice
{
    using System;
    using System.Text.RegularExpressions;

    using log4net;

    public static class Errors
    {
        public const string ErrNotLoggedIn = "201-Login failed. ";

        public const string ErrNotConnectedConnector = "202-No connection to Gardavik connector: ";

        public const string ErrAllreadyConnectedConnector = "204-Already connected to Gardavik connector";

        public const string ErrNoEenheid = "205-De eenheid waarop het adres gekoppeld moet woren is niet ingevuld";

        public const string ErrDisconnectsConnector = "210-Error closing connection with the connector";

        public const string ErrSetAddressFields = "260-Niet alle verplichte adresvelden van een object zijn ingevuld (eenheid, postcode, huisnummer)";
        public const string ErrSetNewAddressFieldContents = "261-{0} is er geen of een onjuiste waarde ingevuld. Het object is wel aangemaakt, maar het veld is leeg gelaten.\n";
        public const string ErrSetExistingAddressFieldContents = "262-{0} is er geen of een onjuiste waarde ingevuld. Voor de overige velden is de waarde wel aangepast.\n";
        
        
        public const string ErrOverig = "299-overige foutmelding";

        private const string ErrorCodeGroup = "code";

        private const string ErrorMessageGroup = "message";

        /// <summary>
        /// Splits "201-Login failed. " into code "201" and message "Login failed. ". Text without
        /// leading digits and a dash does not match. Without Multiline, $ also matches before a
        /// final newline, so the trailing "\n" of the 26x messages stays out of the message group.
        /// </summary>
        private static readonly Regex ErrorSplitter = new Regex(@"^(?<code>\d+)-(?<message>.+)$", RegexOptions.Compiled | RegexOptions.IgnoreCase);

        private static readonly ILog Log = LogManager.GetLogger(typeof(SoapConnector));

        public static void SetError(string error, string extraError, IReturnValue returnValue)
        {
            // The five-parameter overload sets all three locals before they are copied into
            // returnValue.
            bool successful = false;
            string errorMessage = string.Empty;
            int errorCode = 0;
            SetError(error, extraError, ref successful, ref errorCode, ref errorMessage);
            returnValue.ErrorCode = errorCode;
            returnValue.ErrorMessage = errorMessage;
            returnValue.Succesful = successful;
        }

        public static void SetError(string error, IReturnValue returnValue)
        {
            SetError(error, string.Empty, returnValue);
        }

        public static void SetError(string error, ref bool successful, ref int errorCode, ref string errorMessage)
        {
            SetError(error, string.Empty, ref successful, ref errorCode, ref errorMessage);
        }

        /// <summary>
        /// Always sets successful to false. For example, ErrNotLoggedIn with the extra text "user
        /// x" gives code 201 and message "Login failed.  user x". The two spaces appear because the
        /// constant ends in a space and one more is inserted.
        /// </summary>
        public static void SetError(string error, string extraError, ref bool successful, ref int errorCode, ref string errorMessage)
        {
            successful = false;
            bool errorParsed = false;
            try
            {
                Match errorCodeMatch = ErrorSplitter.Match(error);
                if (errorCodeMatch.Success)
                {
                    // A code with digits beyond the int range throws OverflowException. The empty
                    // catch swallows it, so the 199 fallback applies.
                    errorCode = int.Parse(errorCodeMatch.Groups[ErrorCodeGroup].Value);
                    errorMessage = errorCodeMatch.Groups[ErrorMessageGroup].Value + " " + extraError;

                    Log.Error(error);

                    errorParsed = true;
                }
            }
            catch
            {
            }

            // Reached when the text is null (Regex.Match throws), when it is not in
            // code-dash-message form, or when the code overflows. The raw text is kept after a
            // fixed prefix.
            if (!errorParsed)
            {
                errorCode = 199;
                errorMessage = "Fout bij het parsen van de error:" + error;

                Log.Error(errorMessage);
            }
        }

        public static void SetExceptionError(Exception ex, IReturnValue returnValue)
        {
            SetExceptionError(ex, string.Empty, returnValue);
        }

        public static void SetExceptionError(Exception ex, string error, IReturnValue returnValue)
        {
            if (string.IsNullOrEmpty(error))
            {
                error = ErrOverig;
            }

            // SetError overwrites these resets straight away. With ErrOverig the result is code
            // 299 and message "overige foutmelding " followed by ex.Message.
            returnValue.Succesful = false;
            returnValue.ErrorCode = 0;
            returnValue.ErrorMessage = string.Empty;
            SetError(error, returnValue);
            returnValue.ErrorMessage += ex.Message;

            Log.Error(ex.Message);
        }
    }
}

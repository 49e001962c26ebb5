/*
 * Maps three numeric communication error codes to localized message strings, with a fallback
 * message for every other code. The lookup table is built once in the static constructor from
 * Resources.Strings, so the messages follow the current resource culture at that time.
 */
using System.Collections.Generic;

namespace Environmental_DustTrak_Checkout.Services
{
    public static class CommunicationErrors
    {
        public const int Err_Invalid_Address = 1;
        public const int Err_Unknown_Address = 2;
        public const int Err_Command_Failed = 3;

        private static Dictionary<int, string> errs;

        static CommunicationErrors()
        {
            errs = new Dictionary<int, string>() { 
                                                    { Err_Invalid_Address, Resources.Strings.T_Invalid_address},
                                                    { Err_Unknown_Address, Resources.Strings.T_Unknown_address},
                                                    { Err_Command_Failed, Resources.Strings.T_Command_failed}
            };
       }

        /// <summary>
        /// Example: GetErrorString(2) returns the T_Unknown_address text, while 0 or 4 returns the
        /// T_Unknown_error text.
        /// </summary>
        public static string GetErrorString(int errCode)
        {
            string result;
            if (errs.ContainsKey(errCode))
            {
                result = errs[errCode];
            }
            else
            {
                result = Resources.Strings.T_Unknown_error;
            }

            return result;
        }
    }
}

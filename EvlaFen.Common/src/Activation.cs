/*
 * Builds and checks activation codes and sends activation data to the web service. GetAccessCode
 * turns an installation id and the machine's MAC address into a 25-character code in five
 * dash-separated groups. GenerateRegistrationKey maps such a code to a key by a fixed, seeded
 * reordering plus a character substitution, and ValidateRegistrationKey compares a key against
 * that result. SendActivationData probes the service with TestActivationUrl first, then sends the
 * user's details with the access code and email encrypted, taking both service paths from
 * Configuration.Current.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Net.Http;
using System.Security.Cryptography;
using System.Web.Script.Serialization;
using System.Web;
using System.Text.RegularExpressions;

namespace EvlaFen.Common
{
    public class Activation
    {
        /// <summary>
        /// Substitution alphabet: a character's index in this string selects its replacement at the
        /// same index in RegistrationHash2. Both strings must keep the same length, and this one
        /// must contain every character an access code can hold.
        /// </summary>
        private static string RegistrationHash1 = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ-";
        private static string RegistrationHash2 = "0MDHEWV6914IJBKTXGNZL2AO85FUPQCRY4S7-";

        /// <summary>
        /// Same shape that GetAccessCode produces: five groups of five uppercase letters or digits,
        /// such as AAAAA-BBBBB-CCCCC-DDDDD-EEEEE.
        /// </summary>
        static System.Text.RegularExpressions.Regex m_AccessCode = new Regex("^[A-Z0-9]{5}\\-[A-Z0-9]{5}\\-[A-Z0-9]{5}\\-[A-Z0-9]{5}\\-[A-Z0-9]{5}$", RegexOptions.Compiled);

        /// <summary>
        /// Reachability probe: any exception from the GET, timeout included, is logged as a warning
        /// and turned into false, so callers never see it.
        /// </summary>
        public static bool TestActivationUrl(string webServiceUrl, TimeSpan timeout)
        {
            var pars = new Dictionary<string,string>();
            try {
                WebApiClient.Get(CalculateTestFullUrl(webServiceUrl), pars, timeout);
                return true;
            } catch (Exception ex) {
                Logging.LogWarning(new LogException(ex).GetLogMessage());
                return false;
            }
        }

        private static string CalculateRegistrationFullUrl(string webServiceUrl)
        {
            return webServiceUrl + Configuration.Current.AzureServiceUrlActivation;
        }

        private static string CalculateTestFullUrl(string webServiceUrl)
        {
            return webServiceUrl + Configuration.Current.AzureServiceUrlTest;
        }

        /// <summary>
        /// Returns false only when no service URL is set or the probe fails. A service-side error
        /// or a transport failure after the probe is logged and rethrown instead.
        /// </summary>
        public static bool SendActivationData(string accessCode, string name, string surname, string job, string company, string activityType, string email)
        {
            var timeout = new TimeSpan(0, 0, 30); //30 sec HTTP timeout

            string webServiceUrl = Configuration.Current.AzureServiceUrl;

            if (string.IsNullOrWhiteSpace(webServiceUrl)) {
                return false;
            }
            if (!TestActivationUrl(webServiceUrl, timeout)) {
                return false;
            }
            var enc = new Encryption();

            try {
                var pars = new Dictionary<string, string>();
                // The activation path is a format template. Placeholders 0 to 4 receive the plain
                // user fields, and 5 and 6 receive the encrypted, URL-encoded access code and
                // email.
                var url = string.Format(CalculateRegistrationFullUrl(webServiceUrl), name, surname, job, company, activityType, HttpUtility.UrlEncode(enc.Encrypt(accessCode)), HttpUtility.UrlEncode(enc.Encrypt(email)));
                var resp = WebApiClient.Get(url, pars, timeout);
                var serializer = new JavaScriptSerializer();
                var respData = serializer.Deserialize<RegistrationResponseData>(resp);
                // A JSON code of "0" means success. Any other code is raised with the service's
                // message, then logged again by the catch below and rethrown.
                if (respData.code != "0") {
                    Logging.LogError(string.Format("Error in SendActivationData. Access Code: {0} - response json: {1}", accessCode, resp));
                    throw new ApplicationException(respData.message);
                }
                return true;
            } catch (Exception ex) {
                Logging.LogError(string.Format("Error in SendActivationData. Access Code: {0} - {1}", accessCode, new LogException(ex).GetLogMessage()));
                throw;
            }
        }

        /// <summary>
        /// The random draw makes the result differ between calls, so the code given to
        /// GenerateRegistrationKey must be the very one shown to the user.
        /// </summary>
        public static string GetAccessCode(string installationId, int encryptionId1, int encryptionId2)
        {
            string macAddress = Hardware.GetMACAddress();
            if ( string.IsNullOrWhiteSpace(macAddress) ) macAddress = "1234567890";
            var enc = new Encryption(encryptionId1, encryptionId2);
            var encValue = enc.Encrypt(string.Format("{0}-{1}", installationId, macAddress));
            // After uppercasing, only A-Z and 0-9 survive, and short results are padded with '0'
            // up to 25. For example, 18 usable characters gain seven zeros; longer results keep
            // all their characters, and only 25 of them get drawn.
            List<char> ch = encValue.ToUpper().ToCharArray().Where(c => (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9')).ToList();
            while ( ch.Count < 25 ) ch.Add('0');

            // Ticks % 100 gives a seed from 0 to 99.
            Random rnd = new Random((int)( DateTime.Now.Ticks % 100 ));
            string retValue = "";
            // Draws without replacement and puts a dash before positions 5, 10, 15 and 20, so the
            // result has 29 characters.
            for (int i = 0; i < 25; i++) {
                if ( i > 0 && i % 5 == 0 ) retValue += "-";
                var z = rnd.Next(ch.Count);
                retValue += ch[z];
                ch.RemoveAt(z);
            }

            return retValue;
        }

        public static string GenerateRegistrationKey(string accessCode)
        {
            // Passing the pattern guarantees 25 characters, each present in RegistrationHash1, so
            // the IndexOf lookup below never returns -1.
            if ( !m_AccessCode.IsMatch(accessCode) ) throw new UserMessageException("Invalid Access Code");
            string code = accessCode.Replace("-", "");
            string retValue = "";
            // The fixed seed repeats the same sequence of positions on every call, so one access
            // code always yields the same key; ValidateRegistrationKey depends on this.
            var rnd = new Random(100);
            for ( int i = 0; i < 25; i++ ) {
                if ( i > 0 && i % 5 == 0 ) retValue += "-";
                // Each round removes the chosen character, so code shrinks from 25 characters to 1
                // and each character is used exactly once.
                var pos = rnd.Next(code.Length);
                var ch1 = code[pos];
                var ch2 = RegistrationHash2[RegistrationHash1.ToCharArray().ToList().IndexOf(ch1)];
                retValue += ch2;
                code = code.Remove(pos, 1);
            }

            return retValue;
        }

        public static bool ValidateRegistrationKey(string accessCode, string registrationKey)
        {
            // Exact, case-sensitive comparison. An access code that fails the pattern throws
            // UserMessageException here rather than returning false.
            return registrationKey == GenerateRegistrationKey(accessCode);
        }
        
        /// <summary>
        /// Shape of the service's JSON reply: code "0" means success, and message carries the error
        /// text otherwise.
        /// </summary>
        class RegistrationResponseData
        {
            public string code { set; get; }
            public string message { set; get; }
        }
    }
}

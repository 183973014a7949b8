/*
 * Fetches broadcast messages for this program version and UI language and keeps the latest result
 * in Messages. Each ReadBroadcast call replaces the stored array, with an empty one when the
 * request or parsing fails, so Messages is never null.
 */
using System;
using System.Linq;
using System.Web.Script.Serialization;

namespace EvlaFen.Common
{
    public class Broadcasting
    {
        TimeSpan _Timeout;
        public Broadcasting(TimeSpan timeout)
        {
            _Timeout = timeout;
            _Messages = new string[0];
        }

        string[] _Messages;

        class OutputData
        {
            public string Code { get; set; }
            public object Value { get; set; }
        }

        public void ReadBroadcast()
        {
            string[] messages = new string[0];
            try {
                var newUrl = Configuration.Current.AzureServiceUrl + Configuration.Current.AzureServiceUrlBroadcast;
                // Placeholder 0 of the broadcast template gets the version code, and 1 gets the
                // language from the AA.Language resource.
                var url = string.Format(newUrl, Version.Current.Code, Texts.Get("AA.Language"));
                var resp = WebApiClient.Get(url, null, _Timeout);
                var serializer = new JavaScriptSerializer();
                var respData = serializer.Deserialize<OutputData>(resp);
                if (respData != null && respData.Code == "0") {
                    messages = ((System.Collections.IEnumerable)respData.Value).Cast<string>().ToArray(); // object[] on .NET, ArrayList on Mono
                }
            } catch (Exception ex) {
                Logging.LogWarning(new LogException(ex).GetLogMessage());
            } finally {
                // Runs on success and failure alike, so a failed read also clears the earlier
                // messages.
                _Messages = messages;
            }
        }

        public string[] Messages
        {
            get
            {
                return _Messages;
            }
        }
    }
}

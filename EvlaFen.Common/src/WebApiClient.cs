/*
 * Sends a blocking HTTP GET and returns the response body as a string. Parameters are appended as
 * a query string, and the call waits synchronously for both the response and its body. A
 * non-success status or any failure comes out as a RegistrationException carrying the URL.
 * Successful calls are traced with the request and the response.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;

namespace EvlaFen.Common
{
  public class WebApiClient
  {
    public static string Get(string url, Dictionary<string, string> parameters, TimeSpan timeout)
    {
      string result = null;
      try
      {
        // Keys and values are joined as given: {a=1, b=2} turns "u" into "u?a=1&b=2".
        if (parameters != null && parameters.Count > 0)
          url = string.Format("{0}?{1}", url, string.Join("&", parameters.Select(p => p.Key + "=" + p.Value).ToArray()));

        using (HttpClient httpClient = new HttpClient())
        {
          httpClient.Timeout = timeout;
          using (var task = httpClient.GetAsync(url))
          {
            task.Wait();
            using (var taskRead = task.Result.Content.ReadAsStringAsync())
            {
              taskRead.Wait();
              // The body is read before the status check so an error can quote it. An empty body
              // falls back to the numeric code and its name, such as "404 (NotFound)".
              if (!task.Result.IsSuccessStatusCode)
              {
                if (string.IsNullOrWhiteSpace(taskRead.Result))
                  throw new RegistrationException(url, string.Format("Error in WebApiClient.Get. Url: {0} - status code: {1} ({2})", url, (int)task.Result.StatusCode, task.Result.StatusCode.ToString()));
                else
                  throw new RegistrationException(url, string.Format("Error in WebApiClient.Get. Url: {0} - Response: {1}", url, taskRead.Result));
              }
              else
              {
                result = taskRead.Result;
              }
            }
          }
        }
      }
      catch (AggregateException aggEx)
      {
        // Waiting on a task wraps failures in an AggregateException, flattened here so nested
        // inner exceptions sit at one level.
        throw new RegistrationException(url, "Error in WebApiClient.Get. Url: " + url, aggEx.Flatten());
      }
      catch (Exception ex)
      {
        // This also catches the RegistrationExceptions thrown above and wraps each one again as
        // the inner exception.
        throw new RegistrationException(url, "Error in WebApiClient.Get. Url: " + url, ex);
      }

      // Reached only after a successful response.
      Logging.LogTrace(string.Format("WebApiClient. Request: {0}. Response: {1}.", url, result));

      return result;
    }

    private class RestResponse
    {
      public RestResponseClass restResponse { get; set; }
    }
    private class RestResponseClass
    {
      public int ResultCode { get; set; }
      public string Message { get; set; }
    }
  }
}

/*
 * Sends HTTP requests through one lazily created, shared HttpClient, in both async and blocking
 * forms, and maps status codes to success or failure. Each public send goes through ProcessAsync
 * or ProcessSync. Those build a fresh message with InitializeMessage, retry on exceptions for up
 * to five attempts, and replace the client after each failure. HandleResponseCodes treats only 200
 * as success, raising OnUnauthorized on 401 and OnEventEnded on 530. Headers stored with
 * AddCommonHeader live in static state and go out with every request built afterwards.
 */
using Cysharp.Threading.Tasks;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using UnityEngine;
using static UnityEngine.Networking.UnityWebRequest;

namespace Moonfrost.Network
{
    public static class NetworkClient
    {
        /// <summary>
        /// Raised from HandleResponseCodes whenever a response carries status 401.
        /// </summary>
        public static event Action OnUnauthorized;
        /// <summary>
        /// Raised on a 530 response, or directly through MarkEventEnded.
        /// </summary>
        public static event Action OnEventEnded;

        private const bool LOG = true;
        private const int TIMOUT_MS = 10000;
        private const int MAX_RETRIES = 5;
        private const int OK_CODE = 200;
        private const int UNAUTH_CODE = 401;
        private const int NOTFOUND_CODE = 404;
        private const int LOCKED_CODE = 423;
        private const int FROZEN_CODE = 530;
        /// <summary>
        /// Copied onto every request before the per-call headers; AddCommonHeader overwrites an
        /// existing key rather than adding a second value.
        /// </summary>
        private static Dictionary<string, string> _commonHeaders = new Dictionary<string, string>();
        private static HttpClient _httpClient;
        /// <summary>
        /// Created on first use, and DisposeAndReconnect swaps in a new instance, so sends read the
        /// client through this property.
        /// </summary>
        private static HttpClient HttpClient
        {
            get
            {
                if (_httpClient == null)
                {
                    _httpClient = new HttpClient();
                }
                return _httpClient;
            }
        }

        /// <summary>
        /// Runs after each failed attempt so the next try uses a fresh client instance.
        /// </summary>
        static void DisposeAndReconnect()
        {
            _httpClient.Dispose();
            _httpClient = new HttpClient();
            Debug.LogWarning($"[MF][NetworkClient] Client Reconnect!");
        }

        public static void MarkEventEnded()
        {
            OnEventEnded?.Invoke();
        }

        #region PUBLIC METHODS
        public static void AddCommonHeader(string key, string value)
        {
            _commonHeaders[key] = value;
        }

        public async static UniTask<string> SendRequest(HttpMethod method, string url, string content = "", Dictionary<string, string> headers = null)
        {
            HttpResponseMessage response = await ProcessAsync(method, url, content, headers);
            // HandleResponseCodes runs here a second time after ProcessAsync already ran it, so a
            // 401 or 530 raises its event from both calls, and any non-200 code yields an empty
            // string.
            if(response == null || !HandleResponseCodes(response)) return string.Empty;
            var dataIn = await response.Content.ReadAsStringAsync();
            LogResponce(dataIn);
            return dataIn;
        }

        public async static UniTask<ResponseStruct> SendRequestStruct(HttpMethod method, string url, string content = "", Dictionary<string, string> headers = null)
        {
            ResponseStruct responseStruct = new ResponseStruct();
            HttpResponseMessage response = await ProcessAsync(method, url, content, headers);
            // A request that threw on every attempt leaves the struct at its default values.
            if (response == null) return responseStruct;
            // Unlike SendRequest, any status, such as 404 or 401, is returned together with its
            // body for the caller to inspect.
            responseStruct.code = (int)response.StatusCode;
            var dataIn = await response.Content.ReadAsStringAsync();
            responseStruct.message = dataIn;
            return responseStruct;
        }

        public static string SendRequestSync(HttpMethod method, string url, string content = "", Dictionary<string, string> headers = null)
        {
            // Logging is off in ProcessSync because this method logs the body itself, after the
            // status check.
            HttpResponseMessage response = ProcessSync(method, url, content, headers, false);
            if (response == null || (int)response.StatusCode != OK_CODE)
            {
                return string.Empty;
            }
            var msgTask = response.Content.ReadAsStringAsync();
            // The wait result is not checked, so Result blocks until the body is read even past
            // the timeout.
            msgTask.Wait(TIMOUT_MS);
            var dataIn = msgTask.Result;
            LogResponce(dataIn);
            return dataIn;
        }

        public static HttpResponseMessage ProcessSync(HttpMethod method, string url, string content = "", Dictionary<string, string> headers = null, bool log = true)
        {
            HttpResponseMessage msg = null;
            int currentRetries = 0;
            bool retryRequired;
            // At most five attempts: each exception raises currentRetries by one (1 to 5), and the
            // loop stops when it reaches MAX_RETRIES. Only exceptions cause a retry, so a non-200
            // response ends the loop at once.
            do
            {
                retryRequired = false;
                try
                {
                    // A new message is built on every pass because HttpClient refuses to send the
                    // same HttpRequestMessage twice.
                    var request = InitializeMessage(method, url, content, headers);
                    var async = HttpClient.SendAsync(request);
                    // Turning the timeout into an exception sends it down the same retry path as
                    // network errors.
                    if (!async.Wait(TIMOUT_MS)) throw new TimeoutException();
                    msg = async.Result;
                    // The return value is ignored here; the call logs the status and raises the
                    // status events.
                    HandleResponseCodes(msg);
                }
                catch (Exception e)
                {
                    Debug.Log(e);
                    DisposeAndReconnect();
                    currentRetries++;
                    retryRequired = currentRetries < MAX_RETRIES;
                }
            }
            while (retryRequired);
            if (log && msg != null)
            {
                var msgTask = msg.Content.ReadAsStringAsync();
                msgTask.Wait(TIMOUT_MS);
                LogResponce(msgTask.Result);
            }
            return msg;
        }

        public async static UniTask<HttpResponseMessage> ProcessAsync(HttpMethod method, string url, string content = "", Dictionary<string, string> headers = null, bool log = false)
        {
            HttpResponseMessage msg = null;
            int currentRetries = 0;
            bool retryRequired;
            do
            {
                retryRequired = false;
                try
                {
                    var request = InitializeMessage(method, url, content, headers);
                    // No TIMOUT_MS bound applies here, only the HttpClient's own timeout.
                    msg = await HttpClient.SendAsync(request);
                    HandleResponseCodes(msg);
                }
                catch (Exception e)
                {
                    Debug.Log(e);
                    DisposeAndReconnect();
                    currentRetries++;
                    retryRequired = currentRetries < MAX_RETRIES;
                }
            }
            while (retryRequired);
            // Logging is off by default here, unlike in ProcessSync.
            if (log && msg != null)
            {
                LogResponce(await msg.Content.ReadAsStringAsync());
            }
            return msg;
        }
        #endregion

        #region HELPERS
        static HttpRequestMessage InitializeMessage(HttpMethod method, string url, string content, Dictionary<string, string> headers)
        {
            HttpRequestMessage request = new HttpRequestMessage(method, url);
            // Common headers go first, then per-call ones. Headers.Add appends, so a key in both
            // dictionaries is added twice instead of the per-call value replacing it.
            PopulateRequestWithHeaders(ref request, _commonHeaders);
            PopulateRequestWithHeaders(ref request, headers);
            AttachContent(ref request, method, content);
            LogRequest(method, url);
            return request;
        }

        static void AttachContent(ref HttpRequestMessage message, HttpMethod method, string content)
        {
            // Every non-GET method gets a UTF-8 JSON body, even with empty content: a DELETE with
            // the default "" sends an empty application/json body.
            if (method != HttpMethod.Get)
                message.Content = new StringContent(content, Encoding.UTF8, "application/json");
        }

        static void PopulateRequestWithHeaders(ref HttpRequestMessage request, Dictionary<string, string> headers)
        {
            if (headers == null) return;
            foreach (string key in headers.Keys)
            {
                request.Headers.Add(key, headers[key]);
            }
        }

        static void LogRequest(HttpMethod method, string url)
        {
            Debug.LogWarning($"[MF][NetworkClient] ({method}) URL={url}");
        }

        static void LogResponce(string responce)
        {
            Debug.LogWarning($"[MF][NetworkClient] Data={responce}");
        }

        static bool HandleResponseCodes(HttpResponseMessage resp)
        {
            Debug.LogWarning($"[MF][NetworkClient] StatusCode={resp.StatusCode}");
            // Only exactly 200 counts as success, so 201 or 204 fall to the default branch and are
            // logged as errors.
            if ((int)resp.StatusCode == OK_CODE)
            {
                return true;
            }
            // 401 and 530 notify subscribers; 423 and 404 return false without an error log.
            switch ((int)resp.StatusCode)
            {
                case UNAUTH_CODE:
                    OnUnauthorized?.Invoke();
                    return false;
                case FROZEN_CODE:
                    OnEventEnded?.Invoke();
                    return false;
                case LOCKED_CODE:
                    return false;
                case NOTFOUND_CODE:
                    return false;
                default:
                    Debug.LogError($"[MF][NetworkClient] Unhandled Status Code [{(int)resp.StatusCode}]");
                    return false;
            }
        }
        #endregion
    }
}

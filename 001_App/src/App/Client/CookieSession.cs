/*
 * Keeps one HTTP session against a list of candidate hosts. A single cookie container backs the
 * HttpClient. ProbeHostsAsync picks the first host that answers and records its base URL, and each
 * request method then prefixes its relative path with that URL. Until a probe succeeds, the
 * request methods return null (CheckSuccessAsync returns false), so a probe must run first. All
 * requests take their token from one cancellation source, and cookies can also be moved to or read
 * from the WinINet store under a lock.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using App.Responses;
using Bririnor;

namespace App.Client {
    /// <summary>
    /// Keeps the cookies and the reachable host of a session with the service.
    /// </summary>
    public class CookieSession : IDisposable {
        /// <summary>
        /// Native WinINet call that writes a cookie for a URL into the per-user WinINet cookie
        /// store; CharSet.Auto resolves to the Unicode entry point on current Windows.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("wininet.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]
        static extern bool InternetSetCookie(
            string lpszUrlName, string lbszCookieName, string lpszCookieData);

        /// <summary>
        /// Native WinINet call that reads cookie data for a URL into the buffer; lpdwSize passes
        /// the buffer size in and receives the size used or needed.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("wininet.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]
        static extern bool InternetGetCookie(
            string lpszUrlName, string lpszCookieName, StringBuilder lpszCookieData, ref int lpdwSize);

        /// <summary>
        /// Not readonly, because ReleaseResources sets it to null after disposing it.
        /// </summary>
        HttpClientHandler handler;
        readonly HttpClient httpClient;
        readonly string userAgent;
        readonly SessionState sessionState;
        /// <summary>
        /// Each request reads cts.Token when it builds its options, so it stays tied to whichever
        /// source was current at that moment.
        /// </summary>
        private CancellationTokenSource cts = new CancellationTokenSource();
        /// <summary>
        /// Serializes the three cookie methods; the request methods do not take this lock.
        /// </summary>
        readonly object syncRoot = new object();
        private bool disposed = false;

        public CookieSession(string appName, List<HostEntry> hosts, string userAgent) {
            this.userAgent = userAgent;
            sessionState = CreateState(appName, hosts);
            // The handler uses the session's container, so cookies from responses and from
            // SetCookie end up in the same store.
            handler = new HttpClientHandler() {
                CookieContainer = sessionState.Cookies
            };
            // Passing false means disposing the HttpClient would leave the handler alive;
            // ReleaseResources disposes the handler itself.
            httpClient = new HttpClient(handler, false);
            httpClient.DefaultRequestHeaders.Add("User-Agent", userAgent);
        }

        private SessionState CreateState(string appName, List<HostEntry> hosts) {
            SessionState state = new SessionState() {
                AppName = appName,
                Hosts = hosts,
                Cookies = new CookieContainer(),
                CancelTS = new CancellationTokenSource(),
            };
            foreach (HostEntry h in state.Hosts) {
                if (string.IsNullOrEmpty(h.Url)) {
                    h.Url = "https://" + h.Host;
                }
            }
            return state;
        }

        public void CancelRequests() {
            // This cancels every in-flight request, because all of them take their token from this
            // one source; later requests take theirs from a new one.
            cts?.Cancel();
            cts = new CancellationTokenSource();
        }

        public async Task<bool> ProbeHostsAsync(bool force, string path) {
            // When force is false and a host has already answered, this returns true without
            // probing again. Only a true value forces a new probe.
            if (!force && !string.IsNullOrEmpty(sessionState.LastSuccessUrl)) {
                return true;
            }

            try {
                // Hosts are tried in list order and the first one that answers wins. Hosts that
                // fail before it get IsReachable false, and hosts after it keep their old flag.
                foreach (HostEntry h in sessionState.Hosts) {
                    string currentURL = h.Url + path;
                    HttpRequestOptions conn = new HttpRequestOptions("GET", currentURL, userAgent) {
                        Timeout = 15000,
                        CancelToken = cts.Token,
                    };
                    StringResponse response = await ApiClient.FetchAsync(httpClient, conn);
                    if (response.Success) {
                        h.IsReachable = true;
                        sessionState.LastSuccessUrl = h.Url;
                        return true;
                    } else {
                        h.IsReachable = false;
                    }
                }

                // Reached only when every host failed; clearing the base URL makes the request
                // methods return null until a later probe succeeds.
                sessionState.LastSuccessUrl = null;
            } catch { }

            // An exception swallowed above also lands here, and in that case LastSuccessUrl keeps
            // whatever value it had.
            return false;
        }

        /// <summary>
        /// Uses the probe's short timeout against the recorded host but changes neither
        /// LastSuccessUrl nor any host flag, and it has no catch of its own.
        /// </summary>
        public async Task<bool> CheckSuccessAsync(string url) {
            if (string.IsNullOrEmpty(sessionState.LastSuccessUrl)) {
                return false;
            }

            string currentURL = sessionState.LastSuccessUrl + url;
            HttpRequestOptions conn = new HttpRequestOptions("GET", currentURL, userAgent) {
                Timeout = 15000,
                CancelToken = cts.Token,
            };

            StringResponse response = await ApiClient.FetchAsync(httpClient, conn);
            if (response.Success) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns null without touching the network when no host is recorded, so callers must tell
        /// null apart from a failed response.
        /// </summary>
        public async Task<StringResponse> GetAsync(string url) {
            if (string.IsNullOrEmpty(sessionState.LastSuccessUrl)) {
                return null;
            }

            string currentURL = sessionState.LastSuccessUrl + url;
            HttpRequestOptions conn = new HttpRequestOptions("GET", currentURL, userAgent) {
                Timeout = 60000,
                CancelToken = cts.Token,
            };

            return await ApiClient.FetchAsync(httpClient, conn);
        }

        /// <summary>
        /// Same route as GetAsync, but ApiClient.FetchTypedAsync turns the reply into a
        /// ValidatedResponse of T.
        /// </summary>
        public async Task<ValidatedResponse<T>> GetTypedAsync<T>(string url) where T : MunjaResponseBase {
            if (string.IsNullOrEmpty(sessionState.LastSuccessUrl)) {
                return null;
            }

            string currentURL = sessionState.LastSuccessUrl + url;
            HttpRequestOptions conn = new HttpRequestOptions("GET", currentURL, userAgent) {
                Timeout = 60000,
                CancelToken = cts.Token,
            };

            return await ApiClient.FetchTypedAsync<T>(httpClient, conn);
        }

        /// <summary>
        /// POSTs use a longer timeout (120000) than GETs (60000) because they carry uploaded
        /// content.
        /// </summary>
        public async Task<StringResponse> PostContentAsync(string url, HttpContent content) {
            if (string.IsNullOrEmpty(sessionState.LastSuccessUrl)) {
                return null;
            }

            string currentURL = sessionState.LastSuccessUrl + url;
            HttpRequestOptions conn = new HttpRequestOptions("POST", currentURL, userAgent) {
                Timeout = 120000,
                CancelToken = cts.Token,
            };

            return await ApiClient.PostAsync(httpClient, conn, content);
        }

        public async Task<ValidatedResponse<T>> PostTypedContentAsync<T>(string url, HttpContent content) where T : MunjaResponseBase {
            if (string.IsNullOrEmpty(sessionState.LastSuccessUrl)) {
                return null;
            }

            string currentURL = sessionState.LastSuccessUrl + url;
            HttpRequestOptions conn = new HttpRequestOptions("POST", currentURL, userAgent) {
                Timeout = 120000,
                CancelToken = cts.Token,
            };

            return await ApiClient.PostTypedAsync<T>(httpClient, conn, content);
        }

        // x-www-form-urlencoded body sent as POST.
        public async Task<StringResponse> PostFormAsync(string url, string urlEncodedBody) {
            if (string.IsNullOrEmpty(sessionState.LastSuccessUrl)) {
                return null;
            }

            string currentURL = sessionState.LastSuccessUrl + url;
            HttpRequestOptions conn = new HttpRequestOptions("POST", currentURL, userAgent) {
                Timeout = 60000,
                CancelToken = cts.Token,
            };

            // The body is sent exactly as given, so the caller must already have URL-encoded it;
            // it goes out as UTF-8.
            return await ApiClient.PostAsync(httpClient, conn, new StringContent(urlEncodedBody, Encoding.UTF8, "application/x-www-form-urlencoded"));
        }

        /// <summary>
        /// Takes the same path as PostContentAsync; the narrower parameter type only limits what
        /// callers can pass.
        /// </summary>
        public async Task<StringResponse> PostMultipartAsync(string url, MultipartFormDataContent content) {
            if (string.IsNullOrEmpty(sessionState.LastSuccessUrl)) {
                return null;
            }

            string currentURL = sessionState.LastSuccessUrl + url;
            HttpRequestOptions conn = new HttpRequestOptions("POST", currentURL, userAgent) {
                Timeout = 120000,
                CancelToken = cts.Token,
            };

            return await ApiClient.PostAsync(httpClient, conn, content);
        }

        // Copies the session cookies into the WinINet store used by the web browser control.
        public void CopyCookiesToWininet() {
            // Needs a successful probe first: when LastSuccessUrl is null, the Uri constructor
            // throws.
            Uri uri = new Uri(sessionState.LastSuccessUrl);
            lock (syncRoot) {
                foreach (Cookie cookie in sessionState.Cookies.GetCookies(uri)) {
                    // Only the name and value are copied, under the base URL, so cookie path,
                    // expiry and flags are not carried over.
                    InternetSetCookie(sessionState.LastSuccessUrl, cookie.Name, cookie.Value);
                }
            }
        }

        /// <summary>
        /// Reads from the WinINet store, not from the session container.
        /// </summary>
        public string GetCookie(string url, string cookiename) {
            lock (syncRoot) {
                try {
                    const int nDefaultSize = 1024;
                    StringBuilder sbCookieData = new StringBuilder(nDefaultSize);
                    int iSize = nDefaultSize;

                    // The buffer holds 1024 characters; larger cookie data makes the call fail,
                    // and the method returns null, as it also does on any exception.
                    if (InternetGetCookie(url, cookiename, sbCookieData, ref iSize)) {
                        return sbCookieData.ToString();
                    }
                } catch { }
                return null;
            }
        }

        public bool SetCookie(string url, string cookiename, string cookievalue) {
            lock (syncRoot) {
                try {
                    Uri uri = new Uri(url);
                    sessionState.Cookies.Add(new Cookie(cookiename, cookievalue, "/", uri.Host) {
                        Domain = uri.Host
                    });
                } catch { }
            }

            // The result is true on every path, including when parsing the URL or adding the
            // cookie throws.
            return true;
        }

        /// <summary>
        /// The disposed flag makes repeated calls do nothing; managed members are released only
        /// when disposing is true.
        /// </summary>
        protected virtual void ReleaseResources(bool disposing) {
            if (!disposed) {
                if (disposing) {
                    if (handler != null) {
                        handler.Dispose();
                        handler = null;
                    }

                    if (cts != null) {
                        cts.Dispose();
                        cts = null;
                    }
                }

                disposed = true;
            }
        }

        /// <summary>
        /// Runs the full release path and then skips finalization for this object.
        /// </summary>
        public void Dispose() {
            ReleaseResources(true);
            GC.SuppressFinalize(this);
        }
    }
}

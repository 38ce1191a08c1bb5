using System.Threading;
using System.Net;
using System.Collections.Specialized;

namespace App.Client
{
    /// <summary>
    /// HTTP 요청 파라미터
    /// </summary>
    public class HttpRequestOptions
    {
        /// <summary>
        /// GET, POST, DELETE, PUT, ...
        /// </summary>
        public string Method { get; set; }
        /// <summary>
        /// 요청 URL
        /// </summary>
        public string Url { get; set; }
        /// <summary>
        /// 타임아웃 지정 (밀리초)
        /// </summary>
        public int Timeout { get; set; }
        /// <summary>
        /// User-Agent
        /// </summary>
        public string UserAgent { get; set; }
        /// <summary>
        /// 인증
        /// </summary>
        public ICredentials Credentials { get; set; }
        /// <summary>
        /// HTTP 헤더 추가
        /// <para>key(대소문자 구분없음) : value pair로 등록</para>
        /// </summary>
        public NameValueCollection Headers { get; set; }
        /// <summary>
        /// request 취소 매커니즘
        /// </summary>
        public CancellationToken CancelToken;
        /// <summary>
        /// 쿠키 컨테이너
        /// </summary>
        public CookieContainer CookieJar;

        /// <summary>
        /// HTTP 요청 파라미터
        /// </summary>
        /// <param name="pMethod">HTTP 요청 타입 (GET, POST, PUT, DELETE, ...)</param>
        /// <param name="pUrl">요청 URL</param>
        /// <param name="pUserAgent">User-Agent</param>
        public HttpRequestOptions(string pMethod, string pUrl, string pUserAgent)
        {
            // Only method, URL and user agent are set here. Timeout stays 0, Headers and
            // Credentials stay null, and CancelToken is the default token that never cancels, so
            // any caller that needs them has to assign them.
            this.Method = pMethod;
            this.Url = pUrl;
            this.UserAgent = pUserAgent;
        }
    }
}

using System;
using System.Net;
using System.Collections.Specialized;

namespace App.Client
{
    /// <summary>
    /// Shared result shape for every call. Success, StatusCode and headers describe the transport
    /// outcome, and subclasses add the parsed body.
    /// </summary>
    public class HttpResultBase
    {
        /// <summary>
        /// 성공유무
        /// </summary>
        public bool Success { get; set; }

        /// <summary>
        /// 요청 Method
        /// </summary>
        public string Method { get; set; }

        /// <summary>
        /// 요청 Url
        /// </summary>
        public string Url { get; set; }

        /// <summary>
        /// 응답 HttpStatusCode
        /// </summary>
        public HttpStatusCode StatusCode { get; set; }

        /// <summary>
        /// 에러 정보
        /// </summary>
        public string ErrorBody { get; set; }

        /// <summary>
        /// ContentLength
        /// </summary>
        public long ContentLength { get; set; }

        /// <summary>
        /// ContentType
        /// </summary>
        public string ContentType { get; set; }

        /// <summary>
        /// LastModified 헤더
        /// </summary>
        public DateTime LastModified { get; set; }

        /// <summary>
        /// 응답 헤더
        /// </summary>
        public NameValueCollection Headers { get; set; }

        /// <summary>
        /// ETag 헤더
        /// </summary>
        public string ETag { get; set; }

        /// <summary>
        /// 예외정보
        /// </summary>
        public Exception HttpException { get; set; }

        /// <summary>
        /// 호출 취소?
        /// </summary>
        public bool Canceled { get; set; }

        /// <summary>
        /// Http 통신 오류 데이터로 부터 HttpExceptionn 예외 객체를 생성해 낸다.
        /// </summary>
        /// <param name="pMsg">사용자가 판독하기 쉽도록 한글로 작성</param>
        /// <returns>HttpException 객체</returns>
        public virtual Exception BuildException(string pMsg)
        {
            // A caught exception wins over ErrorBody. With no caller message the original
            // exception is returned as is, so its type and stack trace survive.
            if (HttpException != null)
            {
                // The caller text goes first, e.g. "발송 실패 : timed out", so the user-facing message
                // leads.
                if (String.IsNullOrEmpty(pMsg))
                    return HttpException;
                else
                    return new HttpException(pMsg + " : " + HttpException.Message);
            }
            else if (!String.IsNullOrEmpty(ErrorBody))
            {
                // With no exception, the status code and server error body make up the message,
                // e.g. "BadRequest : invalid number".
                if (String.IsNullOrEmpty(pMsg))
                    return new HttpException(String.Format("{0} : {1}", this.StatusCode, this.ErrorBody));
                else
                    return new HttpException(String.Format("{0} : {1} : {2}", pMsg, this.StatusCode, this.ErrorBody));
            }
            else
            {
                // Used when there is neither an exception nor an error body. The status code is
                // still shown, even if it is the default value 0 because no response was ever
                // recorded.
                if (String.IsNullOrEmpty(pMsg))
                    return new HttpException(String.Format("{0} : 알 수 없는 오류입니다.", this.StatusCode));
                else
                    return new HttpException(String.Format("{0} : {1} : 알 수 없는 오류입니다.", pMsg, this.StatusCode));
            }
        }

    }
}

using App.Client;

namespace App.Responses
{
    /// <summary>
    /// Result whose body was deserialized into T. ResponseResult may be default(T) when the call
    /// failed.
    /// </summary>
    public class ResponseWrapper<T> : HttpResultBase
    {
        /// <summary>
        /// 객체를 리턴하는 API 호출 결과
        /// </summary>
        public T ResponseResult { get; set; }
    }

    /// <summary>
    /// Result whose body is kept as raw text.
    /// </summary>
    public class StringResponse : HttpResultBase
    {
        /// <summary>
        /// 문자열 바디를 리턴하는 API 호출 결과
        /// </summary>
        public string ResponseResult { get; set; }
    }
}

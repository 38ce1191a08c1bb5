/*
 * Wraps HttpClient GET, POST and download calls so that each outcome, including network errors and
 * cancellation, comes back as a result object instead of an exception. Each static method first
 * copies Method and Url from the options into a fresh result. It then sends the request, records
 * the status code, and fills Success, the content headers and either the raw body, a deserialized
 * XML object or a saved file. The typed variants deserialize the body with XmlSerializer into a T
 * derived from MunjaResponseBase and report empty or unparsable bodies through ErrorBody. No state
 * is shared between calls, and the caller supplies the HttpClient.
 */
using System;
using System.Collections.Concurrent;
using System.Net.Http;
using System.Threading.Tasks;
using System.IO;
using System.Xml.Linq;
using System.Xml.Serialization;
using App.Responses;
using Bririnor;

namespace App.Client
{
    // 비동기 요청자
    public class ApiClient
    {
        // HTTP GET 비동기
        public static async Task<StringResponse> FetchAsync(HttpClient client, HttpRequestOptions options)
        {
            // Method and Url are filled before the try, so they are on the result even when the
            // request fails.
            StringResponse result = new StringResponse();
            result.Method = options.Method;
            result.Url = options.Url;

            try
            {
                // Cancellation through options.CancelToken surfaces as an
                // OperationCanceledException and lands in the general catch below.
                HttpResponseMessage response = await client.GetAsync(options.Url, options.CancelToken);
                // StatusCode is recorded before the status check, so a failed response still
                // carries its code into the catch path.
                result.StatusCode = response.StatusCode;
                // A non-2xx status throws HttpRequestException here, which sends control to the
                // first catch.
                response.EnsureSuccessStatusCode();

                if (response.IsSuccessStatusCode)
                {
                    result.Success = true;
                    result.ContentType = response.Content.Headers.ContentType?.MediaType;
                    // ContentLength is -1 when the response has no Content-Length header, for
                    // example a chunked body.
                    result.ContentLength = response.Content.Headers.ContentLength ?? -1;
                    result.ResponseResult = await response.Content.ReadAsStringAsync();
                }
                else
                {
                    result.Success = false;
                    result.ResponseResult = await response.Content.ReadAsStringAsync();
                }
            }
            catch (HttpRequestException requestException)
            {
                // This method's catches set only HttpException and leave ErrorBody unassigned, so
                // callers of FetchAsync must read the exception itself.
                result.Success = false;
                result.HttpException = requestException;
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.HttpException = ex;
            }

            return result;
        }


        // HTTP GET 비동기
        public static async Task<ValidatedResponse<T>> FetchTypedAsync<T>(HttpClient client, HttpRequestOptions options)
            where T : MunjaResponseBase
        {
            ValidatedResponse<T> result = new ValidatedResponse<T>();
            result.Method = options.Method;
            result.Url = options.Url;

            try
            {
                HttpResponseMessage response = await client.GetAsync(options.Url, options.CancelToken);
                result.StatusCode = response.StatusCode;
                response.EnsureSuccessStatusCode();

                if (response.IsSuccessStatusCode)
                {
                    result.Success = true;
                    result.ContentType = response.Content.Headers.ContentType?.MediaType;
                    result.ContentLength = response.Content.Headers.ContentLength ?? -1;
                    String body = await response.Content.ReadAsStringAsync();

                    // An empty body is reported as a failure with a fixed message instead of being
                    // handed to the serializer.
                    if (String.IsNullOrEmpty(body))
                    {
                        result.Success = false;
                        result.ErrorBody = "응답 결과가 없습니다.";
                    }
                    else
                    {
                        // Trimming removes leading whitespace, which would otherwise stop the
                        // reader from accepting a leading XML declaration.
                        body = body.Trim();

                        using (var reader = new StringReader(body))
                        {
                            // A deserialization error is not caught here; it propagates to the
                            // outer general catch, which puts the exception message in ErrorBody.
                            var serializer = new XmlSerializer(typeof(T));
                            result.ResponseResult = (T)serializer.Deserialize(reader);
                        }

                        if (result.ResponseResult == null)
                        {
                            result.Success = false;
                            result.ErrorBody = "XML 파싱 오류 : 결과가 없습니다.";
                        }
                    }
                }
                else
                {
                    result.Success = false;
                    result.ErrorBody = await response.Content.ReadAsStringAsync();
                }
            }
            catch (HttpRequestException requestException)
            {
                result.Success = false;
                // For transport failures and non-2xx statuses, ErrorBody holds the exception
                // message.
                result.ErrorBody = requestException.Message;
                result.HttpException = requestException;
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.ErrorBody = ex.Message;
                result.HttpException = ex;
            }

            return result;
        }


        // HTTP POST 비동기
        public static async Task<StringResponse> PostAsync(HttpClient client, HttpRequestOptions options, HttpContent content)
        {
            StringResponse result = new StringResponse();
            result.Method = options.Method;
            result.Url = options.Url;

            try
            {
                // The content is supplied by the caller and sent unchanged.
                HttpResponseMessage response = await client.PostAsync(options.Url, content, options.CancelToken);
                result.StatusCode = response.StatusCode;
                response.EnsureSuccessStatusCode();

                if (response.IsSuccessStatusCode)
                {
                    result.Success = true;
                    result.ContentType = response.Content.Headers.ContentType?.MediaType;
                    result.ContentLength = response.Content.Headers.ContentLength ?? -1;
                    result.ResponseResult = await response.Content.ReadAsStringAsync();
                }
                else
                {
                    result.Success = false;
                    result.ResponseResult = await response.Content.ReadAsStringAsync();
                }
            }
            catch (HttpRequestException requestException)
            {
                result.Success = false;
                // Unlike FetchAsync, this method also copies the exception message into ErrorBody.
                result.ErrorBody = requestException.Message;
                result.HttpException = requestException;
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.ErrorBody = ex.Message;
                result.HttpException = ex;
            }

            return result;
        }


        // HTTP POST 비동기
        public static async Task<ValidatedResponse<T>> PostTypedAsync<T>(HttpClient client, HttpRequestOptions options, HttpContent content)
            where T : MunjaResponseBase
        {
            ValidatedResponse<T> result = new ValidatedResponse<T>();
            result.Method = options.Method;
            result.Url = options.Url;

            try
            {
                HttpResponseMessage response = await client.PostAsync(options.Url, content, options.CancelToken);
                result.StatusCode = response.StatusCode;
                response.EnsureSuccessStatusCode();

                if (response.IsSuccessStatusCode)
                {
                    result.Success = true;
                    result.ContentType = response.Content.Headers.ContentType?.MediaType;
                    result.ContentLength = response.Content.Headers.ContentLength ?? -1;

                    String body = await response.Content.ReadAsStringAsync();
                    // Here the body is trimmed before the empty check, so a whitespace-only
                    // response counts as empty.
                    body = body.Trim();

                    if (String.IsNullOrEmpty(body))
                    {
                        result.Success = false;
                        result.ErrorBody = "응답 결과가 없습니다.";
                    }
                    else
                    {
                        Exception parseError = null;

                        // Bodies that do not begin with '<' are first checked with
                        // XDocument.Parse. A plain-text reply fails that check, which records the
                        // error and sets ErrorBody to the raw body.
                        if (body.StartsWith("<") == false)
                        {
                            try
                            {
                                XDocument.Parse(body);
                            }
                            catch (Exception ex)
                            {
                                parseError = ex;
                                result.Success = false;
                                result.ErrorBody = "응답 오류 : " + body;
                            }
                        }

                        // Deserialization runs even after a failed pre-check. Its exception is
                        // caught locally and replaces parseError, so bad XML never reaches the
                        // outer catch.
                        using (var reader = new StringReader(body))
                        {
                            try
                            {
                                var serializer = new XmlSerializer(typeof(T));
                                result.ResponseResult = (T)serializer.Deserialize(reader);
                            }
                            catch (Exception ex)
                            {
                                parseError = ex;
                            }
                        }

                        // When nothing was deserialized, this branch overwrites any ErrorBody set
                        // by the pre-check. Example: the body "ERROR 401" fails both parses, so
                        // ErrorBody becomes the fixed message, then the serializer's exception
                        // message, then "ERROR 401", each on its own line.
                        if (result.ResponseResult == null)
                        {
                            result.Success = false;

                            if (parseError != null)
                                result.ErrorBody = "XML 파싱 오류 : 결과가 없습니다.\r\n" + parseError.Message + "\r\n" + body;
                            else
                                result.ErrorBody = "XML 파싱 오류 : 결과가 없습니다.\r\n" + body;
                        }
                    }
                }
                else
                {
                    result.Success = false;
                    result.ErrorBody = await response.Content.ReadAsStringAsync();
                }
            }
            catch (HttpRequestException requestException)
            {
                result.Success = false;
                result.ErrorBody = requestException.Message;
                result.HttpException = requestException;
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.ErrorBody = ex.Message;
                result.HttpException = ex;
            }

            return result;
        }


        // HTTP 요청 후 응답을 파일로 저장 (비동기)
        public static async Task<StringResponse> DownloadAsync(HttpClient client, HttpRequestOptions options, string filePath)
        {
            StringResponse result = new StringResponse();
            result.Method = options.Method;
            result.Url = options.Url;

            try
            {
                // The verb comes from options.Method, so a download is not limited to GET. An
                // empty or malformed method string throws while building the HttpMethod, and that
                // exception is caught below.
                using (var request = new HttpRequestMessage(new HttpMethod(options.Method), options.Url))
                {
                    HttpResponseMessage response = await client.SendAsync(request, options.CancelToken);
                    result.StatusCode = response.StatusCode;
                    response.EnsureSuccessStatusCode();

                    if (response.IsSuccessStatusCode)
                    {
                        // The body is copied as a stream into the file rather than read into
                        // ResponseResult. FileMode.Create makes a new file or truncates an
                        // existing one at filePath.
                        using (Stream source = await response.Content.ReadAsStreamAsync())
                        using (FileStream target = new FileStream(filePath, FileMode.Create))
                        {
                            await source.CopyToAsync(target);
                            target.Close();
                        }

                        // Success is set only after the copy completes, so an I/O failure such as
                        // a missing directory or a locked file is reported through the general
                        // catch. On success, ResponseResult stays unset.
                        result.Success = true;
                        result.ContentType = response.Content.Headers.ContentType?.MediaType;
                        // ContentLength is the header value, not the number of bytes written to
                        // the file.
                        result.ContentLength = response.Content.Headers.ContentLength ?? -1;
                    }
                    else
                    {
                        result.Success = false;
                        result.ResponseResult = await response.Content.ReadAsStringAsync();
                    }
                }
            }
            catch (HttpRequestException requestException)
            {
                result.Success = false;
                result.ErrorBody = requestException.Message;
                result.HttpException = requestException;
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.ErrorBody = ex.Message;
                result.HttpException = ex;
            }

            return result;
        }
    }
}

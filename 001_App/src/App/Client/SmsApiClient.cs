/*
 * Wraps a line of XML web endpoints under the base path in async C# methods. Each public operation
 * builds a request document with BuildRequest and posts it through the shared static
 * CookieSession, either as a url-encoded "munja" form field or as a multipart body with extra file
 * parts. Most calls go through PostContentAsync, which first probes the hosts, then turns a failed
 * ValidatedResponse into a logged exception and copies cookies on success. The three send methods
 * and ReportErrorAsync post to the handler directly and do their own success checks. The handler
 * is static, so every instance of this class shares one session and one dispose.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using App.Responses;
using Bririnor;

namespace App.Client
{
    /// <summary>
    /// Client for the messaging server. The constructor must run before any request, because it
    /// creates the session that every call below reads through HttpHandler.
    /// </summary>
    public class SmsApiClient : IDisposable
    {
        /// <summary>
        /// Cached from the app info and written into the VERSION element of every request.
        /// </summary>
        private readonly string appVersion;
        /// <summary>
        /// Cached from the app info and written into the PROG element of every request.
        /// </summary>
        private readonly string appName;
        /// <summary>
        /// Kept to read BasePath, which every endpoint URL is built from.
        /// </summary>
        private readonly IAppInfo appInfo;
        /// <summary>
        /// Guards Dispose so the shared handler is released at most once through this instance.
        /// </summary>
        private bool disposed;
        /// <summary>
        /// Static, so it is shared by all instances; the most recently constructed client decides
        /// which session every instance uses.
        /// </summary>
        private static CookieSession httpHandler;

        /// <summary>
        /// Public setter lets outside code swap or clear the session that all requests of every
        /// instance go through.
        /// </summary>
        public static CookieSession HttpHandler { get => httpHandler; set => httpHandler = value; }

        /// <summary>
        /// Each construction replaces the shared static session with a new one. It is built from
        /// the app name, the host list and a "name/version" string, for example "App/1.2" for name
        /// App and version 1.2.
        /// </summary>
        public SmsApiClient(IAppInfo info)
        {
            appInfo = info;
            appVersion = appInfo.AppVersion;
            appName = appInfo.AppName;
            HttpHandler = new CookieSession(appInfo.AppName, appInfo.HostList, string.Format("{0}/{1}", appInfo.AppName, appInfo.AppVersion));
        }

        /// <summary>
        /// Blocks the caller until the host probe finishes and returns its result. With force false
        /// it is called before every request sent through PostContentAsync.
        /// </summary>
        public bool CheckConnection(bool force)
        {
            // Task.Run moves the async probe off the calling context before Wait blocks on it. If
            // the probe faults, Wait throws an AggregateException instead of returning false.
            Task<bool> task = Task.Run(() => HttpHandler.ProbeHostsAsync(force, ""));
            task.Wait();
            return task.Result;
        }

        /// <summary>
        /// Cancels outstanding requests on the session. It does nothing if the session has already
        /// been cleared by Dispose.
        /// </summary>
        public void Disconnect()
        {
            HttpHandler?.CancelRequests();
        }

        /// <summary>
        /// Blocks on the success check with GetAwaiter().GetResult(), so a failure surfaces as the
        /// original exception rather than an AggregateException.
        /// </summary>
        public bool Ping() => HttpHandler.CheckSuccessAsync("").GetAwaiter().GetResult();

        /// <summary>
        /// Sends the XML request as the single url-encoded form field "munja", then defers to
        /// PostContentAsync for connection checking and error handling.
        /// </summary>
        private async Task<T> PostRequestAsync<T>(string url, string request, string title, bool ignoreError = false) where T : MunjaResponseBase
        {
            FormUrlEncodedContent content = new FormUrlEncodedContent(new Dictionary<string, string>
            {
                {"munja", request }
            });
            T response = await PostContentAsync<T>(url, content, title, ignoreError);
            return response;
        }

        /// <summary>
        /// Shared posting path. It throws WebException if the hosts are unreachable and returns
        /// null when no response object comes back. On success it copies the session cookies and
        /// returns the parsed result. On failure it returns the result when ignoreError is set, or
        /// else logs and throws.
        /// </summary>
        private async Task<T> PostContentAsync<T>(string url, HttpContent content, string title, bool ignoreError = false) where T : MunjaResponseBase
        {
            // force false lets the probe reuse its earlier state where it can. A negative result
            // stops the request before anything is posted.
            if (!CheckConnection(false))
            {
                throw new WebException("서버에 접속할 수 없습니다.");
            }
            ValidatedResponse<T> response = await HttpHandler.PostTypedContentAsync<T>(url, content);
            T result;
            // A null ValidatedResponse yields default(T), which is null for these reference
            // response types. Callers must handle that as well as exceptions.
            if (response == null)
            {
                result = default(T);
            }
            else
            {
                if (response.IsSuccess())
                {
                    // Cookies are copied only after a successful response, so a failed call leaves
                    // the previously copied cookies in place.
                    HttpHandler.CopyCookiesToWininet();
                    result = response.ResponseResult;
                }
                else
                {
                    // Only LoginAsync passes true, so a rejected login comes back as a response
                    // object the caller must inspect, rather than as an exception.
                    if (ignoreError)
                    {
                        result = response.ResponseResult;
                    }
                    else
                    {
                        // The exception is built from the per-call title. The log line ties it to
                        // the URL before it is rethrown to the caller.
                        Exception exception = response.BuildException(title);
                        AppState.LogError("XMLRESPONSE ERROR : " + url + " : " + title + " : " + exception.Message, new object[0]);
                        throw exception;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Sends the id and the encoded password to login.php. Server-side rejections are returned
        /// in the LoginResponse instead of thrown.
        /// </summary>
        public async Task<LoginResponse> LoginAsync(string id, string password)
        {
            // The key is built by concatenating four literals. EncodePassword cycles through its
            // bytes, so changing any piece changes every encoded password the server receives.
            string key = "BRIRINOR";
            key += "Excel AddIn";
            key += "Programmed By";
            key += "BRIRINOR";
            string encoded = EncodePassword(password, key);
            // EncodePassword emits only the letters A to Y, which EscapeUriString leaves
            // unchanged, so this step does not alter the value today.
            encoded = Uri.EscapeUriString(encoded);
            string request = BuildRequest("LOGIN_REQ", string.Concat(new string[]
            {
                "<ID>",
                id,
                "</ID><PWD>",
                encoded,
                "</PWD>"
            }));
            // ignoreError true: see PostContentAsync for how a failed login is returned.
            LoginResponse response = await PostRequestAsync<LoginResponse>(appInfo.BasePath + "/login.php", request, "로그인", true);
            return response;
        }

        /// <summary>
        /// Checks whether a session key is still valid for the id. Unlike login, a failure here
        /// throws.
        /// </summary>
        public async Task<LoginResponse> IsLoggedInAsync(string key, string id)
        {
            string request = BuildRequest("ISLOGIN_REQ", string.Concat(new string[]
            {
                "<KEY>",
                key,
                "</KEY><ID>",
                id,
                "</ID>"
            }));
            LoginResponse response = await PostRequestAsync<LoginResponse>(appInfo.BasePath + "/islogin.php", request, "로그인 검사", false);
            return response;
        }

        /// <summary>
        /// Only the key from the login data goes into the request header; the id is not sent.
        /// </summary>
        public async Task<EmptyResponse> LogoutAsync(LoginResponseData loginData)
        {
            string request = BuildRequest("LOGOUT_REQ", string.Concat("<KEY>", loginData.Key, "</KEY>"));
            EmptyResponse response = await PostRequestAsync<EmptyResponse>(appInfo.BasePath + "/logout.php", request, "로그아웃", false);
            return response;
        }

        /// <summary>
        /// Same key-and-id header pattern as IsLoggedInAsync, posted to the favourite-phone
        /// endpoint.
        /// </summary>
        public async Task<FavoritePhonesResponse> GetFavoritePhonesAsync(string key, string id)
        {
            string request = BuildRequest("FAVORITE_PHONELIST_REQ", string.Concat(new string[]
            {
                "<KEY>",
                key,
                "</KEY><ID>",
                id,
                "</ID>"
            }));
            FavoritePhonesResponse response = await PostRequestAsync<FavoritePhonesResponse>(appInfo.BasePath + "/readfavoritephone.php", request, "전화번호 정보", false);
            return response;
        }

        public async Task<SmsGuideResponse> GetSmsGuideAsync(string key, string id)
        {
            string request = BuildRequest("READ080GUIDE_REQ", string.Concat(new string[]
            {
                "<KEY>",
                key,
                "</KEY><ID>",
                id,
                "</ID>"
            }));
            SmsGuideResponse response = await PostRequestAsync<SmsGuideResponse>(appInfo.BasePath + "/read080guide.php", request, "SMS 가이드 정보", false);
            return response;
        }

        /// <summary>
        /// Sends an empty header, so only the command, version and program name reach the server.
        /// </summary>
        public async Task<UpdateResponse> CheckUpdateAsync()
        {
            string request = BuildRequest("CHECK_UPDATE_REQ", "");
            UpdateResponse response = await PostRequestAsync<UpdateResponse>(appInfo.BasePath + "/checkupdate.php", request, "업데이트 정보", false);
            return response;
        }

        /// <summary>
        /// Sends a reservation time for the given key and id.
        /// </summary>
        public async Task<EmptyResponse> SetSendTimeAsync(string key, string id, DateTime sendTime)
        {
            // The format writes year through minute and then a literal "00", so the seconds are
            // always sent as zero in a 14-digit value.
            string request = BuildRequest("SENDTIME_REQ", string.Format("<KEY>{0}</KEY><ID>{1}</ID><SENDTIME>{2:yyyyMMddHHmm00}</SENDTIME>", key, id, sendTime));
            EmptyResponse response = await PostRequestAsync<EmptyResponse>(appInfo.BasePath + "/sendtime.php", request, "예약시간 정보", false);
            return response;
        }

        /// <summary>
        /// Unlike the url-encoded calls, this one posts the XML as a multipart "text/xml" part in
        /// the KSC5601 encoding. The message text itself is sent in that encoding.
        /// </summary>
        public async Task<EmptyResponse> SaveMessageAsync(string key, string id, string message, bool isLms)
        {
            // LMS is written as 1 or 0 from isLms. The message is inserted verbatim, so it must
            // not break the surrounding XML.
            string request = BuildRequest("SAVEMSG_REQ", string.Concat(new string[]
            {
                "<KEY>",
                key,
                "</KEY><ID>",
                id,
                "</ID>"
            }), string.Format("<LMS>{0}</LMS><MSG>{1}</MSG>", isLms ? 1 : 0, message));
            MultipartFormDataContent content = new MultipartFormDataContent
            {
                {
                    new StringContent(request, AppState.Ksc5601Encoding, "text/xml"),
                    "munja"
                }
            };
            EmptyResponse response = await PostContentAsync<EmptyResponse>(appInfo.BasePath + "/savemsg.php", content, "문자 저장", false);
            return response;
        }

        /// <summary>
        /// Uploads one image file with the message. The file name and type sent are fixed as
        /// sendimage.jpg and jpg, whatever the file at imagePath actually is.
        /// </summary>
        public async Task<EmptyResponse> SaveMmsAsync(string key, string id, string message, string imagePath)
        {
            string request = BuildRequest("SAVEMMS_REQ", string.Concat(new string[]
            {
                "<KEY>",
                key,
                "</KEY><ID>",
                id,
                "</ID>"
            }), "<IMGTYPE>jpg</IMGTYPE><IMGFILENAME>sendimage.jpg</IMGFILENAME><MSG>" + message + "</MSG>");
            EmptyResponse result;
            // The file must exist or FileStream throws before anything is posted. The stream stays
            // open until the awaited post finishes, because StreamContent reads it while the body
            // is sent.
            using (FileStream imageStream = new FileStream(imagePath, FileMode.Open, FileAccess.Read))
            {
                MultipartFormDataContent content = new MultipartFormDataContent
                {
                    {
                        new StringContent(request, AppState.Ksc5601Encoding, "text/xml"),
                        "munja"
                    },
                    {
                        new StreamContent(imageStream),
                        "image",
                        "sendimage.jpg"
                    }
                };
                EmptyResponse response = await PostContentAsync<EmptyResponse>(appInfo.BasePath + "/savemms.php", content, "문자 저장", false);
                // Close inside the using block is followed by the using's own Dispose. Closing
                // twice has no further effect.
                imageStream.Close();
                result = response;
            }
            return result;
        }

        /// <summary>
        /// Sends the group name and count as a multipart XML part for the server to check. A
        /// rejection surfaces as an exception from PostContentAsync.
        /// </summary>
        public async Task<EmptyResponse> CheckGroupAsync(string key, string id, string groupName, int count)
        {
            string request = BuildRequest("ISGROUP_REQ", string.Concat(new string[]
            {
                "<KEY>",
                key,
                "</KEY><ID>",
                id,
                "</ID>"
            }), string.Format("<GROUPNAME>{0}</GROUPNAME><COUNT>{1}</COUNT>", groupName, count));
            MultipartFormDataContent content = new MultipartFormDataContent
            {
                {
                    new StringContent(request, AppState.Ksc5601Encoding, "text/xml"),
                    "munja"
                }
            };
            EmptyResponse response = await PostContentAsync<EmptyResponse>(appInfo.BasePath + "/isgroup.php", content, "그룹명 검사", false);
            return response;
        }

        /// <summary>
        /// Uploads a list file under the part name "senddata" with the fixed name smslist.xml.gz,
        /// which the caller is expected to have prepared in that form.
        /// </summary>
        public async Task<EmptyResponse> SaveAddressAsync(string key, string id, string groupName, int count, string listFilePath)
        {
            string request = BuildRequest("SAVEJUSO_REQ", string.Concat(new string[]
            {
                "<KEY>",
                key,
                "</KEY><ID>",
                id,
                "</ID>"
            }), string.Format("<GROUPNAME>{0}</GROUPNAME><COUNT>{1}</COUNT>", groupName, count));
            EmptyResponse result;
            // The list stream is held open across the await for the same reason as in
            // SaveMmsAsync.
            using (FileStream listStream = new FileStream(listFilePath, FileMode.Open, FileAccess.Read))
            {
                MultipartFormDataContent content = new MultipartFormDataContent
                {
                    {
                        new StringContent(request, AppState.Ksc5601Encoding, "text/xml"),
                        "munja"
                    },
                    {
                        new StreamContent(listStream),
                        "senddata",
                        "smslist.xml.gz"
                    }
                };
                EmptyResponse response = await PostContentAsync<EmptyResponse>(appInfo.BasePath + "/savejuso.php", content, "주소록 저장", false);
                listStream.Close();
                result = response;
            }
            return result;
        }

        /// <summary>
        /// Picks the command from option: Enabled maps to LMS, Forced maps to MMS, and any other
        /// value falls back to SMS.
        /// </summary>
        public async Task<RejectCountResponse> GetRejectCountAsync(SyncOption option, string key, string id)
        {
            string command = "SMS_CHECKREJECT_REQ";
            if (option == SyncOption.Enabled)
            {
                command = "LMS_CHECKREJECT_REQ";
            }
            else
            {
                if (option == SyncOption.Forced)
                {
                    command = "MMS_CHECKREJECT_REQ";
                }
            }
            string request = BuildRequest(command, string.Concat(new string[]
            {
                "<KEY>",
                key,
                "</KEY><ID>",
                id,
                "</ID>"
            }));
            // All three variants post to the same endpoint; only the command element differs.
            RejectCountResponse response = await PostRequestAsync<RejectCountResponse>(appInfo.BasePath + "/readrejecttime.php", request, "리젝트정보1", false);
            return response;
        }

        /// <summary>
        /// Uses the same option-to-command mapping as GetRejectCountAsync, but posts to the
        /// reject-phone endpoint.
        /// </summary>
        public async Task<RejectListResponse> GetRejectListAsync(SyncOption option, string key, string id)
        {
            string command = "SMS_REJECTLIST_REQ";
            if (option == SyncOption.Enabled)
            {
                command = "LMS_REJECTLIST_REQ";
            }
            else
            {
                if (option == SyncOption.Forced)
                {
                    command = "MMS_REJECTLIST_REQ";
                }
            }
            string request = BuildRequest(command, string.Concat(new string[]
            {
                "<KEY>",
                key,
                "</KEY><ID>",
                id,
                "</ID>"
            }));
            RejectListResponse response = await PostRequestAsync<RejectListResponse>(appInfo.BasePath + "/readrejectphone.php", request, "리젝트정보2", false);
            return response;
        }

        /// <summary>
        /// Same key-and-id header pattern, posted to the 080 endpoint.
        /// </summary>
        public async Task<Free080Response> GetFree080Async(string key, string id)
        {
            string request = BuildRequest("READ080_REQ", string.Concat(new string[]
            {
                "<KEY>",
                key,
                "</KEY><ID>",
                id,
                "</ID>"
            }));
            Free080Response response = await PostRequestAsync<Free080Response>(appInfo.BasePath + "/read080.php", request, "080 정보", false);
            return response;
        }

        /// <summary>
        /// Sends an SMS batch. It calls the handler directly, so unlike PostContentAsync there is
        /// no host probe first and no cookie copy after success.
        /// </summary>
        public async Task<SMSSendResponse> SendSmsAsync(string key, string id, string listFilePath, long count, string sendTime, string orgMessage, string sender, string receiver, string message)
        {
            // Seven values fill the DATA fragment in order. count, sendTime and the texts are
            // written as given, with no formatting or escaping.
            string data = string.Format("<COUNT>{0}</COUNT><SENDTIME>{1}</SENDTIME><ORGMSG>{2}</ORGMSG><SENDER>{3}</SENDER><RECEIVER>{4}</RECEIVER><MSG>{5}</MSG>", new object[]
            {
                count,
                sendTime,
                orgMessage,
                sender,
                receiver,
                message
            });
            string request = BuildRequest("SENDSMS_REQ", string.Concat(new string[]
            {
                "<KEY>",
                key,
                "</KEY><ID>",
                id,
                "</ID>"
            }), data);
            SMSSendResponse result;
            using (FileStream listStream = new FileStream(listFilePath, FileMode.Open, FileAccess.Read))
            {
                MultipartFormDataContent content = new MultipartFormDataContent
                {
                    {
                        new StringContent(request, AppState.Ksc5601Encoding, "text/xml"),
                        "munja"
                    },
                    {
                        new StreamContent(listStream),
                        "senddata",
                        "smslist.xml.gz"
                    }
                };
                // The list stream must stay open until this await completes, so it is closed only
                // afterwards.
                ValidatedResponse<SMSSendResponse> response = await SmsApiClient.HttpHandler.PostTypedContentAsync<SMSSendResponse>(appInfo.BasePath + "/sendsms.php", content);
                listStream.Close();
                // On failure the log line includes the whole DATA fragment, message text included,
                // to help trace the rejected request.
                if (response.IsSuccess())
                {
                    result = response.ResponseResult;
                }
                else
                {
                    Exception exception = response.BuildException("문자 발송");
                    AppState.LogError(string.Concat(new string[]
                    {
                        "SMS 발송 실패 : ",
                        exception.Message,
                        " : REQUEST : [",
                        data,
                        "]"
                    }), new object[0]);
                    throw exception;
                }
            }
            return result;
        }

        /// <summary>
        /// Identical to SendSmsAsync except for the LMS command, the sendlms.php endpoint and the
        /// log prefix.
        /// </summary>
        public async Task<SMSSendResponse> SendLmsAsync(string key, string id, string listFilePath, long count, string sendTime, string orgMessage, string sender, string receiver, string message)
        {
            string data = string.Format("<COUNT>{0}</COUNT><SENDTIME>{1}</SENDTIME><ORGMSG>{2}</ORGMSG><SENDER>{3}</SENDER><RECEIVER>{4}</RECEIVER><MSG>{5}</MSG>", new object[]
            {
                count,
                sendTime,
                orgMessage,
                sender,
                receiver,
                message
            });
            string request = BuildRequest("SENDLMS_REQ", string.Concat(new string[]
            {
                "<KEY>",
                key,
                "</KEY><ID>",
                id,
                "</ID>"
            }), data);
            SMSSendResponse result;
            using (FileStream listStream = new FileStream(listFilePath, FileMode.Open, FileAccess.Read))
            {
                MultipartFormDataContent content = new MultipartFormDataContent
                {
                    {
                        new StringContent(request, AppState.Ksc5601Encoding, "text/xml"),
                        "munja"
                    },
                    {
                        new StreamContent(listStream),
                        "senddata",
                        "smslist.xml.gz"
                    }
                };
                // Direct handler call again, with no prior connection check and no cookie copy.
                ValidatedResponse<SMSSendResponse> response = await SmsApiClient.HttpHandler.PostTypedContentAsync<SMSSendResponse>(appInfo.BasePath + "/sendlms.php", content);
                listStream.Close();
                if (response.IsSuccess())
                {
                    result = response.ResponseResult;
                }
                else
                {
                    Exception exception = response.BuildException("문자 발송");
                    AppState.LogError(string.Concat(new string[]
                    {
                        "LMS 발송 실패 : ",
                        exception.Message,
                        " : REQUEST : [",
                        data,
                        "]"
                    }), new object[0]);
                    throw exception;
                }
            }
            return result;
        }

        /// <summary>
        /// Sends an MMS with a list file plus any number of images. IMGCOUNT in the data equals the
        /// number of image parts attached.
        /// </summary>
        public async Task<SMSSendResponse> SendMmsAsync(string key, string id, string listFilePath, long count, string sendTime, string orgMessage, string sender, string receiver, string message, List<string> imagePaths)
        {
            // Reads imagePaths.Count while building the data, so a null list throws here before
            // any file is opened.
            string data = string.Format("<COUNT>{0}</COUNT><SENDTIME>{1}</SENDTIME><ORGMSG>{2}</ORGMSG><SENDER>{3}</SENDER><RECEIVER>{4}</RECEIVER><MSG>{5}</MSG><IMGCOUNT>{6}</IMGCOUNT>", new object[]
            {
                count,
                sendTime,
                orgMessage,
                sender,
                receiver,
                message,
                imagePaths.Count
            });
            string request = BuildRequest("SENDTMS_REQ", string.Concat(new string[]
            {
                "<KEY>",
                key,
                "</KEY><ID>",
                id,
                "</ID>"
            }), data);
            // Tracks every opened stream so the finally block can release them even if a later
            // file fails to open or the post throws.
            List<Stream> streams = new List<Stream>();
            SMSSendResponse result;
            try
            {
                MultipartFormDataContent content = new MultipartFormDataContent
                {
                    {
                        new StringContent(request, AppState.Ksc5601Encoding, "text/xml"),
                        "munja"
                    }
                };
                // Each stream is added to the list right after opening, so streams opened before a
                // failing FileStream are still closed.
                FileStream listStream = new FileStream(listFilePath, FileMode.Open, FileAccess.Read);
                streams.Add(listStream);
                content.Add(new StreamContent(listStream), "senddata", "smslist.xml.gz");
                int index = 1;
                // index starts at 1. The first image goes under the part name "image" and later
                // ones under "image2", "image3" and so on, with file names sendimage1.jpg,
                // sendimage2.jpg and onward; with three paths that gives image, image2, image3.
                foreach (string imagePath in imagePaths)
                {
                    FileStream imageStream = new FileStream(imagePath, FileMode.Open, FileAccess.Read);
                    streams.Add(imageStream);
                    string name = (index == 1) ? "image" : string.Format("image{0}", index);
                    string fileName = string.Format("sendimage{0}.jpg", index);
                    content.Add(new StreamContent(imageStream), name, fileName);
                    index++;
                }
                // The post goes to sendtms.php with the SENDTMS_REQ command.
                ValidatedResponse<SMSSendResponse> response = await SmsApiClient.HttpHandler.PostTypedContentAsync<SMSSendResponse>(appInfo.BasePath + "/sendtms.php", content);
                // Success here needs both the Success flag and a non-null result, a stricter test
                // than the IsSuccess call the SMS and LMS paths use.
                if (response.Success && response.ResponseResult != null)
                {
                    result = response.ResponseResult;
                }
                else
                {
                    Exception exception = response.BuildException("문자 발송");
                    AppState.LogError(string.Concat(new string[]
                    {
                        "MMS 발송 실패 : ",
                        exception.Message,
                        " : REQUEST : [",
                        data,
                        "]"
                    }), new object[0]);
                    throw exception;
                }
            }
            finally
            {
                // Runs whether the send succeeded or threw. The list is cleared afterwards so no
                // stream reference is kept.
                foreach (Stream stream in streams)
                {
                    stream.Close();
                    stream.Dispose();
                }
                streams.Clear();
            }
            return result;
        }

        /// <summary>
        /// Posts an error report with the phone in the header and the text in the data. It returns
        /// true on success and otherwise throws, so false is never returned.
        /// </summary>
        public async Task<bool> ReportErrorAsync(string key, string id, string phone, string contentText, string attachPath, string logZipPath)
        {
            string text = "<CONTENT>" + contentText + "</CONTENT>";
            string request = BuildRequest("SENDERROR_REQ", string.Concat(new string[]
            {
                "<KEY>",
                key,
                "</KEY><ID>",
                id,
                "</ID><PHONE>",
                phone,
                "</PHONE>"
            }), text);
            Stream logStream = null;
            Stream attachStream = null;
            bool result;
            try
            {
                MultipartFormDataContent content = new MultipartFormDataContent
                {
                    {
                        new StringContent(request, AppState.Ksc5601Encoding, "text/xml"),
                        "munja"
                    }
                };
                // The log archive is attached only when a path is given and the file exists;
                // otherwise the report goes without it and no error is raised.
                if (!string.IsNullOrEmpty(logZipPath) && File.Exists(logZipPath))
                {
                    logStream = new FileStream(logZipPath, FileMode.Open, FileAccess.Read);
                    content.Add(new StreamContent(logStream), "senddata", "logfiles.zip");
                }
                // The attachment keeps its original extension under the fixed base name
                // attachimage; for example, a path ending in shot.png is sent as attachimage.png.
                if (!string.IsNullOrEmpty(attachPath) && File.Exists(attachPath))
                {
                    string extension = Path.GetExtension(attachPath);
                    attachStream = new FileStream(attachPath, FileMode.Open, FileAccess.Read);
                    content.Add(new StreamContent(attachStream), "attach", string.Concat("attachimage", extension));
                }
                ValidatedResponse<EmptyResponse> response = await SmsApiClient.HttpHandler.PostTypedContentAsync<EmptyResponse>(appInfo.BasePath + "/senderror.php", content);
                // Uses the same two-part success test as SendMmsAsync.
                if (response.Success && response.ResponseResult != null)
                {
                    result = true;
                }
                else
                {
                    Exception exception = response.BuildException("오류 보고");
                    AppState.LogError("오류 보고 실패 : " + exception.Message, new object[0]);
                    throw exception;
                }
            }
            finally
            {
                // Either stream may still be null if its file was skipped, so each is disposed
                // only when it was opened.
                if (logStream != null) logStream.Dispose();
                if (attachStream != null) attachStream.Dispose();
            }
            return result;
        }

        /// <summary>
        /// Returns null instead of throwing when the shared session has been cleared.
        /// </summary>
        public string GetCookie(string url, string name)
        {
            string result;
            if (HttpHandler != null)
            {
                result = HttpHandler.GetCookie(url, name);
            }
            else
            {
                result = null;
            }
            return result;
        }

        /// <summary>
        /// Returns false when the shared session has been cleared; otherwise it returns the
        /// session's own result.
        /// </summary>
        public bool SetCookie(string url, string name, string value)
        {
            return HttpHandler?.SetCookie(url, name, value) ?? false;
        }

        /// <summary>
        /// Convenience overload that sends an empty DATA element.
        /// </summary>
        private string BuildRequest(string command, string head)
        {
            return BuildRequest(command, head, string.Empty);
        }

        /// <summary>
        /// Builds the request envelope: an XML declaration and CRLF, then HEAD with the command,
        /// the cached version and program name and the caller's header fragment, then DATA. head
        /// and data must already be well-formed XML fragments, because they are concatenated
        /// unchanged.
        /// </summary>
        private string BuildRequest(string command, string head, string data)
        {
            return "<?xml version=\"1.0\"?>\r\n<MUNJA><HEAD><COMMAND>" + command + "</COMMAND><VERSION>" + appVersion + "</VERSION><PROG>" + appName + "</PROG>" + head + "</HEAD><DATA>" + data + "</DATA></MUNJA>";
        }

        /// <summary>
        /// Encodes the password as EUC-KR bytes XORed with the cycled key bytes. Each result byte
        /// becomes two letters, so the output is always twice the password's byte length.
        /// </summary>
        private string EncodePassword(string password, string key)
        {
            // Uses the key's character count as the cycle length, which equals its byte count only
            // while the key has single-byte characters, as the ASCII literals in LoginAsync do.
            int keyLength = key.Length;
            byte[] passwordBytes = AppState.EucKrEncoding.GetBytes(password);
            byte[] keyBytes = AppState.EucKrEncoding.GetBytes(key);
            StringBuilder stringBuilder = new StringBuilder();
            for (int i = 0; i < passwordBytes.Length; i++)
            {
                byte passwordByte = passwordBytes[i];
                // i modulo the key length repeats the key when the password is longer than it.
                byte keyByte = keyBytes[i % keyLength];
                byte mixed = (byte)(passwordByte ^ keyByte);
                // The high letter is mixed/24 plus 'A', giving 'A' to 'K' for 0 to 255. The low
                // letter is mixed%24 plus 'B', giving 'B' to 'Y'. For example, mixed 100 gives 4
                // and 4, which become "EF".
                char high = (char)(mixed / 24 + 65);
                char low = (char)(mixed % 24 + 66);
                stringBuilder.Append(high);
                stringBuilder.Append(low);
            }
            return stringBuilder.ToString();
        }

        /// <summary>
        /// The disposed flag is per instance, but the handler is static. Disposing any one client
        /// disposes and clears the session that all other instances use.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                // The handler is released only on the explicit Dispose path, where disposing is
                // true.
                if (disposing && HttpHandler != null)
                {
                    HttpHandler.Dispose();
                    HttpHandler = null;
                }
                disposed = true;
            }
        }

        /// <summary>
        /// Standard public dispose entry point. SuppressFinalize stops a finalizer from running
        /// again for this object.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}

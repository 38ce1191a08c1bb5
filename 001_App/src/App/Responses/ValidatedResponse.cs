/*
 * Pairs the HTTP transport outcome with a parsed body whose Head reports an application-level
 * Result and Msg, and turns a non-"SUCCESS" Head into an exception message.
 */
using System;
using Bririnor;
using App.Client;

namespace App.Responses
{
    public class ValidatedResponse<T> : HttpResultBase where T : MunjaResponseBase
    {
        public T ResponseResult { get; set; }

        public bool IsSuccess()
        {
            // A missing body or Head counts as failure even when Success is true.
            if (this.Success && this.ResponseResult!=null && this.ResponseResult.Head != null && this.ResponseResult.Head.Result == "SUCCESS")
                return true;
            else
                return false;
        }

        public override Exception BuildException(string pMsg)
        {
            // A Head message is used only for a non-"SUCCESS" result; otherwise the base builds
            // the message from the exception, ErrorBody or status code.
            if (this.ResponseResult != null && this.ResponseResult.Head != null && this.ResponseResult.Head.Result != "SUCCESS")
            {
                if (String.IsNullOrEmpty(pMsg))
                    return new HttpException(this.ResponseResult.Head.Msg);
                else
                    return new HttpException(pMsg + " 오류 : " + this.ResponseResult.Head.Msg);
            }
            else
            {
                return base.BuildException(pMsg);
            }
        }
    }
}

/*
 * Counts and prices a batch of recipient rows against the logged-in user's free quota and balance.
 * Calculate walks every row and sends each selected one to CalculateMessage. There the callback
 * builds the text, its encoded byte length is measured, and the message is classed as SMS, LMS or
 * MMS. The shared counters and result flags fill as it goes, then turn into charges, a total and
 * the balance left.
 */
using Addins.Excel;
using System;
using System.Collections.Generic;

namespace Contacts
{
    class FeeCalculator
    {
        /// <summary>
        /// The message text, handed to the converter for each row.
        /// </summary>
        internal readonly string Text;
        /// <summary>
        /// Number of pictures; 1 to 3 pick the picture fee.
        /// </summary>
        internal readonly int ImageCount;
        /// <summary>
        /// Only rows with Selected set are converted and counted, but TotalCount and FlaggedCount
        /// take in every row.
        /// </summary>
        internal List<RequestData> Messages;

        #region internal Calc 결과값
        /// <summary>
        /// Read from the login data once at construction, so later changes there do not affect this
        /// instance.
        /// </summary>
        internal readonly int FreeQuota;
        internal readonly int Balance;
        /// <summary>
        /// Starts at FreeQuota in Calculate and drops by one per free short message, so with a
        /// quota of 2 and three short messages, two are free and one is charged.
        /// </summary>
        internal int RemainingFree;
        internal int TotalCount;
        internal int FlaggedCount;
        internal int ProcessedCount;
        internal int ChargedSmsCount;
        internal int FreeSmsCount;
        internal int LongCount;
        internal int MmsCount;
        internal int BalanceAfterFees;
        internal int TotalFee;
        internal int SmsCharge;
        internal int LmsCharge;
        internal int MmsCharge;
        internal bool IsColumnReplace
        {
            get => isColumnReplace;
            set => isColumnReplace = value;
        }
        #endregion
        private readonly RequestCallback callback;
        /// <summary>
        /// 결과값 Obj Insert 여부
        /// </summary>
        private readonly bool collectDetails;
        /// <summary>
        /// 결과값 Obj
        /// </summary>
        internal List<MessageRecord> Details;
        /// <summary>
        /// 결괏값
        /// </summary>
        private OptionFlags result;
        /// <summary>
        /// Once any row reports a replaced empty cell, this stays true and is passed to the
        /// callback for every later row.
        /// </summary>
        private bool option3Raised;
        private bool isColumnReplace;


        /// <summary>
        /// Details is created only when collectDetails is true; otherwise it stays null and no
        /// records are kept.
        /// </summary>
        internal FeeCalculator(string text, int imageCount, bool collectDetails, List<RequestData> requests, RequestCallback callback)
        {
            Text = text;
            ImageCount = imageCount;
            Messages = requests;
            this.callback = callback;
            this.collectDetails = collectDetails;
            FreeQuota = App.Client.AppState.User.LoginData.FreeCount;
            Balance = App.Client.AppState.User.LoginData.SaveMoney;
            if (collectDetails)
                Details = new List<MessageRecord>();
        }

        /// <summary>
        /// 계산
        /// </summary>
        internal OptionFlags Calculate()
        {
            try
            {
                // Counters are only added to and result is never cleared, so one instance gives
                // one meaningful run.
                TotalCount = Messages.Count;
                RemainingFree = FreeQuota;

                foreach (var item in Messages)
                {
                    if (item.Selected)
                    {
                        //count of select
                        ProcessedCount++;
                        // The record is null when details are off or the callback returned null;
                        // in the latter case the row still counts as processed but adds to no
                        // kind.
                        var record = this.CalculateMessage(item);
                        if (record != null && Details != null)
                            Details.Add(record);
                    }

                    //해외 알 수 없는 번호
                    if (item.IsOverseas)
                        FlaggedCount++;
                }

                // Free short messages cost nothing, e.g. 3 charged short and 1 long give 3 ×
                // SmsFee + 1 × LmsFee before any MMS part.
                SmsCharge = ChargedSmsCount * App.Client.AppState.User.LoginData.SmsFee;
                LmsCharge = LongCount * App.Client.AppState.User.LoginData.LmsFee;
                // Any ImageCount other than 1, 2 or 3 leaves MmsCharge at zero even when MmsCount
                // is positive.
                if (ImageCount == 1)
                    MmsCharge = MmsCount * App.Client.AppState.User.LoginData.MmsFee;
                else if (ImageCount == 2)
                    MmsCharge = MmsCount * App.Client.AppState.User.LoginData.Mms2Fee;
                else if (ImageCount == 3)
                    MmsCharge = MmsCount * App.Client.AppState.User.LoginData.Mms3Fee;

                TotalFee = SmsCharge + LmsCharge + MmsCharge;
                // Option1 is set only when fees exceed Balance; an exact match leaves zero and no
                // flag.
                BalanceAfterFees = Balance - TotalFee;

                if (BalanceAfterFees < 0)
                    result |= OptionFlags.Option1;

                return result;
            }
            catch (Exception ex)
            {
                App.Client.AppState.LogError($"Calc : Exception : {ex}");
                // Logged and rethrown, so the caller still gets the original exception.
                throw;
            }
        }

        /// <summary>
        /// One row's message, its decoded text and its kind.
        /// </summary>
        /// <param name="request" />
        private MessageRecord CalculateMessage(RequestData request)
        {
            ConvertedMessage converted = null;

            try
            {
                converted = callback(Text, request, option3Raised);

                if (converted == null)
                    return null;
            }
            catch (Exception ex)
            {
                App.Client.AppState.LogError($"CalcMessage : Exception : {ex}");
                throw;
            }

            if (converted.EmptyCellReplaced)
            {
                option3Raised = true;
                result |= OptionFlags.Option3;
            }
            //정렬
            if (converted.ColumnsReplaced)
                IsColumnReplace = true;

            // Line breaks are normalized and trailing whitespace trimmed before measuring, so
            // trailing blanks cannot push a message into a longer kind.
            var text = TextFormatter.NormalizeLineBreaks(converted.Text).TrimEnd();
            // Length is taken in encoded bytes, not characters, and the limits below are compared
            // against that byte count.
            var bytes = App.Client.AppState.Ksc5601Encoding.GetBytes(text);
            // Decoding the bytes back gives the text as it survives the encoding, kept as
            // DecodedText.
            var decodedText = App.Client.AppState.Ksc5601Encoding.GetString(bytes);
            var length = bytes.Length;
            MessageKind kind;

            // A nonzero ImageCount forces multimedia for every message regardless of length; the
            // 2000-byte limit still only raises a flag.
            if (ImageCount > 0)
            {
                if (length > MessageComposerPanel.LongMessageLimit) //mms
                    result |= OptionFlags.Option2;
                MmsCount++;
                kind = MessageKind.Mms;
            }
            else if (length > MessageComposerPanel.ShortMessageLimit) //lms
            {
                if (length > MessageComposerPanel.LongMessageLimit) //mms
                    result |= OptionFlags.Option2;
                LongCount++;
                kind = MessageKind.Lms;
            }
            else
            {
                // Only short messages draw on the free quota; long and multimedia ones are always
                // charged.
                kind = MessageKind.Sms;
                if ((RemainingFree > 0))
                {
                    FreeSmsCount++;
                    RemainingFree--;
                }
                else
                {
                    ChargedSmsCount++;
                }
            }
            if (collectDetails)
            {
                // Hyphens are removed for NormalizedNumber, so "12-34" becomes "1234".
                return new MessageRecord
                {
                    Text = text,
                    DecodedText = decodedText,
                    Bytes = bytes,
                    Number = request.PhoneNumber,
                    NormalizedNumber = request.PhoneNumber.Replace("-", ""),
                    Kind = kind
                };
            }
            else
            {
                return null;
            }
        }
    }
}

/*
 * Defines the payload classes that XmlSerializer fills from the DATA element of MUNJA server
 * replies, all deriving from an empty base type so one generic wrapper can carry any of them.
 * XmlElement, XmlAttribute and XmlText names map the uppercase tags onto properties.
 * LoginResponseData can also merge a later login reply into an earlier one.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

namespace Bririnor
{
	#region UseData

	/// <summary>
	/// Empty base; EmptyResponse uses it for replies without a payload.
	/// </summary>
	public class MunjaResponseData
	{

	}

	public class LoginResponseData : MunjaResponseData
	{
		[XmlElement( "KEY" )]
		public string Key { get; set; }
		[XmlElement( "NAME" )]
		public string Name { get; set; }
		[XmlElement( "PHONE" )]
		public string Phone { get; set; }

		[XmlElement( "SAVEMONEY" )]
		public int SaveMoney { get; set; }

		[XmlElement( "FREECOUNT" )]
		public int FreeCount { get; set; }

		[XmlElement( "POINT" )]
		public int Point { get; set; }

		[XmlElement( "SMSFEE" )]
		public int SmsFee { get; set; }

		[XmlElement( "LMSFEE" )]
		public int LmsFee { get; set; }

		[XmlElement( "MMSFEE" )]
		public int MmsFee { get; set; }

		[XmlElement( "MMS2FEE" )]
		public int Mms2Fee { get; set; }

		[XmlElement( "MMS3FEE" )]
		public int Mms3Fee { get; set; }

		/// <summary>
		/// Text fields change only when the incoming value is non-empty, while every numeric field
		/// is overwritten, so Key "abc" survives an empty incoming Key but Point 120 becomes 0 when
		/// the reply omitted POINT. A null argument throws InvalidDataException.
		/// </summary>
		internal void UpdateFrom( LoginResponseData loginData )
		{
			if ( loginData == null )
			{
				throw new System.IO.InvalidDataException();
			}
			if ( !string.IsNullOrEmpty( loginData.Key ) )
			{
				Key = loginData.Key;
			}
			if ( !string.IsNullOrEmpty( loginData.Name ) )
			{
				Name = loginData.Name;
			}
			if ( !string.IsNullOrEmpty( loginData.Phone ) )
			{
				Phone = loginData.Phone;
			}

			SaveMoney = loginData.SaveMoney;
			FreeCount = loginData.FreeCount;
			Point = loginData.Point;
			SmsFee = loginData.SmsFee;
			LmsFee = loginData.LmsFee;
			MmsFee = loginData.MmsFee;
			Mms2Fee = loginData.Mms2Fee;
			Mms3Fee = loginData.Mms3Fee;
		}
	}

	public class SMSSendResponseData : MunjaResponseData
	{
		[XmlElement( "SAVEMONEY" )]
		public int SaveMoney { get; set; }

		[XmlElement( "FREECOUNT" )]
		public int FreeCount { get; set; }

		[XmlElement( "USEDSAVEMONEY" )]
		public int UsedSaveMoney { get; set; }

		[XmlElement( "USEDSAVECOUNT" )]
		public int UsedSaveCount { get; set; }

		[XmlElement( "USEDFREECOUNT" )]
		public int UsedFreeCount { get; set; }
	}

	public class GuideInfo : MunjaResponseData
	{
		[XmlElement( "TOP" )]
		public string Top { get; set; }
		[XmlElement( "BOTTOM" )]
		public string Bottom { get; set; }

		[XmlElement( "FREE080" )]
		public string Free080 { get; set; }
	}

	/// <summary>
	/// AD and ELECTION each deserialize into their own GuideInfo; a missing element leaves that
	/// property null.
	/// </summary>
	public class SmsGuideResponseData : MunjaResponseData
	{
		[XmlElement( "AD" )]
		public GuideInfo AdInfo { get; set; }

		[XmlElement( "ELECTION" )]
		public GuideInfo ElectionInfo { get; set; }
	}

	public class FavoritePhonesData : MunjaResponseData
	{
		[XmlElement( "FPLIST" )]
		public List<FavoritePhoneInfo> PhoneInfo { get; set; }

		/// <summary>
		/// Only xs:boolean text such as true, false, 1 or 0 deserializes; other text makes the
		/// whole reply fail.
		/// </summary>
		[XmlElement( "READONLY" )]
		public bool IsReadOnly { get; set; }
	}

	public class RejectCountResponseData : MunjaResponseData
	{
		[XmlElement( "CHECKREJECT" )]
		public RejectCountInfo RejectCount { get; set; }
	}

	public class RejectCountInfo
	{
		[XmlElement( "COUNT" )]
		public int Count { get; set; }

		/// <summary>
		/// Kept as raw text; nothing here parses it as a date.
		/// </summary>
		[XmlElement( "DATETIME" )]
		public string LastTime { get; set; }
	}

	/// <summary>
	/// For &lt;REJECT PHONE="x"&gt;y&lt;/REJECT&gt;, Phone gets x and Value gets y.
	/// </summary>
	public class RejectPhoneInfo : MunjaResponseData
	{
		[XmlAttribute( "PHONE" )]
		public string Phone { get; set; }

		[XmlText]
		public string Value { get; set; }
	}

	[Serializable]
	public class RejectPhoneBase : MunjaResponseData
	{
		/// <summary>
		/// REJECT items sit directly under REJECTLIST with no extra wrapper element.
		/// </summary>
		[XmlElement( "REJECT" )]
		public List<RejectPhoneInfo> Rejects { get; set; }
	}

	public class RejectListResponseData : MunjaResponseData
	{
		[XmlElement( "REJECTLIST" )]
		public RejectPhoneBase RejectList { get; set; }
	}

	public class Free080ResponseData : MunjaResponseData
	{
		[XmlElement( "FREE080" )]
		public string Phone { get; set; }
	}

	#endregion
}

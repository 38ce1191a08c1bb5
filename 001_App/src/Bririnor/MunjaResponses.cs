using System.Xml;
using System.Xml.Serialization;

namespace Bririnor
{
	public class MunjaResponseBase
	{
		/// <summary>
		/// 첫번째 tag로 호출이 실행되었는지 확인하는 용도로 쓴다.
		/// Result=FAIL인 경우에 사용할 수 없으니 Head.Result == "SUCCESS"의 경우에만 사용하는 것이 좋다.
		/// </summary>
		[XmlElement( "HEAD" )]
		public MunjaResponseHead Head { get; set; }

		/// <summary>
		/// 서버로부터의 결과가 성공했는지
		/// </summary>
		public bool IsSuccess => Head != null && Head.Result == "SUCCESS";

		/// <summary>
		/// 문제에 대한 메세지
		/// </summary>
		public string Message => Head?.Msg ?? string.Empty;
	}

	/// <summary>
	/// Every reply has the root MUNJA with no namespace. Each concrete subclass repeats XmlRoot so
	/// that it deserializes from that same root.
	/// </summary>
	[XmlRoot( "MUNJA", Namespace = "", IsNullable = false )]
	public class MunjaCommonResponse<T> : MunjaResponseBase
	{
		/// <summary>
		/// 로그인 결과 등의 정보가 포함된다.
		/// Result = SUCCESS의 경우에만 사용하는 것이 좋다.
		/// </summary>
		[XmlElement( "DATA" )]
		public T Data { get; set; }

		/// <summary>
		/// Parse는 성공해서 Head.Result = SUCCESS를 가져왔고, Data도 null이 아닌 경우
		/// 사용하기 전에 다시 한번 체크해서 사용하면 안정적이다.
		/// </summary>
		public bool IsDataSuccess => Head != null && Head.Result == "SUCCESS" && Data != null;
	}

	[XmlRoot( "MUNJA", Namespace = "", IsNullable = false )]
	public class LoginResponse : MunjaCommonResponse<LoginResponseData>
	{
	}

	/// <summary>
	/// For calls where only success and message are read. DATA is ignored when empty.
	/// </summary>
	[XmlRoot( "MUNJA", Namespace = "", IsNullable = false )]
	public class EmptyResponse : MunjaCommonResponse<MunjaResponseData>
	{
	}

	[XmlRoot( "MUNJA", Namespace = "", IsNullable = false )]
	public class FavoritePhonesResponse : MunjaCommonResponse<FavoritePhonesData>
	{
	}

	[XmlRoot( "MUNJA", Namespace = "", IsNullable = false )]
	public class SmsGuideResponse : MunjaCommonResponse<SmsGuideResponseData>
	{
	}

	[XmlRoot( "MUNJA", Namespace = "", IsNullable = false )]
	public class UpdateResponse : MunjaCommonResponse<UpdateResponseData>
	{
	}

	[XmlRoot( "MUNJA", Namespace = "", IsNullable = false )]
	public class SMSSendResponse : MunjaCommonResponse<SMSSendResponseData>
	{
	}


	[XmlRoot( "MUNJA", Namespace = "", IsNullable = false )]
	public class RejectCountResponse : MunjaCommonResponse<RejectCountResponseData>
	{
	}

	[XmlRoot( "MUNJA", Namespace = "", IsNullable = false )]
	public class RejectListResponse : MunjaCommonResponse<RejectListResponseData>
	{
	}

	[XmlRoot( "MUNJA", Namespace = "", IsNullable = false )]
	public class Free080Response : MunjaCommonResponse<Free080ResponseData>
	{

	}
}

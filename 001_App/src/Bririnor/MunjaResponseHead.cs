using System.Xml.Serialization;

namespace Bririnor
{
	/// <summary>
	/// HEAD of every reply: RESULT is "SUCCESS" or "FAIL", CODE a number, MSG the text for the user.
	/// </summary>
	public class MunjaResponseHead
	{
		[XmlElement( "RESULT" )]
		public string Result { get; set; }

		[XmlElement( "CODE" )]
		public int Code { get; set; }

		[XmlElement( "MSG" )]
		public string Msg { get; set; }
	}
}

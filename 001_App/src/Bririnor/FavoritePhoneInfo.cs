using System.Xml.Serialization;

namespace Bririnor
{
	/// <summary>
	/// One FPLIST entry: a sender number the user registered. The lowest priority is preselected.
	/// </summary>
	public class FavoritePhoneInfo
	{
		[XmlElement( "NAME" )]
		public string Name { get; set; }

		[XmlElement( "PHONE" )]
		public string Phone { get; set; }

		[XmlElement( "PRIORITY" )]
		public int Priority { get; set; }
	}
}

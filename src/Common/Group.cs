using System.Collections;
using System.Xml.Serialization;
using Common;

// Im Namensraum WebServices, nicht Common: he_DistributionList hat "using System.Text.RegularExpressions;"
// und "using Common;", ein Common.Group wäre dort mehrdeutig (Regex-Klasse Group).
namespace WebServices
{
	/// <summary>
	/// Verteilerliste eines Kunden im Active Directory (Objektklasse group mit Mailadressen)
	/// </summary>
	public class Group : ObjectBase
	{
		/// <summary>Notizen (info)</summary>
		public string info { get; set; }

		/// <summary>DNs der Mitglieder (member)</summary>
		[XmlArrayItem(typeof(string))]
		public ArrayList members { get; set; }
	}
}

using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Common
{
	/// <summary>
	/// Auftrag für ein Exchange-Postfach oder die Gruppen eines Kunden; wird als XML in die Task-Tabelle geschrieben
	/// </summary>
	public class HandleMsg24MailboxCommand
	{
		public MailboxAction Action { get; set; }

		/// <summary>Betroffener Benutzer; null bei Aufträgen für den ganzen Kunden</summary>
		public Common.User User { get; set; }

		public string Customer { get; set; }

		public string Mandator { get; set; }

		public string DefaultDomain { get; set; }

		public string DefaultStore { get; set; }

		/// <summary>Name der Gruppe (z.B. Gruppe aller Benutzer des Kunden)</summary>
		public string Group { get; set; }

		/// <summary>
		/// Gibt den Auftrag als XML zurück (Daten der Task)
		/// </summary>
		public string convertToXML()
		{
			XmlSerializer serializer = new XmlSerializer(GetType());
			XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
			ns.Add(string.Empty, string.Empty);
			StringWriter text = new StringWriter();
			using (XmlWriter writer = XmlWriter.Create(text, new XmlWriterSettings { OmitXmlDeclaration = true }))
			{
				serializer.Serialize(writer, this, ns);
			}
			return text.ToString();
		}
	}
}

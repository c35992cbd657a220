using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Common
{
	/// <summary>
	/// Auftrag an das Provisioning-Backend; wird als XML in die Task-Tabelle geschrieben
	/// </summary>
	public abstract class Command
	{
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

using System.Collections;
using System.Xml.Serialization;

namespace Common.Commands
{
	/// <summary>
	/// SharePoint-Site eines Auftrags (HandleMsg24SiteCommand)
	/// </summary>
	public class Site
	{
		private readonly ArrayList existingUsers = new ArrayList();

		/// <summary>Kontingent (Speicherplatz) der Site</summary>
		public string Quota { get; set; }

		/// <summary>URL der Site</summary>
		public string Link { get; set; }

		/// <summary>Kennung des Site-Administrators</summary>
		public string SiteAdmin { get; set; }

		public string Title { get; set; }

		/// <summary>Vorlage der Site</summary>
		public string Template { get; set; }

		/// <summary>Sprache (LCID, z.B. 1031 deutsch)</summary>
		public uint Language { get; set; }

		/// <summary>Berechtigungen der Site, je Eintrag "&lt;Typ&gt; &lt;Benutzerkennung&gt;"</summary>
		[XmlArrayItem("User", typeof(string))]
		public ArrayList ExistingUsers
		{
			get { return existingUsers; }
		}
	}
}

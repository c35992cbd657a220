using System;
using System.Collections;
using System.Collections.Specialized;
using System.Data;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

namespace Common.SharePoint
{
	/// <summary>
	/// Lesezugriffe auf den SharePoint-Server (Host SharePoint_Server der Einstellungen, angemeldet mit
	/// SharePoint_Administrator / SharePoint_Password) über seine Verwaltungsseiten unter /_admin/, die XML liefern:
	/// sites (alle Site-Sammlungen), site?url=… (eine Site mit ihren Benutzern), quotas (Kontingentvorlagen).
	/// Änderungen macht das Provisioning-Backend (Aufträge HandleMsg24SiteCommand), nicht diese Klasse.
	/// </summary>
	public class SharePointUtil
	{
		/// <summary>
		/// Die Kontingentvorlagen (Speicherplatz) des Servers: Tabelle StorageSpace mit ID und Name
		/// </summary>
		public DataSet Parameter()
		{
			DataSet parameter = new DataSet("SharePointParameter");
			DataTable storageSpace = parameter.Tables.Add("StorageSpace");
			storageSpace.Columns.Add("ID", typeof(string));
			storageSpace.Columns.Add("Name", typeof(string));
			foreach (XmlElement quota in Get("quotas").SelectNodes("Quota"))
				storageSpace.Rows.Add(quota.GetAttribute("ID"), quota.GetAttribute("Name"));
			return parameter;
		}

		/// <summary>
		/// Kennungen (serverrelative URLs, z.B. "/sites/BEL1000_team") der Sites, auf deren URL der reguläre Ausdruck passt
		/// </summary>
		public StringCollection Find(string regexPattern)
		{
			Regex regex = new Regex(regexPattern, RegexOptions.IgnoreCase);
			StringCollection ids = new StringCollection();
			foreach (XmlElement site in Get("sites").SelectNodes("Site"))
			{
				string url = site.GetAttribute("Url");
				if (regex.IsMatch(url))
					ids.Add(url);
			}
			return ids;
		}

		/// <summary>
		/// Anzahl der Sites des Kunden: die Sites unter SharePoint_Link, deren Name mit "&lt;Kunde&gt;_" beginnt
		/// </summary>
		public int Count(string kunde)
		{
			string sites = new Uri(GlobalConfig.Instance.ConfigData.SharePoint_Link).AbsolutePath.TrimEnd('/');
			return Find("^" + Regex.Escape(sites + "/" + kunde + "_")).Count;
		}

		/// <summary>
		/// Eigenschaften der Site mit der Kennung id; permissions ist eine Liste von object[] { Benutzerkennung, Rolle }.
		/// ldapBase (OU des Kunden) braucht es hier nicht: der Server nennt die Benutzer schon mit ihrer Kennung (cn).
		/// Eine unbekannte Site gibt eine Ausnahme.
		/// </summary>
		public void FindSiteByID(string id, string ldapBase, out string storageSpaceId, out string language, out string link,
			out string template, out string title, out string siteAdmin, out ArrayList permissions)
		{
			XmlElement site = Get("site?url=" + Uri.EscapeDataString(id));
			storageSpaceId = site.GetAttribute("Quota");
			language = site.GetAttribute("Language");
			link = site.GetAttribute("Url");
			template = site.GetAttribute("Template");
			title = site.GetAttribute("Title");
			siteAdmin = site.GetAttribute("Owner");
			permissions = new ArrayList();
			foreach (XmlElement user in site.SelectNodes("User"))
				permissions.Add(new object[] { user.GetAttribute("Login"), user.GetAttribute("Role") });
		}

		/// <summary>
		/// Holt eine Verwaltungsseite des Servers und gibt ihr Wurzelelement zurück
		/// </summary>
		private static XmlElement Get(string page)
		{
			IGlobal config = GlobalConfig.Instance.ConfigData;
			using (WebClient client = new WebClient())
			{
				client.Encoding = Encoding.UTF8;
				client.Credentials = new NetworkCredential(config.SharePoint_Administrator, config.SharePoint_Password);
				XmlDocument document = new XmlDocument();
				document.LoadXml(client.DownloadString("http://" + config.SharePoint_Server + "/_admin/" + page));
				return document.DocumentElement;
			}
		}
	}
}

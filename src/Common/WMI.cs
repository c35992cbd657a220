using System;
using System.Collections;
using System.Collections.Specialized;
using System.Configuration;
using System.IO;
using System.Net;

namespace Common
{
	/// <summary>
	/// Abfragen an die Exchange-Server über WMI (Klasse Exchange_Mailbox im Namespace root\MicrosoftExchangeV2).
	/// Hier kein DCOM: die Abfrage geht als HTTP-Anfrage an die Adresse Exchange_WMI_Url der Einstellungen
	/// ({0} = Name des Exchange-Servers), über den Proxy der web.config; auf diesem Rechner beantwortet sie
	/// der Platzhalter stubs/Services (README).
	/// </summary>
	public class WMI
	{
		/// <summary>
		/// Grösse der Postfächer in KB (Exchange_Mailbox.Size) auf dem Server, je LegacyDN (User.Addition).
		/// Postfächer, die der Server nicht führt, fehlen im Ergebnis.
		/// </summary>
		public static Hashtable getMailboxSizes(StringCollection ids, string server, string adminUser, string adminPassword)
		{
			string query = string.Empty;
			foreach (string id in ids)
				query += (query.Length == 0 ? "?" : "&") + "LegacyDN=" + Uri.EscapeDataString(id);
			HttpWebRequest request = (HttpWebRequest)WebRequest.Create(string.Format(ConfigurationManager.AppSettings["Exchange_WMI_Url"], server) + query);
			request.Credentials = new NetworkCredential(adminUser, adminPassword);

			// Antwort: je Postfach eine Zeile "<LegacyDN>\t<Size>"
			Hashtable sizes = new Hashtable();
			using (WebResponse response = request.GetResponse())
			using (StreamReader reader = new StreamReader(response.GetResponseStream()))
			{
				string line;
				while ((line = reader.ReadLine()) != null)
				{
					int tab = line.LastIndexOf('\t');
					if (tab > 0)
						sizes[line.Substring(0, tab)] = line.Substring(tab + 1);
				}
			}
			return sizes;
		}
	}
}

using System;
using System.Collections;
using System.Configuration;
using System.DirectoryServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;

namespace Common
{
	/// <summary>
	/// Zugang zum Active Directory über LDAP für die CDO-Klassen.
	/// Server und Konto stehen in den AppSettings der web.config: LDAP_Server ("host:port"),
	/// LDAP_User (DN des Kontos; leer heisst anonym) und LDAP_Password.
	/// Unter Mono besser anonym: Monos System.DirectoryServices (Novell.Directory.Ldap) baut für jede
	/// Suche eine Verbindung auf und ab; beim Abbau einer angemeldeten Verbindung (Unbind) bringt ein
	/// Wettlauf im Lese-Thread bisweilen den ganzen Prozess zum Absturz, bei anonymer nur sehr selten.
	/// </summary>
	internal class LdapDirectory
	{
		/// <summary>
		/// Liefert den Eintrag zum DN, angemeldet mit dem Konto der Einstellungen
		/// </summary>
		internal static DirectoryEntry GetEntry(string dn)
		{
			string server = ConfigurationManager.AppSettings["LDAP_Server"];
			if (string.IsNullOrEmpty(server))
				throw new ConfigurationErrorsException("AppSetting LDAP_Server fehlt");
			string path = "LDAP://" + server + "/" + dn.Trim();
			string user = ConfigurationManager.AppSettings["LDAP_User"];
			if (string.IsNullOrEmpty(user))
				return new DirectoryEntry(path, null, null, AuthenticationTypes.Anonymous);
			return new DirectoryEntry(path, user, ConfigurationManager.AppSettings["LDAP_Password"], AuthenticationTypes.None);
		}

		/// <summary>
		/// Sucht unter dem DN und gibt die Treffer (SearchResult) zurück;
		/// ein DN, den es nicht gibt, liefert null statt einer Ausnahme
		/// </summary>
		internal static ArrayList Search(string baseDn, string filter, SearchScope scope, params string[] properties)
		{
			DirectoryEntry root = GetEntry(baseDn);
			DirectorySearcher searcher = new DirectorySearcher(root, filter, properties, scope);
			try
			{
				// ohne Grenze: unter Mono heisst SizeLimit 0 "höchstens 1000 Einträge"
				searcher.SizeLimit = int.MaxValue;
				// Active Directory gibt ohne seitenweise Suche höchstens 1000 Einträge (Mono übergeht PageSize)
				searcher.PageSize = 1000;
				ArrayList list = new ArrayList();
				try
				{
					using (SearchResultCollection results = searcher.FindAll())
					{
						foreach (SearchResult result in results)
							list.Add(result);
					}
				}
				catch (Exception e)
				{
					if (IsNoSuchObject(e))
						return null;
					throw;
				}
				return list;
			}
			finally
			{
				Close(searcher);
				Close(root);
			}
		}

		/// <summary>
		/// Schliesst die Verbindung. Monos LDAP-Client (Novell.Directory.Ldap) baut für jede Suche eine
		/// Verbindung auf und wieder ab; der Abbau wirft bisweilen eine NullReferenceException, obwohl die
		/// Suche fertig ist (vor allem bei angemeldeter Verbindung); die wird übergangen.
		/// </summary>
		internal static void Close(IDisposable connection)
		{
			try
			{
				connection.Dispose();
			}
			catch (NullReferenceException)
			{
			}
		}

		/// <summary>
		/// Gibt true zurück, wenn die Ausnahme "No such object" (LDAP-Fehler 32) meldet:
		/// unter Windows eine COMException 0x80072030, unter Mono eine Novell.Directory.Ldap.LdapException
		/// </summary>
		internal static bool IsNoSuchObject(Exception e)
		{
			COMException com = e as COMException;
			if (com != null)
				return com.ErrorCode == unchecked((int)0x80072030);
			System.Reflection.PropertyInfo resultCode = e.GetType().GetProperty("ResultCode");
			return resultCode != null && resultCode.PropertyType == typeof(int) && (int)resultCode.GetValue(e, null) == 32;
		}

		/// <summary>
		/// Maskiert einen Wert für einen LDAP-Filter (RFC 4515); mit keepWildcards bleibt * als Platzhalter
		/// </summary>
		internal static string EscapeFilterValue(string value, bool keepWildcards)
		{
			StringBuilder result = new StringBuilder();
			foreach (char c in value)
			{
				switch (c)
				{
					case '\\': result.Append("\\5c"); break;
					case '(': result.Append("\\28"); break;
					case ')': result.Append("\\29"); break;
					case '\0': result.Append("\\00"); break;
					case '*': result.Append(keepWildcards ? "*" : "\\2a"); break;
					default: result.Append(c); break;
				}
			}
			return result.ToString();
		}

		/// <summary>
		/// Gibt den ersten Wert des Attributs eines Suchergebnisses zurück (null, wenn es fehlt)
		/// </summary>
		internal static string GetValue(SearchResult result, string attribute)
		{
			ResultPropertyValueCollection values = result.Properties[attribute];
			if (values == null || values.Count == 0 || values[0] == null)
				return null;
			return values[0].ToString();
		}

		/// <summary>
		/// Schreibt die Attributtypen eines DN gross und ein Komma in einem Wert als "\,", wie das Active Directory sie liefert
		/// ("cn=Muster\2C Max,ou=y" wird "CN=Muster\, Max,OU=y"); OpenLDAP gibt DN-Werte (z.B. member) mit den klein
		/// geschriebenen Namen seines Schemas und "\2C" zurück
		/// </summary>
		internal static string ToAdForm(string dn)
		{
			dn = Regex.Replace(dn, @"\\2[Cc]", @"\,");
			return Regex.Replace(dn, @"(^|(?<!\\),)\s*(\w+)=", m => m.Groups[1].Value + m.Groups[2].Value.ToUpperInvariant() + "=");
		}

		/// <summary>
		/// Gibt alle Werte des Attributs eines Suchergebnisses als Texte zurück (leer, wenn es fehlt)
		/// </summary>
		internal static ArrayList GetValues(SearchResult result, string attribute)
		{
			ArrayList list = new ArrayList();
			ResultPropertyValueCollection values = result.Properties[attribute];
			if (values == null)
				return list;
			foreach (object value in values)
				list.Add(value.ToString());
			return list;
		}
	}
}

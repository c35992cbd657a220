using System;
using System.Collections;
using System.Configuration;
using System.DirectoryServices;
using System.Text.RegularExpressions;

namespace Common
{
	/// <summary>
	/// Berechtigungen auf Postfächer und Adressen im Active Directory.
	/// Wer auf ein Postfach zugreifen darf, steht in dessen publicDelegates (DNs der Stellvertreter):
	/// Kollegenberechtigungen eines Benutzer-Postfachs und Berechtigungen auf ein Ressourcen-Postfach sind diese
	/// Stellvertreter; der Kalender ist für den Kunden freigegeben, wenn die Gruppe aller Benutzer des Kunden
	/// (CDOUser.GROUP_ALL_USERS) Stellvertreter ist.
	/// adminUser/adminPassword: null heisst das Konto der Einstellungen (LDAP_User); ein anderes Konto unterstützt
	/// LdapDirectory nicht.
	/// </summary>
	public class CDOAccess
	{
		/// <summary>Erster RDN-Wert eines DN, z.B. "Muster\, Max" aus "CN=Muster\, Max,OU=..."</summary>
		private static readonly Regex FIRST_RDN_VALUE = new Regex(@"^[^=]*=((?:\\.|[^,])*)");

		/// <summary>
		/// true, wenn ein Eintrag des Verzeichnisses (Benutzer, Gruppe, Kontakt) die Adresse als mail oder in
		/// proxyAddresses hat. Gesucht wird unter LDAP_Root der Einstellungen.
		/// </summary>
		public static bool emailExists(string address)
		{
			string value = LdapDirectory.EscapeFilterValue(address.Trim(), false);
			string filter = "(|(mail=" + value + ")(proxyAddresses=smtp:" + value + "))";
			ArrayList results = LdapDirectory.Search(ConfigurationManager.AppSettings["LDAP_Root"], filter, SearchScope.Subtree, "cn");
			return results != null && results.Count > 0;
		}

		/// <summary>
		/// Kennungen (cn) der Benutzer, die auf das Ressourcen-Postfach userId unter ldapPath zugreifen dürfen
		/// </summary>
		public static IList getResourcePermissions(string ldapPath, string userId, string adminUser, string adminPassword)
		{
			return GetDelegates(ldapPath, userId, adminUser);
		}

		/// <summary>
		/// true, wenn der Kalender des Postfachs userId für alle Benutzer des Kunden freigegeben ist
		/// </summary>
		public static bool isCalendarPermitted(string ldapPath, string userId, string customer, string adminUser, string adminPassword)
		{
			string allUsers = string.Format(CDOUser.GROUP_ALL_USERS, customer);
			foreach (string delegateId in GetDelegates(ldapPath, userId, adminUser))
			{
				if (string.Equals(delegateId, allUsers, StringComparison.OrdinalIgnoreCase))
					return true;
			}
			return false;
		}

		/// <summary>
		/// Kennungen (cn) der Kollegen, die für das Postfach userId unter ldapPath berechtigt sind (Stellvertreter)
		/// </summary>
		public static IList GetColleagueAuthorizations(string ldapPath, string userId, string adminUser, string adminPassword)
		{
			return GetDelegates(ldapPath, userId, adminUser);
		}

		/// <summary>
		/// Die cn der Einträge in publicDelegates des Postfachs; leer, wenn es das Postfach nicht gibt
		/// </summary>
		private static IList GetDelegates(string ldapPath, string userId, string adminUser)
		{
			if (adminUser != null)
				throw new NotSupportedException("LdapDirectory meldet sich nur mit dem Konto der Einstellungen an");
			ArrayList delegates = new ArrayList();
			string filter = "(&(objectClass=user)(cn=" + LdapDirectory.EscapeFilterValue(userId, false) + "))";
			ArrayList results = LdapDirectory.Search(ldapPath, filter, SearchScope.Subtree, "publicDelegates");
			if (results == null || results.Count == 0)
				return delegates;
			ResultPropertyValueCollection values = ((SearchResult)results[0]).Properties["publicDelegates"];
			if (values == null)
				return delegates;
			foreach (object dn in values)
			{
				Match match = FIRST_RDN_VALUE.Match(LdapDirectory.ToAdForm(dn.ToString()));
				if (match.Success)
					delegates.Add(Regex.Replace(match.Groups[1].Value, @"\\(.)", "$1"));
			}
			return delegates;
		}
	}
}

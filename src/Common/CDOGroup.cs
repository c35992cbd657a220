using System;
using System.Collections;
using System.DirectoryServices;

namespace Common
{
	/// <summary>
	/// Zugriffe auf Gruppen im Active Directory
	/// </summary>
	public class CDOGroup
	{
		/// <summary>
		/// Gibt true zurück, wenn memberDn direktes Mitglied (Attribut member) der Gruppe groupDn ist;
		/// false auch dann, wenn es die Gruppe nicht gibt
		/// </summary>
		public static bool IsGroupMember(string groupDn, string memberDn)
		{
			if (string.IsNullOrEmpty(groupDn))
				throw new ArgumentException("DN der Gruppe fehlt", "groupDn");
			if (string.IsNullOrEmpty(memberDn))
				return false;
			// der Server vergleicht DNs normalisiert (Gross-/Kleinschreibung, Leerzeichen nach Kommas)
			string filter = "(&(objectClass=group)(member=" + LdapDirectory.EscapeFilterValue(memberDn.Trim(), false) + "))";
			ArrayList results = LdapDirectory.Search(groupDn, filter, SearchScope.Base, "cn");
			return results != null && results.Count > 0;
		}
	}
}

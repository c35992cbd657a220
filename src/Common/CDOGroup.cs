using System;
using System.Collections;
using System.DirectoryServices;
using WebServices;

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

		/// <summary>
		/// Anzahl der Verteilerlisten (Gruppen) unterhalb der OU ohne die eigenen Gruppen des Kunden
		/// (GRP_&lt;Kunde&gt;_*, die CustomerCreationWebService anlegt); 0, wenn es die OU nicht gibt
		/// </summary>
		public static long GetCurrentDistributionListCount(string ouDn, string kunde)
		{
			string filter = "(&(objectClass=group)(!(cn=GRP_" + LdapDirectory.EscapeFilterValue(kunde, false) + "_*)))";
			ArrayList results = LdapDirectory.Search(ouDn, filter, SearchScope.Subtree, "cn");
			return results == null ? 0 : results.Count;
		}

		/// <summary>
		/// Liest die Verteilerliste zum DN mit Mitgliedern (DNs) und Adressen; null, wenn es sie nicht gibt.
		/// Fehlende Texte werden zu leeren Texten.
		/// </summary>
		public static Group getGroupByPath(string dn)
		{
			ArrayList results = LdapDirectory.Search(dn, "(objectClass=group)", SearchScope.Base,
				"cn", "displayName", "description", "info", "mail", "proxyAddresses", "member");
			if (results == null || results.Count == 0)
				return null;

			SearchResult result = (SearchResult)results[0];
			Group group = new Group();
			group.racf = LdapDirectory.GetValue(result, "cn");
			group.displayname = LdapDirectory.GetValue(result, "displayName") ?? group.racf;
			group.description = LdapDirectory.GetValue(result, "description") ?? string.Empty;
			group.info = LdapDirectory.GetValue(result, "info") ?? string.Empty;
			group.email = LdapDirectory.GetValue(result, "mail") ?? string.Empty;
			group.emails = LdapDirectory.GetValues(result, "proxyAddresses");
			group.members = new ArrayList();
			foreach (string member in LdapDirectory.GetValues(result, "member"))
				group.members.Add(LdapDirectory.ToAdForm(member));
			group.OUFull = dn;
			return group;
		}

		/// <summary>
		/// Sucht die Verteilerlisten (Gruppen) der OU, bei denen eines der Attribute zum Muster passt
		/// (* ist Platzhalter; ein leeres Muster oder "*" findet alle). Gibt die Namen (cn) zurück;
		/// leer, wenn es die OU nicht gibt.
		/// </summary>
		public static ArrayList findGroupByName(string ouDn, string pattern, ArrayList attributes)
		{
			string condition = string.Empty;
			if (!string.IsNullOrEmpty(pattern) && pattern.Trim('*').Length > 0)
			{
				string value = LdapDirectory.EscapeFilterValue(pattern, true);
				foreach (string attribute in attributes)
				{
					if (attribute.Trim().Length > 0)
						condition += "(" + attribute.Trim() + "=" + value + ")";
				}
				condition = "(|" + condition + ")";
			}
			ArrayList names = new ArrayList();
			ArrayList results = LdapDirectory.Search(ouDn, "(&(objectClass=group)" + condition + ")", SearchScope.Subtree, "cn");
			if (results == null)
				return names;
			foreach (SearchResult result in results)
				names.Add(LdapDirectory.GetValue(result, "cn"));
			return names;
		}

		/// <summary>
		/// Legt die OU eines Kunden unter dem LDAP-Pfad des Mandanten an
		/// </summary>
		public static void createOU(string parentDn, string ou, string description)
		{
			DirectoryEntry parent = LdapDirectory.GetEntry(parentDn);
			try
			{
				DirectoryEntry entry = parent.Children.Add("OU=" + ou, "organizationalUnit");
				// unter Mono setzt Children.Add die Objektklasse nicht
				entry.Properties["objectClass"].Add("top");
				entry.Properties["objectClass"].Add("organizationalUnit");
				entry.Properties["ou"].Value = ou;
				if (!string.IsNullOrEmpty(description))
					entry.Properties["description"].Value = description;
				entry.CommitChanges();
			}
			finally
			{
				LdapDirectory.Close(parent);
			}
		}
	}
}

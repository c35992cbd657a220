using System;
using System.Collections;
using System.Collections.Specialized;
using System.DirectoryServices;

namespace Common
{
	/// <summary>
	/// Lesezugriffe auf die Benutzer (Postfächer) und OUs der Kunden im Active Directory.
	/// Ein Postfach ist ein Eintrag der Objektklasse user mit Postfachspeicher (homeMDB).
	/// </summary>
	public class CDOUser
	{
		/// <summary>
		/// Name der Gruppe aller Benutzer eines Kunden; {0} = Kunde
		/// </summary>
		public const string GROUP_ALL_USERS = "GRP_{0}_ALLUSERS";

		/// <summary>Filter für Postfach-Benutzer</summary>
		private const string MAILBOX_FILTER = "(&(objectClass=user)(homeMDB=*))";

		/// <summary>
		/// Anzahl der Postfächer unterhalb der OU (mit Unter-OUs); 0, wenn es die OU nicht gibt
		/// </summary>
		public static long getCurrentMailboxCount(string ouDn)
		{
			ArrayList results = LdapDirectory.Search(ouDn, MAILBOX_FILTER, SearchScope.Subtree, "cn");
			return results == null ? 0 : results.Count;
		}

		/// <summary>
		/// Die OUs direkt unter dem DN, jede als RDN "OU=&lt;Name&gt;" (z.B. die Kunden unter dem LDAP-Pfad des Mandanten)
		/// </summary>
		public static StringCollection GetSubOUs(string baseDn)
		{
			StringCollection ous = new StringCollection();
			ArrayList results = LdapDirectory.Search(baseDn, "(objectClass=organizationalUnit)", SearchScope.OneLevel, "ou");
			if (results == null)
				return ous;
			foreach (SearchResult result in results)
			{
				string name = LdapDirectory.GetValue(result, "ou");
				if (name != null)
					ous.Add("OU=" + name);
			}
			return ous;
		}

		/// <summary>
		/// Sucht die Postfächer eines Kunden, bei denen eines der Attribute zum Muster passt
		/// (* ist Platzhalter; ein leeres Muster oder "*" findet alle).
		/// ldapPath ist die OU des Kunden ("OU=&lt;Kunde&gt;, &lt;LDAP-Pfad&gt;") oder der LDAP-Pfad des Mandanten,
		/// unter den dann die OU des Kunden gehängt wird.
		/// Gibt eine Liste von User zurück, null, wenn es die OU des Kunden nicht gibt.
		/// </summary>
		public static IList findUserByPattern(string pattern, IList attributeNames, string ldapPath, string customer)
		{
			string baseDn = ldapPath.Trim();
			if (!string.IsNullOrEmpty(customer))
			{
				string customerRdn = "OU=" + customer.Trim();
				string firstRdn = baseDn.Split(',')[0].Replace(" ", string.Empty);
				if (!string.Equals(firstRdn, customerRdn.Replace(" ", string.Empty), StringComparison.OrdinalIgnoreCase))
					baseDn = customerRdn + "," + baseDn;
			}

			// Bedingung: eines der Attribute passt zum Muster
			string condition = string.Empty;
			if (!string.IsNullOrEmpty(pattern) && pattern.Trim('*').Length > 0 && attributeNames != null)
			{
				string value = LdapDirectory.EscapeFilterValue(pattern, true);
				foreach (string attribute in attributeNames)
				{
					if (!string.IsNullOrEmpty(attribute))
						condition += "(" + attribute.Trim() + "=" + value + ")";
				}
				if (condition.Length > 0)
					condition = "(|" + condition + ")";
			}
			string filter = "(&" + MAILBOX_FILTER + condition + ")";

			ArrayList results = LdapDirectory.Search(baseDn, filter, SearchScope.Subtree, "cn", "givenName", "sn");
			if (results == null)
				return null;
			ArrayList users = new ArrayList();
			foreach (SearchResult result in results)
			{
				User user = new User();
				user.UserId = LdapDirectory.GetValue(result, "cn");
				user.firstname = LdapDirectory.GetValue(result, "givenName");
				user.lastname = LdapDirectory.GetValue(result, "sn");
				users.Add(user);
			}
			return users;
		}

		/// <summary>
		/// Sucht die Benutzer (Objektklasse user) unter der OU des Kunden (ldapBase), bei denen eines der Attribute
		/// zum Muster passt (* ist Platzhalter; ein leeres Muster oder "*" findet alle).
		/// Gibt eine Liste von Common.BusinessObjects.SharePointUser zurück, leer, wenn es die OU nicht gibt.
		/// </summary>
		public static IList FindSharePointUserByPattern(string pattern, IList attributeNames, string ldapBase)
		{
			string condition = string.Empty;
			if (!string.IsNullOrEmpty(pattern) && pattern.Trim('*').Length > 0 && attributeNames != null)
			{
				string value = LdapDirectory.EscapeFilterValue(pattern, true);
				foreach (string attribute in attributeNames)
					condition += "(" + attribute.Trim() + "=" + value + ")";
				condition = "(|" + condition + ")";
			}
			return FindSharePointUsers(ldapBase, "(&(objectClass=user)" + condition + ")");
		}

		/// <summary>
		/// Der Benutzer mit der Kennung (cn) id unter der OU des Kunden (ldapBase); null, wenn es ihn nicht gibt
		/// </summary>
		public static Common.BusinessObjects.SharePointUser FindSharePointUserById(string ldapBase, string id)
		{
			ArrayList users = FindSharePointUsers(ldapBase, "(&(objectClass=user)(cn=" + LdapDirectory.EscapeFilterValue(id, false) + "))");
			return users.Count > 0 ? (Common.BusinessObjects.SharePointUser)users[0] : null;
		}

		private static ArrayList FindSharePointUsers(string ldapBase, string filter)
		{
			ArrayList users = new ArrayList();
			ArrayList results = LdapDirectory.Search(ldapBase, filter, SearchScope.Subtree, "cn", "givenName", "sn", "mail", "userPrincipalName");
			if (results == null)
				return users;
			foreach (SearchResult result in results)
			{
				Common.BusinessObjects.SharePointUser user = new Common.BusinessObjects.SharePointUser();
				user.UserId = LdapDirectory.GetValue(result, "cn");
				user.FirstName = LdapDirectory.GetValue(result, "givenName");
				user.LastName = LdapDirectory.GetValue(result, "sn");
				user.Email = LdapDirectory.GetValue(result, "mail");
				user.UserPrincipalName = LdapDirectory.GetValue(result, "userPrincipalName");
				users.Add(user);
			}
			return users;
		}

		/// <summary>
		/// Löscht den Eintrag zum DN samt den Einträgen direkt darunter (sofort, ohne Task)
		/// </summary>
		public static void deleteTree(string dn)
		{
			DirectoryEntry entry = LdapDirectory.GetEntry(dn);
			try
			{
				entry.DeleteTree();
			}
			finally
			{
				LdapDirectory.Close(entry);
			}
		}
	}
}

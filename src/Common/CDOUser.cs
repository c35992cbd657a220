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

		/// <summary>Filter für Benutzer-Postfächer: Postfächer ohne Ressourcentyp</summary>
		private const string USER_MAILBOX_FILTER = "(&" + MAILBOX_FILTER + "(!(" + RESOURCE_TYPE_ATTRIBUTE + "=*)))";

		/// <summary>
		/// Anzahl der Benutzer-Postfächer (ohne Ressourcen) unterhalb der OU (mit Unter-OUs); 0, wenn es die OU nicht gibt
		/// </summary>
		public static long getCurrentMailboxCount(string ouDn)
		{
			ArrayList results = LdapDirectory.Search(ouDn, USER_MAILBOX_FILTER, SearchScope.Subtree, "cn");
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
		/// Sucht die Benutzer-Postfächer (ohne Ressourcen) eines Kunden, bei denen eines der Attribute zum Muster passt
		/// (* ist Platzhalter; ein leeres Muster oder "*" findet alle).
		/// ldapPath ist die OU des Kunden ("OU=&lt;Kunde&gt;, &lt;LDAP-Pfad&gt;") oder der LDAP-Pfad des Mandanten,
		/// unter den dann die OU des Kunden gehängt wird.
		/// Gibt eine Liste von User zurück, null, wenn es die OU des Kunden nicht gibt.
		/// </summary>
		public static IList findUserByPattern(string pattern, IList attributeNames, string ldapPath, string customer)
		{
			string filter = "(&" + USER_MAILBOX_FILTER + PatternCondition(pattern, attributeNames) + ")";
			return FindUsers(CustomerBase(ldapPath, customer), filter);
		}

		/// <summary>Attribut mit dem Typ eines Ressourcen-Postfachs ("&lt;ResTypeID&gt;;&lt;Text&gt;", User.RmbType)</summary>
		private const string RESOURCE_TYPE_ATTRIBUTE = "extensionAttribute10";

		/// <summary>Filter für Ressourcen-Postfächer: Postfächer mit einem Ressourcentyp</summary>
		private const string RESOURCE_FILTER = "(&(objectClass=user)(homeMDB=*)(" + RESOURCE_TYPE_ATTRIBUTE + "=*))";

		/// <summary>Die Attribute, aus denen ReadUser einen User füllt</summary>
		private static readonly string[] USER_ATTRIBUTES = { "cn", "givenName", "sn", "title", "street", "postalCode", "l",
			"telephoneNumber", "mobile", "facsimileTelephoneNumber", "pager", "info", "description", "company", "displayName",
			"sAMAccountName", "extensionAttribute9", "extensionAttribute13", RESOURCE_TYPE_ATTRIBUTE, "legacyExchangeDN",
			"msExchHomeServerName", "mDBOverQuotaLimit" };

		/// <summary>
		/// Anzahl der Ressourcen-Postfächer unterhalb der OU (mit Unter-OUs); 0, wenn es die OU nicht gibt
		/// </summary>
		public static long GetCurrentResourceMailboxCount(string ouDn)
		{
			ArrayList results = LdapDirectory.Search(ouDn, RESOURCE_FILTER, SearchScope.Subtree, "cn");
			return results == null ? 0 : results.Count;
		}

		/// <summary>
		/// Sucht die Ressourcen-Postfächer unter ldapPath (OU des Kunden), bei denen eines der Attribute zum Muster passt
		/// (wie findUserByPattern); mit typeId nur die Ressourcen dieses Typs (RmbType beginnt mit typeId + delimiter).
		/// Gibt eine Liste von User zurück, null, wenn es die OU nicht gibt.
		/// </summary>
		public static IList findResourceByPattern(string pattern, IList attributeNames, string typeId, string ldapPath, string delimiter)
		{
			string type = string.Empty;
			if (!string.IsNullOrEmpty(typeId))
				type = "(" + RESOURCE_TYPE_ATTRIBUTE + "=" + LdapDirectory.EscapeFilterValue(typeId + delimiter, false) + "*)";
			string filter = "(&" + RESOURCE_FILTER + type + PatternCondition(pattern, attributeNames) + ")";
			return FindUsers(ldapPath, filter);
		}

		/// <summary>
		/// Liest das Postfach mit der Kennung (cn) unter ldapPath (OU des Kunden): den Benutzer, seine SMTP-Adressen
		/// ("name@domain", aus proxyAddresses) und die primäre davon. Alle drei sind null, wenn es das Postfach nicht gibt.
		/// </summary>
		public static void findUserById(string ldapPath, string id, out User u, out IList emails, out string primarySmtp)
		{
			FindById(ldapPath, MAILBOX_FILTER, id, out u, out emails, out primarySmtp);
		}

		/// <summary>
		/// Wie findUserById, für ein Ressourcen-Postfach (mit RmbType)
		/// </summary>
		public static void findResourceById(string ldapPath, string id, out User u, out IList emails, out string primarySmtp)
		{
			FindById(ldapPath, RESOURCE_FILTER, id, out u, out emails, out primarySmtp);
		}

		/// <summary>
		/// Kenndaten der Postfächer eines Kunden, je Postfach ein string[]: Kennung, Anzeigename, primäre Adresse,
		/// Exchange-Server, Warngrenze und Sendegrenze in KB (mDBStorageQuota, mDBOverQuotaLimit; -1 = keine Grenze).
		/// ldapPath wie bei findUserByPattern; null, wenn es die OU des Kunden nicht gibt.
		/// </summary>
		public static IList getMailboxStatistics(string ldapPath, string customer)
		{
			ArrayList results = LdapDirectory.Search(CustomerBase(ldapPath, customer), MAILBOX_FILTER, SearchScope.Subtree,
				"cn", "displayName", "mail", "msExchHomeServerName", "mDBStorageQuota", "mDBOverQuotaLimit");
			if (results == null)
				return null;
			ArrayList statistics = new ArrayList();
			foreach (SearchResult result in results)
			{
				statistics.Add(new string[] { LdapDirectory.GetValue(result, "cn"), LdapDirectory.GetValue(result, "displayName"),
					LdapDirectory.GetValue(result, "mail"), LdapDirectory.GetValue(result, "msExchHomeServerName"),
					LdapDirectory.GetValue(result, "mDBStorageQuota") ?? "-1", LdapDirectory.GetValue(result, "mDBOverQuotaLimit") ?? "-1" });
			}
			return statistics;
		}

		/// <summary>
		/// Basis der Suche: ldapPath, wenn er schon die OU des Kunden ist, sonst die OU des Kunden unter ldapPath
		/// </summary>
		private static string CustomerBase(string ldapPath, string customer)
		{
			string baseDn = ldapPath.Trim();
			if (!string.IsNullOrEmpty(customer))
			{
				string customerRdn = "OU=" + customer.Trim();
				string firstRdn = baseDn.Split(',')[0].Replace(" ", string.Empty);
				if (!string.Equals(firstRdn, customerRdn.Replace(" ", string.Empty), StringComparison.OrdinalIgnoreCase))
					baseDn = customerRdn + "," + baseDn;
			}
			return baseDn;
		}

		/// <summary>
		/// Bedingung: eines der Attribute passt zum Muster (* ist Platzhalter); leer bei leerem Muster oder "*"
		/// </summary>
		private static string PatternCondition(string pattern, IList attributeNames)
		{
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
			return condition;
		}

		/// <summary>
		/// Die Postfächer unter baseDn zum Filter als User; null, wenn es baseDn nicht gibt
		/// </summary>
		private static IList FindUsers(string baseDn, string filter)
		{
			ArrayList results = LdapDirectory.Search(baseDn, filter, SearchScope.Subtree, USER_ATTRIBUTES);
			if (results == null)
				return null;
			ArrayList users = new ArrayList();
			foreach (SearchResult result in results)
				users.Add(ReadUser(result));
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

		/// <summary>
		/// findUserById und findResourceById: das erste Postfach zum Filter mit dem cn
		/// </summary>
		private static void FindById(string ldapPath, string mailboxFilter, string id, out User u, out IList emails, out string primarySmtp)
		{
			u = null;
			emails = null;
			primarySmtp = null;
			string filter = "(&" + mailboxFilter + "(cn=" + LdapDirectory.EscapeFilterValue(id, false) + "))";
			string[] attributes = new string[USER_ATTRIBUTES.Length + 1];
			USER_ATTRIBUTES.CopyTo(attributes, 0);
			attributes[USER_ATTRIBUTES.Length] = "proxyAddresses";
			ArrayList results = LdapDirectory.Search(ldapPath, filter, SearchScope.Subtree, attributes);
			if (results == null || results.Count == 0)
				return;
			SearchResult result = (SearchResult)results[0];
			u = ReadUser(result);
			emails = new ArrayList();
			// proxyAddresses: "SMTP:" ist die primäre Adresse, "smtp:" weitere; andere Typen (X400: ...) zählen nicht
			ResultPropertyValueCollection addresses = result.Properties["proxyAddresses"];
			foreach (object value in addresses == null ? new object[0] : (IEnumerable)addresses)
			{
				string address = value.ToString();
				if (!address.StartsWith("smtp:", StringComparison.OrdinalIgnoreCase))
					continue;
				emails.Add(address.Substring(5));
				if (address.StartsWith("SMTP:", StringComparison.Ordinal))
					primarySmtp = address.Substring(5);
			}
		}

		/// <summary>
		/// Füllt einen User aus den Attributen USER_ATTRIBUTES
		/// </summary>
		private static User ReadUser(SearchResult result)
		{
			User user = new User();
			user.UserId = LdapDirectory.GetValue(result, "cn");
			user.firstname = LdapDirectory.GetValue(result, "givenName");
			user.lastname = LdapDirectory.GetValue(result, "sn");
			user.position = LdapDirectory.GetValue(result, "title");
			user.street = LdapDirectory.GetValue(result, "street");
			user.zipcode = LdapDirectory.GetValue(result, "postalCode");
			user.city = LdapDirectory.GetValue(result, "l");
			user.telefon = LdapDirectory.GetValue(result, "telephoneNumber");
			user.mobil = LdapDirectory.GetValue(result, "mobile");
			user.fax = LdapDirectory.GetValue(result, "facsimileTelephoneNumber");
			user.pager = LdapDirectory.GetValue(result, "pager");
			user.Memo = LdapDirectory.GetValue(result, "info");
			user.description = LdapDirectory.GetValue(result, "description");
			user.company = LdapDirectory.GetValue(result, "company");
			user.displayname = LdapDirectory.GetValue(result, "displayName");
			user.SmaAccountName = LdapDirectory.GetValue(result, "sAMAccountName");
			user.CA9 = LdapDirectory.GetValue(result, "extensionAttribute9");
			user.CA13 = LdapDirectory.GetValue(result, "extensionAttribute13");
			user.RmbType = LdapDirectory.GetValue(result, RESOURCE_TYPE_ATTRIBUTE);
			user.Addition = LdapDirectory.GetValue(result, "legacyExchangeDN");
			user.exhomeserver = LdapDirectory.GetValue(result, "msExchHomeServerName");
			user.mailsendlimit = LdapDirectory.GetValue(result, "mDBOverQuotaLimit");
			return user;
		}
	}
}

using System.Collections;
using System.DirectoryServices;

namespace Common
{
	/// <summary>
	/// Lesezugriffe auf die Kontakte (Custom Recipients) eines Kunden im Active Directory.
	/// Ein Kontakt ist ein Eintrag der Objektklasse contact in der OU des Kunden; sein cn ist der Anzeigename.
	/// </summary>
	public class CDOContact
	{
		/// <summary>Filter für Kontakte</summary>
		private const string CONTACT_FILTER = "(objectClass=contact)";

		/// <summary>Die Attribute, aus denen getContactByPath den Kontakt füllt</summary>
		private static readonly string[] ATTRIBUTES = { "cn", "displayName", "givenName", "sn", "description", "department",
			"street", "postOfficeBox", "l", "postalCode", "telephoneNumber", "mobile", "info", "mail", "proxyAddresses", "extensionAttribute9" };

		/// <summary>
		/// Anzahl der Kontakte unterhalb der OU; 0, wenn es die OU nicht gibt
		/// </summary>
		public static long GetCurrentContactCount(string ouDn)
		{
			ArrayList results = LdapDirectory.Search(ouDn, CONTACT_FILTER, SearchScope.Subtree, "cn");
			return results == null ? 0 : results.Count;
		}

		/// <summary>
		/// Liest den Kontakt zum DN; mit nurName nur cn und Anzeigename.
		/// Gibt es ihn nicht, ist displayname des Ergebnisses leer (nie null).
		/// Fehlende Attribute werden zu leeren Texten.
		/// </summary>
		public static Contact getContactByPath(string dn, bool nurName)
		{
			Contact contact = new Contact();
			contact.displayname = string.Empty;
			contact.emails = new ArrayList();
			ArrayList results = LdapDirectory.Search(dn, CONTACT_FILTER, SearchScope.Base, nurName ? new string[] { "cn", "displayName" } : ATTRIBUTES);
			if (results == null || results.Count == 0)
				return contact;

			SearchResult result = (SearchResult)results[0];
			contact.racf = Value(result, "cn");
			contact.displayname = LdapDirectory.GetValue(result, "displayName") ?? contact.racf;
			if (nurName)
				return contact;
			contact.firstname = Value(result, "givenName");
			contact.lastname = Value(result, "sn");
			contact.description = Value(result, "description");
			contact.department = Value(result, "department");
			contact.street = Value(result, "street");
			contact.Street2 = Value(result, "postOfficeBox");
			contact.city = Value(result, "l");
			contact.zipcode = Value(result, "postalCode");
			contact.telefon = Value(result, "telephoneNumber");
			contact.mobil = Value(result, "mobile");
			contact.Memo = Value(result, "info");
			contact.email = Value(result, "mail");
			contact.emails = LdapDirectory.GetValues(result, "proxyAddresses");
			contact.CA9 = Value(result, "extensionAttribute9");
			return contact;
		}

		/// <summary>
		/// Sucht die Kontakte der OU, deren cn oder Anzeigename zum Muster passt (* ist Platzhalter;
		/// ein leeres Muster oder "*" findet alle). Gibt die Namen (cn) zurück; leer, wenn es die OU nicht gibt.
		/// </summary>
		public static ArrayList findContactByName(string ouDn, string pattern)
		{
			string filter = CONTACT_FILTER;
			if (!string.IsNullOrEmpty(pattern) && pattern.Trim('*').Length > 0)
			{
				string value = LdapDirectory.EscapeFilterValue(pattern, true);
				filter = "(&" + CONTACT_FILTER + "(|(cn=" + value + ")(displayName=" + value + ")))";
			}
			ArrayList names = new ArrayList();
			ArrayList results = LdapDirectory.Search(ouDn, filter, SearchScope.Subtree, "cn");
			if (results == null)
				return names;
			foreach (SearchResult result in results)
				names.Add(LdapDirectory.GetValue(result, "cn"));
			return names;
		}

		private static string Value(SearchResult result, string attribute)
		{
			return LdapDirectory.GetValue(result, attribute) ?? string.Empty;
		}
	}
}

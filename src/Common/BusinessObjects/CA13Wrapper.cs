using System;
using System.Collections.Specialized;
using System.Globalization;

namespace Common.BusinessObjects
{
	/// <summary>
	/// Liest und schreibt den Inhalt von extensionAttribute13 (User.CA13): die Zusatzdienste des Postfachs
	/// mit Wert und Datum sowie den Vertrag (Postfachklasse und Datum).
	/// Form: Einträge "&lt;Name&gt;=&lt;Wert&gt;|&lt;Datum yyyyMMdd&gt;", getrennt durch ";", z.B.
	/// "Blackberry=True|20240101;Pin=1234|20240101;Contract=Premium_01.01.2024 00:00:00|".
	/// </summary>
	public class CA13Wrapper
	{
		private const char ENTRY_SEPARATOR = ';';
		private const char VALUE_SEPARATOR = '=';
		private const char DATE_SEPARATOR = '|';
		private const string DATE_FORMAT = "yyyyMMdd";
		private const string CONTRACT = "Contract";

		/// <summary>Name → Wert bzw. Name → Datum, in der Reihenfolge der Einträge</summary>
		private readonly OrderedDictionary values = new OrderedDictionary();
		private readonly OrderedDictionary dates = new OrderedDictionary();

		/// <summary>
		/// Liest den Inhalt von extensionAttribute13 (null oder leer: keine Dienste).
		/// strict: true wirft bei einem unlesbaren Eintrag eine FormatException, false übergeht ihn.
		/// </summary>
		public CA13Wrapper(string ca13, bool strict)
		{
			if (string.IsNullOrEmpty(ca13))
				return;
			foreach (string entry in ca13.Split(ENTRY_SEPARATOR))
			{
				if (entry.Length == 0)
					continue;
				int equals = entry.IndexOf(VALUE_SEPARATOR);
				int bar = entry.LastIndexOf(DATE_SEPARATOR);
				DateTime date = DateTime.MinValue;
				if (equals <= 0 || bar < equals
					|| (bar < entry.Length - 1 && !DateTime.TryParseExact(entry.Substring(bar + 1), DATE_FORMAT, CultureInfo.InvariantCulture, DateTimeStyles.None, out date)))
				{
					if (strict)
						throw new FormatException("Eintrag in extensionAttribute13 unlesbar: " + entry);
					continue;
				}
				string name = entry.Substring(0, equals);
				values[name] = entry.Substring(equals + 1, bar - equals - 1);
				dates[name] = date;
			}
		}

		/// <summary>
		/// Ohne Dienste, zum Füllen mit SetService
		/// </summary>
		public CA13Wrapper(bool strict)
			: this(null, strict)
		{
		}

		/// <summary>
		/// Wert des Dienstes; null, wenn er nicht eingetragen ist
		/// </summary>
		public string GetServiceValue(CA13Service service)
		{
			return (string)values[service.ToString()];
		}

		/// <summary>
		/// Datum des Dienstes; DateTime.MinValue, wenn er nicht eingetragen ist
		/// </summary>
		public DateTime GetServiceDate(CA13Service service)
		{
			object date = dates[service.ToString()];
			return date == null ? DateTime.MinValue : (DateTime)date;
		}

		/// <summary>
		/// Trägt den Dienst mit Wert und Datum ein (ersetzt einen vorhandenen Eintrag)
		/// </summary>
		public void SetService(CA13Service service, string value, DateTime date)
		{
			values[service.ToString()] = value;
			dates[service.ToString()] = date;
		}

		/// <summary>
		/// true, wenn der Dienst eingetragen ist und sein Wert weder leer noch "False" ist
		/// </summary>
		public bool IsServiceEnabled(CA13Service service)
		{
			string value = GetServiceValue(service);
			return !string.IsNullOrEmpty(value) && !string.Equals(value, bool.FalseString, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Vertrag "&lt;Postfachklasse&gt;_&lt;Datum&gt;"; null, wenn keiner eingetragen ist
		/// </summary>
		public string Contract
		{
			get { return (string)values[CONTRACT]; }
			set
			{
				values[CONTRACT] = value;
				dates[CONTRACT] = DateTime.MinValue;
			}
		}

		/// <summary>
		/// Der Inhalt für extensionAttribute13
		/// </summary>
		public override string ToString()
		{
			string result = string.Empty;
			foreach (string name in values.Keys)
			{
				DateTime date = (DateTime)dates[name];
				result += (result.Length > 0 ? ENTRY_SEPARATOR.ToString() : string.Empty) + name + VALUE_SEPARATOR + values[name]
					+ DATE_SEPARATOR + (date == DateTime.MinValue ? string.Empty : date.ToString(DATE_FORMAT, CultureInfo.InvariantCulture));
			}
			return result;
		}
	}
}

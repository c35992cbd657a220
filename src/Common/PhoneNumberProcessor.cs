using System.Configuration;
using System.Text;

namespace Common
{
	/// <summary>
	/// Bringt Telefonnummern in die Form, die das SMS-Gateway erwartet: nur Ziffern, international ohne "+" bzw. "00"
	/// (z.B. "+49 (170) 123-4567", "0049 170 1234567" und "0170/1234567" werden zu "491701234567")
	/// </summary>
	public class PhoneNumberProcessor
	{
		/// <summary>Landesvorwahl für nationale Nummern, wenn SMS_CountryCode nicht gesetzt ist</summary>
		private const string DEFAULT_COUNTRY_CODE = "49";

		public static string Adjust(string phone)
		{
			if (phone == null)
				return null;

			// nur Ziffern behalten; ein führendes "+" merken
			string trimmed = phone.Trim();
			bool international = trimmed.StartsWith("+");
			StringBuilder digits = new StringBuilder();
			foreach (char c in trimmed)
			{
				if (c >= '0' && c <= '9')
					digits.Append(c);
			}
			string number = digits.ToString();

			if (international || number.Length == 0)
				return number;
			if (number.StartsWith("00"))
				return number.Substring(2);
			if (number.StartsWith("0"))
			{
				// nationale Nummer: Landesvorwahl statt der führenden 0
				string countryCode = ConfigurationManager.AppSettings["SMS_CountryCode"];
				if (string.IsNullOrEmpty(countryCode))
					countryCode = DEFAULT_COUNTRY_CODE;
				return countryCode + number.Substring(1);
			}
			// schon international ohne Präfix (so stehen die MSISDN in he_msisdn)
			return number;
		}
	}
}

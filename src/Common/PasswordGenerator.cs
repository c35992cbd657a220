using System.Security.Cryptography;
using System.Text;

namespace Common
{
	/// <summary>
	/// Erzeugt Erstpasswörter (z.B. für eine neue MSISDN, die der Kunde per SMS erhält)
	/// </summary>
	public class PasswordGenerator
	{
		/// <summary>Zeichenvorrat ohne leicht verwechselbare Zeichen (0/O, 1/l/I)</summary>
		private const string CHARACTERS = "abcdefghijkmnopqrstuvwxyzABCDEFGHJKLMNPQRSTUVWXYZ23456789";

		/// <summary>
		/// Gibt ein zufälliges Passwort der Länge length zurück. Die MSISDN geht nicht in das Passwort ein
		/// (es wäre sonst aus der Nummer zu erraten); das Passwort enthält sie auch nicht.
		/// </summary>
		public static string GeneratePassword(string msisdn, int length)
		{
			using (RandomNumberGenerator random = RandomNumberGenerator.Create())
			{
				while (true)
				{
					byte[] bytes = new byte[length];
					random.GetBytes(bytes);
					StringBuilder password = new StringBuilder(length);
					foreach (byte b in bytes)
						password.Append(CHARACTERS[b % CHARACTERS.Length]);
					string result = password.ToString();
					if (string.IsNullOrEmpty(msisdn) || result.IndexOf(msisdn) < 0)
						return result;
				}
			}
		}
	}
}

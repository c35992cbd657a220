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
		/// Gibt ein zufälliges Passwort der Länge length zurück. Die MSISDN, für die es ist, geht nicht ein
		/// (das Passwort wäre sonst aus der Nummer zu erraten).
		/// </summary>
		public static string GeneratePassword(string msisdn, int length)
		{
			byte[] bytes = new byte[length];
			using (RandomNumberGenerator random = RandomNumberGenerator.Create())
			{
				random.GetBytes(bytes);
			}
			StringBuilder password = new StringBuilder(length);
			foreach (byte b in bytes)
				password.Append(CHARACTERS[b % CHARACTERS.Length]);
			return password.ToString();
		}
	}
}

using System;

namespace Common.Exceptions
{
	/// <summary>
	/// Die Benutzerkennung ist beim Mandanten schon vergeben
	/// </summary>
	[Serializable]
	public class UserIdNotUniqueException : Exception
	{
		/// <summary>Meldung an den Client (SOAP-Fault)</summary>
		public const string MSG_USER_ALREADY_EXISTS = "USER_ALREADY_EXISTS";

		public UserIdNotUniqueException(string userId)
			: base(string.Format("Die Benutzerkennung '{0}' ist bereits vergeben.", userId))
		{
		}
	}
}

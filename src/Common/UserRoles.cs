namespace Common
{
	/// <summary>
	/// Rollen der Benutzer (Spalte he_User.Role)
	/// </summary>
	public enum UserRoles
	{
		/// <summary>ungültig: keine Anmeldung am Master Admin Tool</summary>
		init = 0,
		/// <summary>Lesen und Passwörter ändern</summary>
		readAndChangePassword = 1,
		/// <summary>Vollzugriff ohne Benutzerverwaltung</summary>
		fullAccess = 2,
		/// <summary>Vollzugriff mit Benutzerverwaltung</summary>
		superUser = 3,
		/// <summary>Vertragsverwalter (ClientManager); wird als Bitmaske geprüft</summary>
		Manager = 4
	}
}

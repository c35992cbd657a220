/*
 * Read-only access to mail, Exchange and SharePoint server names, accounts and passwords, so
 * callers need not know where the values are kept.
 */
namespace Common
{
	/// <summary>
	/// Globale Einstellungen der Anwendung
	/// </summary>
	public interface IGlobal
	{
		string MAIL_Server { get; }
		string Administrator_Email { get; }
		string Exchange_Administrator { get; }
		string Exchange_Password { get; }
		string SharePoint_Link { get; }
		string SharePoint_Administrator { get; }
		string SharePoint_Password { get; }
		string SharePoint_Server { get; }
	}
}

namespace Common.Commands
{
	/// <summary>
	/// Auftrag an das Provisioning für eine SharePoint-Site oder einen SharePoint-Benutzer (HandleMsg24SiteCommand)
	/// </summary>
	public enum SiteAction
	{
		CreateSite,
		ChangeSite,
		DeleteSite,
		CreateUser,
		ChangeUser,
		DeleteUser
	}
}

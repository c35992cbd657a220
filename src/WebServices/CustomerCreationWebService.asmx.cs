/*
 * Sets up a new customer's mail structure in one call: it creates an organizational unit under the
 * mandator's LDAP path, adds three distribution lists through he_DistributionList, and stores a
 * chain of four mailbox tasks. List names are built from the customer's Kunde and addresses from
 * the mandator's DefaultDomain, reading only the first he_customer and he_mandant rows of the
 * credentials object. The chain is rooted at an update task for the Alluser list, with three
 * group-creation tasks attached to it. Any exception is mailed and turned into a false return, and
 * this method undoes none of the steps that ran before the failure.
 */
namespace WebServices
{
	using System;
	using System.ComponentModel;
	using System.Web;
	using System.Web.Services;

	/// <summary>
	/// Zusammenfassung für CustomerCreationWebService.
	/// </summary>
	
	public class CustomerCreationWebService : WebServiceBase
	{
		
		/// <summary>
		/// Nothing assigns this container, so it stays null and Dispose only forwards to the base
		/// class.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		public CustomerCreationWebService()
		{
			InitializeComponent();
		}

		#region Vom Komponenten-Designer generierter Code
		
		private void InitializeComponent()
		{
		}

		protected override void Dispose(bool disposing)
		{
			if(disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#endregion

		[WebMethod]
		public bool createCustomerStructure(DS_User autentification)
		{
			try
			{
				Common.CDOGroup.createOU(autentification.he_mandant[0].LDAP_PFAD, autentification.he_customer[0].Kunde, autentification.he_customer[0].Beschreibung);

				he_DistributionList distListService = new he_DistributionList();
				
				// Addressbuchgroup
				string dlName = String.Format("GRP_{0}_ADRESSBUCH", autentification.he_customer[0].Kunde);
				string dlmailaddress = String.Format("{0}@{1}", dlName, autentification.he_mandant[0].DefaultDomain);
				string dlexmailaddress = String.Format("SMTP:{0}", dlmailaddress);
			
				DS_DistributionList dl = new DS_DistributionList();
				// The eMails row is linked to the list row just added, so it can only be created
				// after Addhe_DistributionListRow.
				dl.he_DistributionList.Addhe_DistributionListRow(dlName, String.Empty, String.Empty, dlmailaddress);
				dl.eMails.AddeMailsRow(dlexmailaddress, dl.he_DistributionList[0]);
				// The distribution list service is called in-process with the same credentials
				// object this method received.
				distListService.add(dl, autentification);
			
				// Allgroup
				string dl2Name = String.Format("GRP_{0}_ALL", autentification.he_customer[0].Kunde);
				string dlmailaddress2 = String.Format("{0}@{1}", dl2Name, autentification.he_mandant[0].DefaultDomain);
				string dlexmailaddress2 = String.Format("SMTP:{0}", dlmailaddress2);
			
				DS_DistributionList dl2 = new DS_DistributionList();
				dl2.he_DistributionList.Addhe_DistributionListRow(dl2Name, String.Empty, String.Empty, dlmailaddress2);
				dl2.eMails.AddeMailsRow(dlexmailaddress2, dl2.he_DistributionList[0]);
				distListService.add(dl2, autentification);			
			
				// Alluser
				string dl3Name = String.Format(Common.CDOUser.GROUP_ALL_USERS, autentification.he_customer[0].Kunde);
				// The Alluser name comes from the format string Common.CDOUser.GROUP_ALL_USERS
				// with Kunde as its argument.
				string dlmailaddress3 = String.Format("{0}@{1}", dl3Name, autentification.he_mandant[0].DefaultDomain);
				string dlexmailaddress3 = String.Format("SMTP:{0}", dlmailaddress3);
			
				DS_DistributionList dl3 = new DS_DistributionList();
				dl3.he_DistributionList.Addhe_DistributionListRow(dl3Name, String.Empty, String.Empty, dlmailaddress3);
				dl3.eMails.AddeMailsRow(dlexmailaddress3, dl3.he_DistributionList[0]);
				distListService.add(dl3, autentification);			
				
				// 1. task: update Alluser group
				Common.HandleMsg24MailboxCommand updateEDCmd1 = new Common.HandleMsg24MailboxCommand();
				updateEDCmd1.Action = Common.MailboxAction.UPDATE_GROUP_EXTENDED_DISTRIBUTIONLIST;
				// User stays null in all four commands; they are addressed by customer, mandator,
				// default domain and store instead.
				updateEDCmd1.User = null;
				updateEDCmd1.Customer = autentification.he_customer[0].Kunde;
				updateEDCmd1.Mandator = autentification.he_customer[0].Mandant;
				updateEDCmd1.DefaultDomain = autentification.he_mandant[0].DefaultDomain;
				updateEDCmd1.DefaultStore = autentification.he_mandant[0].Store;
				// Only this command names a group: the Alluser list added just above.
				updateEDCmd1.Group = dl3Name; 
				Common.Task updateEDTask1 = new Common.Task();
				updateEDTask1.Action = "Modify";
				updateEDTask1.ObjectTyp = "Msg24Mailbox";
				updateEDTask1.racf = String.Empty;
				updateEDTask1.AdminUserId = "-1";
				updateEDTask1.CompanyId = -1;
				updateEDTask1.Data = updateEDCmd1.convertToXML();
				updateEDTask1.Message = String.Empty;
				
				// 2. task: create Adressbuch group mailbox
				Common.HandleMsg24MailboxCommand createGroupCmd1 = new Common.HandleMsg24MailboxCommand();
				createGroupCmd1.Action = Common.MailboxAction.CREATE_GROUP;
				createGroupCmd1.User = null;
				createGroupCmd1.Customer = autentification.he_customer[0].Kunde;
				createGroupCmd1.Mandator = autentification.he_customer[0].Mandant;
				createGroupCmd1.DefaultDomain = autentification.he_mandant[0].DefaultDomain;
				createGroupCmd1.DefaultStore = autentification.he_mandant[0].Store;
				Common.Task createGroupTask1 = new Common.Task();
				createGroupTask1.Action = "Create";
				createGroupTask1.ObjectTyp = "Msg24Mailbox";
				createGroupTask1.racf = String.Empty;
				createGroupTask1.AdminUserId = "-1";
				createGroupTask1.CompanyId = -1;
				createGroupTask1.Data = createGroupCmd1.convertToXML();
				createGroupTask1.Message = String.Empty;
				
				// 3. task: create all group mailbox
				Common.HandleMsg24MailboxCommand createGroupCmd2 = new Common.HandleMsg24MailboxCommand();
				createGroupCmd2.Action = Common.MailboxAction.CREATE_GROUP_ALL;
				createGroupCmd2.User = null;
				createGroupCmd2.Customer = autentification.he_customer[0].Kunde;
				createGroupCmd2.Mandator = autentification.he_customer[0].Mandant;
				createGroupCmd2.DefaultDomain = autentification.he_mandant[0].DefaultDomain;
				createGroupCmd2.DefaultStore = autentification.he_mandant[0].Store;
				Common.Task createGroupTask2 = new Common.Task();
				createGroupTask2.Action = "Create";
				createGroupTask2.ObjectTyp = "Msg24Mailbox";
				createGroupTask2.racf = String.Empty;
				createGroupTask2.AdminUserId = "-1";
				createGroupTask2.CompanyId = -1;
				createGroupTask2.Data = createGroupCmd2.convertToXML();
				createGroupTask2.Message = String.Empty;

				// 4. task: create alluser group mailbox
				Common.HandleMsg24MailboxCommand createGroupCmd3 = new Common.HandleMsg24MailboxCommand();
				createGroupCmd3.Action = Common.MailboxAction.CREATE_GROUP_ALLUSERS;
				createGroupCmd3.User = null;
				createGroupCmd3.Customer = autentification.he_customer[0].Kunde;
				createGroupCmd3.Mandator = autentification.he_customer[0].Mandant;
				createGroupCmd3.DefaultDomain = autentification.he_mandant[0].DefaultDomain;
				createGroupCmd3.DefaultStore = autentification.he_mandant[0].Store;
				Common.Task createGroupTask3 = new Common.Task();
				createGroupTask3.Action = "Create";
				createGroupTask3.ObjectTyp = "Msg24Mailbox";
				createGroupTask3.racf = String.Empty;
				createGroupTask3.AdminUserId = "-1";
				createGroupTask3.CompanyId = -1;
				createGroupTask3.Data = createGroupCmd3.convertToXML();
				createGroupTask3.Message = String.Empty;
						
				// combine tasks
				updateEDTask1.AddDependingTask(createGroupTask1);
				updateEDTask1.AddDependingTask(createGroupTask2);
				updateEDTask1.AddDependingTask(createGroupTask3);
				// Only the root task is inserted here; the three create tasks are attached to it
				// just above and are not inserted separately.
				updateEDTask1.insert();
				
				return true;
			}
			catch(Exception e)
			{
				SendErrorMail(this,e);
				// Unlike the domain service, errors are reported as false rather than rethrown, so
				// callers must check the return value.
				return false;
			}
		}
	}
}

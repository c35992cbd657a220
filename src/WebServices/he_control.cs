/*
 * Web service that reads and writes per-control UI settings stored in SQL. Get fills one
 * DS_Controls with the he_control list and all he_settings_control rows over a single pooled
 * connection. Set writes the caller's changed setting rows through the settings adapter and then
 * returns a fresh Get.
 */
namespace WebServices
{
    using System;
    using System.ComponentModel;
    using System.Data;
    using System.Data.SqlClient;
    using System.Web;
    using System.Web.Services;
    using Common;


    /// <summary>
    /// Summary description for he_control.
    /// </summary>
    /// 
    	public class he_control : WebServiceBase
	{
		#region Databaseobjects
		private System.Data.SqlClient.SqlDataAdapter SDA_Control_Setting;
		private System.Data.SqlClient.SqlCommand sqlSelectCommand1;
		private System.Data.SqlClient.SqlCommand sqlInsertCommand1;
		private System.Data.SqlClient.SqlCommand sqlUpdateCommand1;
		private System.Data.SqlClient.SqlCommand sqlDeleteCommand1;
		private System.Data.SqlClient.SqlDataAdapter SDA_Control;
		private System.Data.SqlClient.SqlCommand sqlSelectCommand2;
		#endregion

		private System.ComponentModel.IContainer components = null;

		public he_control()
		{
			//CODEGEN: Dieser Aufruf ist für den ASP.NET-Webdienst-Designer erforderlich.
			InitializeComponent();
		}

		#region Component Designer generierter Code
		
		/// <summary>
		/// Erforderliche Methode für die Designerunterstützung.
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent()
		{
			this.SDA_Control_Setting = new System.Data.SqlClient.SqlDataAdapter();
			this.sqlSelectCommand1 = new System.Data.SqlClient.SqlCommand();
			this.sqlInsertCommand1 = new System.Data.SqlClient.SqlCommand();
			this.sqlUpdateCommand1 = new System.Data.SqlClient.SqlCommand();
			this.sqlDeleteCommand1 = new System.Data.SqlClient.SqlCommand();
			this.SDA_Control = new System.Data.SqlClient.SqlDataAdapter();
			this.sqlSelectCommand2 = new System.Data.SqlClient.SqlCommand();
			// 
			// SDA_Control_Setting
			// 
			this.SDA_Control_Setting.DeleteCommand = this.sqlDeleteCommand1;
			this.SDA_Control_Setting.InsertCommand = this.sqlInsertCommand1;
			this.SDA_Control_Setting.SelectCommand = this.sqlSelectCommand1;
			this.SDA_Control_Setting.TableMappings.AddRange(new System.Data.Common.DataTableMapping[] {
																											new System.Data.Common.DataTableMapping("Table", "he_settings_control", new System.Data.Common.DataColumnMapping[] {
																																																					 new System.Data.Common.DataColumnMapping("Sprache", "Sprache"),
																																																					 new System.Data.Common.DataColumnMapping("Page", "Page"),
																																																					 new System.Data.Common.DataColumnMapping("Control", "Control"),
																																																					 new System.Data.Common.DataColumnMapping("Property", "Property"),
																																																					 new System.Data.Common.DataColumnMapping("Inhalt", "Inhalt")})});
			this.SDA_Control_Setting.UpdateCommand = this.sqlUpdateCommand1;
			// 
			// sqlSelectCommand1
			// 
			this.sqlSelectCommand1.CommandText = "SELECT Sprache, Page, Control, Property, Inhalt, Mandant FROM he_settings_control" +
				"";
			// 
			// sqlInsertCommand1
			// 
			this.sqlInsertCommand1.CommandText = "INSERT INTO he_settings_control(Sprache, Page, Control, Property, Inhalt, Mandant" +
				") VALUES (@Sprache, @Page, @Control, @Property, @Inhalt, @Mandant); SELECT Spra" +
				"che, Page, Control, Property, Inhalt, Mandant FROM he_settings_control WHERE (C" +
				"ontrol = @Control) AND (Page = @Page) AND (Property = @Property) AND (Sprache =" +
				" @Sprache) AND (Mandant = @Mandant)";
			this.sqlInsertCommand1.Parameters.Add(new System.Data.SqlClient.SqlParameter("@Sprache", System.Data.SqlDbType.NVarChar, 50, "Sprache"));
			this.sqlInsertCommand1.Parameters.Add(new System.Data.SqlClient.SqlParameter("@Page", System.Data.SqlDbType.NVarChar, 255, "Page"));
			this.sqlInsertCommand1.Parameters.Add(new System.Data.SqlClient.SqlParameter("@Control", System.Data.SqlDbType.NVarChar, 255, "Control"));
			this.sqlInsertCommand1.Parameters.Add(new System.Data.SqlClient.SqlParameter("@Property", System.Data.SqlDbType.NVarChar, 255, "Property"));
			this.sqlInsertCommand1.Parameters.Add(new System.Data.SqlClient.SqlParameter("@Inhalt", System.Data.SqlDbType.NVarChar, 1024, "Inhalt"));
			this.sqlInsertCommand1.Parameters.Add(new System.Data.SqlClient.SqlParameter("@Mandant", System.Data.SqlDbType.NVarChar, 50, "Mandant"));
			// 
			// sqlUpdateCommand1
			// 
			this.sqlUpdateCommand1.CommandText = @"UPDATE he_settings_control SET Sprache = @Sprache, Page = @Page, Control = @Control, Property = @Property, Inhalt = @Inhalt, Mandant = @Mandant WHERE (Control = @Original_Control) AND (Page = @Original_Page) AND (Property = @Original_Property) AND (Sprache = @Original_Sprache) AND (Inhalt = @Original_Inhalt OR @Original_Inhalt IS NULL AND Inhalt IS NULL) AND (Mandant = @Original_Mandant); SELECT Sprache, Page, Control, Property, Inhalt, Mandant FROM he_settings_control WHERE (Control = @Control) AND (Page = @Page) AND (Property = @Property) AND (Sprache = @Sprache) AND (Mandant = @Mandant)";
			this.sqlUpdateCommand1.Parameters.Add(new System.Data.SqlClient.SqlParameter("@Sprache", System.Data.SqlDbType.NVarChar, 50, "Sprache"));
			this.sqlUpdateCommand1.Parameters.Add(new System.Data.SqlClient.SqlParameter("@Page", System.Data.SqlDbType.NVarChar, 255, "Page"));
			this.sqlUpdateCommand1.Parameters.Add(new System.Data.SqlClient.SqlParameter("@Control", System.Data.SqlDbType.NVarChar, 255, "Control"));
			this.sqlUpdateCommand1.Parameters.Add(new System.Data.SqlClient.SqlParameter("@Property", System.Data.SqlDbType.NVarChar, 255, "Property"));
			this.sqlUpdateCommand1.Parameters.Add(new System.Data.SqlClient.SqlParameter("@Inhalt", System.Data.SqlDbType.NVarChar, 1024, "Inhalt"));
			this.sqlUpdateCommand1.Parameters.Add(new System.Data.SqlClient.SqlParameter("@Mandant", System.Data.SqlDbType.NVarChar, 50, "Mandant"));
			this.sqlUpdateCommand1.Parameters.Add(new System.Data.SqlClient.SqlParameter("@Original_Control", System.Data.SqlDbType.NVarChar, 255, System.Data.ParameterDirection.Input, false, ((System.Byte)(0)), ((System.Byte)(0)), "Control", System.Data.DataRowVersion.Original, null));
			this.sqlUpdateCommand1.Parameters.Add(new System.Data.SqlClient.SqlParameter("@Original_Page", System.Data.SqlDbType.NVarChar, 255, System.Data.ParameterDirection.Input, false, ((System.Byte)(0)), ((System.Byte)(0)), "Page", System.Data.DataRowVersion.Original, null));
			this.sqlUpdateCommand1.Parameters.Add(new System.Data.SqlClient.SqlParameter("@Original_Property", System.Data.SqlDbType.NVarChar, 255, System.Data.ParameterDirection.Input, false, ((System.Byte)(0)), ((System.Byte)(0)), "Property", System.Data.DataRowVersion.Original, null));
			this.sqlUpdateCommand1.Parameters.Add(new System.Data.SqlClient.SqlParameter("@Original_Sprache", System.Data.SqlDbType.NVarChar, 50, System.Data.ParameterDirection.Input, false, ((System.Byte)(0)), ((System.Byte)(0)), "Sprache", System.Data.DataRowVersion.Original, null));
			this.sqlUpdateCommand1.Parameters.Add(new System.Data.SqlClient.SqlParameter("@Original_Inhalt", System.Data.SqlDbType.NVarChar, 1024, System.Data.ParameterDirection.Input, false, ((System.Byte)(0)), ((System.Byte)(0)), "Inhalt", System.Data.DataRowVersion.Original, null));
			this.sqlUpdateCommand1.Parameters.Add(new System.Data.SqlClient.SqlParameter("@Original_Mandant", System.Data.SqlDbType.NVarChar, 50, System.Data.ParameterDirection.Input, false, ((System.Byte)(0)), ((System.Byte)(0)), "Mandant", System.Data.DataRowVersion.Original, null));
			// 
			// sqlDeleteCommand1
			// 
			this.sqlDeleteCommand1.CommandText = @"DELETE FROM he_settings_control WHERE (Control = @Original_Control) AND (Page = @Original_Page) AND (Property = @Original_Property) AND (Sprache = @Original_Sprache) AND (Inhalt = @Original_Inhalt OR @Original_Inhalt IS NULL AND Inhalt IS NULL) AND (Mandant = @Mandant)";
			this.sqlDeleteCommand1.Parameters.Add(new System.Data.SqlClient.SqlParameter("@Original_Control", System.Data.SqlDbType.NVarChar, 255, System.Data.ParameterDirection.Input, false, ((System.Byte)(0)), ((System.Byte)(0)), "Control", System.Data.DataRowVersion.Original, null));
			this.sqlDeleteCommand1.Parameters.Add(new System.Data.SqlClient.SqlParameter("@Original_Page", System.Data.SqlDbType.NVarChar, 255, System.Data.ParameterDirection.Input, false, ((System.Byte)(0)), ((System.Byte)(0)), "Page", System.Data.DataRowVersion.Original, null));
			this.sqlDeleteCommand1.Parameters.Add(new System.Data.SqlClient.SqlParameter("@Original_Property", System.Data.SqlDbType.NVarChar, 255, System.Data.ParameterDirection.Input, false, ((System.Byte)(0)), ((System.Byte)(0)), "Property", System.Data.DataRowVersion.Original, null));
			this.sqlDeleteCommand1.Parameters.Add(new System.Data.SqlClient.SqlParameter("@Original_Sprache", System.Data.SqlDbType.NVarChar, 50, System.Data.ParameterDirection.Input, false, ((System.Byte)(0)), ((System.Byte)(0)), "Sprache", System.Data.DataRowVersion.Original, null));
			this.sqlDeleteCommand1.Parameters.Add(new System.Data.SqlClient.SqlParameter("@Original_Inhalt", System.Data.SqlDbType.NVarChar, 1024, System.Data.ParameterDirection.Input, false, ((System.Byte)(0)), ((System.Byte)(0)), "Inhalt", System.Data.DataRowVersion.Original, null));
			this.sqlDeleteCommand1.Parameters.Add(new System.Data.SqlClient.SqlParameter("@Mandant", System.Data.SqlDbType.NVarChar, 50, System.Data.ParameterDirection.Input, false, ((System.Byte)(0)), ((System.Byte)(0)), "Mandant", System.Data.DataRowVersion.Original, null));
			// 
			// SDA_Control
			// 
			this.SDA_Control.SelectCommand = this.sqlSelectCommand2;
			this.SDA_Control.TableMappings.AddRange(new System.Data.Common.DataTableMapping[] {
																								  new System.Data.Common.DataTableMapping("Table", "he_control", new System.Data.Common.DataColumnMapping[] {
																																																				 new System.Data.Common.DataColumnMapping("Control", "Control"),
																																																				 new System.Data.Common.DataColumnMapping("Property", "Property")})});
			// 
			// sqlSelectCommand2
			// 
			this.sqlSelectCommand2.CommandText = "SELECT Control, Property FROM he_control";
		}
		#endregion

		/// <summary>
		/// Die verwendeten Ressourcen bereinigen.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if(disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Webservices
		[WebMethod]
		public DS_Controls Get()
		{
			DS_Controls ds=new DS_Controls();

			System.Data.SqlClient.SqlConnection conn=Persistence.getConnection();
			// The designer-built commands carry no connection, so one must be assigned before
			// every Fill or Update.
			SDA_Control.SelectCommand.Connection=conn;
			SDA_Control.Fill(ds);

			SDA_Control_Setting .SelectCommand.Connection=conn;    
			SDA_Control_Setting.Fill(ds);
			Persistence.returnConnection(conn);

			return ds;
		}

		[WebMethod]
		public DS_Controls Set(DS_Controls ds)
		{
			System.Data.SqlClient.SqlConnection conn=Persistence.getConnection();
			
			SDA_Control_Setting.SelectCommand.Connection=conn;
			SDA_Control_Setting.UpdateCommand.Connection=conn;
			SDA_Control_Setting.InsertCommand.Connection=conn;
			SDA_Control_Setting.DeleteCommand.Connection=conn;
			
			// Update and delete match rows on their original values, so a row changed in the
			// database since it was read matches nothing and Update raises a concurrency error.
			SDA_Control_Setting.Update(ds);

			Persistence.returnConnection(conn);
			// Reloads everything so the caller receives the stored state instead of its own copy.
			return Get();
		}
		#endregion
	}
}

/*
 * Implements IGlobal by looking up each setting in the Settings collection under a key equal to
 * the property's name, anew on every read.
 */
using System.Collections.Specialized;

namespace Common.Util
{
	/// <summary>
	/// Globale Einstellungen aus den AppSettings der web.config
	/// </summary>
	public class GlobalImpl : IGlobal
	{
		/// <summary>
		/// Must be assigned before any property is read, because every getter indexes it; a key
		/// absent from the collection yields null, not an error.
		/// </summary>
		public NameValueCollection Settings { get; set; }

		public string MAIL_Server => Settings["MAIL_Server"];
		public string Administrator_Email => Settings["Administrator_Email"];
		public string Exchange_Administrator => Settings["Exchange_Administrator"];
		public string Exchange_Password => Settings["Exchange_Password"];
		public string SharePoint_Link => Settings["SharePoint_Link"];
		public string SharePoint_Administrator => Settings["SharePoint_Administrator"];
		public string SharePoint_Password => Settings["SharePoint_Password"];
		public string SharePoint_Server => Settings["SharePoint_Server"];
	}
}

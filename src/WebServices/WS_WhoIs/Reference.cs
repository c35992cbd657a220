using System.Configuration;
using System.Web.Services;
using System.Web.Services.Protocols;

namespace WebServices.WS_WhoIs
{
	/// <summary>
	/// Proxy des WhoIs-Webdienstes; die Adresse steht in der web.config (AppSettings "WebServices.WS_WhoIs.WhoisWebService")
	/// </summary>
	[WebServiceBinding(Name = "WhoisWebServiceSoap", Namespace = "http://tempuri.org/")]
	public class WhoisWebService : SoapHttpClientProtocol
	{
		public WhoisWebService()
		{
			this.Url = ConfigurationManager.AppSettings["WebServices.WS_WhoIs.WhoisWebService"];
		}

		/// <summary>
		/// Sucht die Domains mit diesem Namen (ohne Endung) und gibt ihre Inhaber zurück
		/// </summary>
		[SoapDocumentMethod("http://tempuri.org/DoWhoisQuery", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/")]
		public WhoIsDataSet DoWhoisQuery(string domain)
		{
			object[] results = this.Invoke("DoWhoisQuery", new object[] { domain });
			return (WhoIsDataSet)results[0];
		}
	}
}

/*
 * Registers a process-wide server certificate callback that accepts a certificate only when
 * SslPolicyErrors is None.
 */
using System.Net;
using System.ServiceModel;
using System.Security.Cryptography.X509Certificates;

namespace WebServices
{
	public class GestionCertificados
	{
		public void initCert()
		{
			// This assignment replaces any earlier callback and applies to later HTTPS connections
			// made through ServicePointManager.
			ServicePointManager.ServerCertificateValidationCallback = delegate(object se, X509Certificate cert, X509Chain chain, System.Net.Security.SslPolicyErrors sslerror)
            {
                if (System.Net.Security.SslPolicyErrors.None == sslerror)
                    return true;
                else
                    return false;
            };
		}
	}
}

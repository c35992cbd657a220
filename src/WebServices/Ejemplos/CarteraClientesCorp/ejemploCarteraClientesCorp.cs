/*
 * Installs the certificate check first, then calls the three WSCarteraClient operations with one
 * shared error string and prints that string.
 */
using System.ServiceModel;
using System.Security.Cryptography.X509Certificates;

using WebServices.CarteraClientesCorp;

namespace WebServices.Ejemplos.CarteraClientesCorp
{
    public class EjemploCarteraClientesCorp
    {
        public static void TestCarteraClientesCorp()
        {
            GestionCertificados gestionCertificados = new GestionCertificados();
            gestionCertificados.initCert();
            
            WSCarteraClient client = new WSCarteraClient();

            string error = "";

            var d1 = client.CarteraAtis(ref error, "900000000", "YOUR_SERVICE_KEY");

            var d2 = client.CarteraSCL(ref error, "900000000-1","YOUR_SERVICE_KEY");

            var d3 = client.CarteraDavox(ref error, "900000000","YOUR_SERVICE_KEY");

            // Each call replaces error with its reply's value, so only what the CarteraDavox call
            // returned is printed.
            System.Console.WriteLine(error);
        }
    }
}

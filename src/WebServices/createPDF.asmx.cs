/*
 * Web service that returns a PDF form as a byte array for a domain order type. kk_StreamFormular
 * binds an iTextSharp Document to a MemoryStream, and loadDocument fills it. The content is a
 * one-column table with a shaded heading, the client's address line and the registrant block from
 * AskWhoIs, followed by two text paragraphs. The form texts are not in the code: getPdfText reads
 * them through ParameterWebService under keys built from the type and a running number. The
 * document must be opened before content is added and closed before the stream bytes are read.
 */
using System;
using System.IO;
using System.Linq;
using System.Web.Services;

using iTextSharp.text;
using iTextSharp.text.pdf;
using Color = iTextSharp.text.BaseColor;

using WebServices.WS_WhoIs;

namespace WebServices
{
    /// <summary>
    /// Summary description for createPDF.
    /// </summary>
    public class createPDF : WebServiceBase
    {
        private System.ComponentModel.IContainer components = null;

        public createPDF()
        {
            //CODEGEN: Dieser Aufruf ist für den ASP.NET-Webdienst-Designer erforderlich.
            InitializeComponent();
        }

        /// Erforderliche Methode für die Designerunterstützung. 
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        private void InitializeComponent()
        {

        }

        /// Die verwendeten Ressourcen bereinigen.
        protected override void Dispose( bool disposing )
        {
            if(disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Webservice methods

        /// <summary>
        /// An unknown type makes loadDocument throw, and the general catch rethrows that wrapped in
        /// a new Exception. DocumentException and IOException are only written to the console, and
        /// the document is still closed and whatever was written is returned.
        /// </summary>
        [WebMethod()]
        public byte[] kk_StreamFormular( 
            string sVorname, string sName, string sStrNr, string sPLZ, string sOrt, string sDomain, string type )
        {
               
            MemoryStream msOutput = new MemoryStream();
            Document document = new Document();

            try
            {
                // GetInstance attaches the writer to msOutput. Open must follow it, because
                // content can only be added to an opened document.
                PdfWriter writer = PdfWriter.GetInstance(document, msOutput);
                document.Open();
                loadDocument( document, sVorname, sName, sStrNr, sPLZ, sOrt, sDomain, type );
            }
            catch(DocumentException docEx)
            {
                Console.Write(docEx.Message);
            }
            catch(IOException ioEx)
            {
                Console.Write(ioEx.Message);
            }
            catch(Exception ex)
            {
                throw new Exception("Hier komme ich ja nicht hin, haha", ex);
            }
            // Closing writes the remaining PDF structure into msOutput, so ToArray has to come
            // after this call to get a complete file.
            document.Close();
            // Get PDF Content
            return msOutput.ToArray();
        }
 
        private static string GetMessage( string id, string language )
        {
            ParameterWebService p = new ParameterWebService();
            return p.getMessageString(id, language);
        }

        /// <summary>
        /// The key is "PDF_", then the upper-cased type, "_" and the number. For example, type
        /// "MoveDomain" with number 3 gives "PDF_MOVEDOMAIN_3". It is always looked up with
        /// language "*". Literal backslash-n pairs in the stored text become real line breaks.
        /// </summary>
        private static string getPdfText( string type, int number )
        {
            string id = "PDF_" + type.ToUpper() + "_" + number;
            string retval = GetMessage(id, "*");
            retval = retval.Replace("\\n", "\n");
            return retval;
        }

        private static void loadDocument( 
            Document document,
            string sVorname, string sName, string sStrNr, string sPLZ, string sOrt, 
            string sDomain, string type )
        {
            // loadDocument is static but AskWhoIs is an instance method, so a throwaway service
            // instance is created only to call it.
            createPDF self = new createPDF();

            Font fontNormal = new Font(
                FontFactory.GetFont("Times-Roman", 11, Font.NORMAL, new Color(0, 0, 0)));

            Font fontHelveticaBold = new Font(
                FontFactory.GetFont("Helvetica-Bold", 12, Font.NORMAL, new Color(0, 0, 0)));

            Font overTitle2BoldFont = new Font(
                FontFactory.GetFont("Helvetica", 11, Font.BOLD, new Color(0, 0, 0)));

            Font fontHelveticaCompact = new Font(
                FontFactory.GetFont("Helvetica", 10, Font.NORMAL, new Color(0, 0, 0)));

            // The type is checked before any text is looked up or anything is added, so a rejected
            // type leaves the document empty.
            if (type != "MX" && type != "MoveDomain" && type != "DeleteDomain")
                throw new Exception("Ungültiger Formulartyp");

                        
            Phrase phAuftraggeberRegel = new Phrase(getPdfText(type, 1), fontHelveticaBold);

            Phrase phAuftraggeber;
            Phrase phWhois;

            // The fields are joined with spaces and one dash. For example, "A", "B", "C 1",
            // "12345", "D" gives "A B - C 1 12345 D".
            String strAuftraggeber = sVorname + " " + sName + " - " + sStrNr + " " + sPLZ + " " + sOrt;
            phAuftraggeber = new Phrase(strAuftraggeber, fontNormal);

            String strWhois = "Domaininhaber (Registrant) der Domain " + sDomain + " laut whois vom " + DateTime.Now.ToShortDateString() + ":\n" + self.AskWhoIs(sDomain);

            phWhois = new Phrase(strWhois, fontNormal);

            PdfPCell cellAuftraggeberRegel = new PdfPCell(phAuftraggeberRegel);
            // A GrayFill of 0.9 gives a light grey background that marks the heading row.
            cellAuftraggeberRegel.GrayFill = 0.9f;
            cellAuftraggeberRegel.PaddingBottom = 10f;

			PdfPCell cellAuftraggeber = new PdfPCell(phAuftraggeber);

			PdfPTable tableAuftraggeber = new PdfPTable(1);
			tableAuftraggeber.DefaultCell.Padding = 5;
			tableAuftraggeber.WidthPercentage = 100;
			tableAuftraggeber.AddCell(cellAuftraggeberRegel);
			tableAuftraggeber.AddCell(cellAuftraggeber);
			// Adding a Phrase instead of a PdfPCell makes the table use its DefaultCell, so the
			// padding of 5 applies to this whois cell. The two explicit cells keep their own
			// settings.
			tableAuftraggeber.AddCell(phWhois);

            document.Add(tableAuftraggeber);

			// The four leading line breaks push each paragraph down the page, away from the
			// previous block.
			string txt = "\n\n\n\n" + getPdfText(type, 2);
			
			Paragraph p = new Paragraph(txt, overTitle2BoldFont);
			document.Add(p);

			txt = "\n\n\n\n" + getPdfText(type, 3);
			// String.Format puts the domain name in place of {0} in the third text, so that stored
			// text has to be a valid format string.
			txt = string.Format(txt, sDomain);
            p = new Paragraph(txt, fontHelveticaCompact);
            document.Add(p);
        }

        /// <summary>
        /// The lookup is done only with the label before the first dot: "example.de" is queried as
        /// "example". Only rows whose Domain equals the full name are used, and if several match,
        /// the last one wins. No match returns an empty string. An empty result set returns the
        /// failure text. Null address fields become empty strings.
        /// </summary>
        private string AskWhoIs(string sDomain)
        {
            string strResult = "";
            WhoisWebService wsWhois = new WhoisWebService();
            WhoIsDataSet dsWhois = wsWhois.DoWhoisQuery(sDomain.Split('.')[0]);
            if (dsWhois.Whois.Rows.Count > 0)
            {
                for (int i = 0; i < dsWhois.Whois.Rows.Count; i++)
                {
                    if (dsWhois.Whois[i].Domain == sDomain)
                    {
                        try
                        {
                            strResult = "\n" +
                                (dsWhois.Whois[i].IsNameNull() ? "" : dsWhois.Whois[i].Name) + "\n" +
                                (dsWhois.Whois[i].IsStreetNull() ? "" : dsWhois.Whois[i].Street) + "\n" +
                                (dsWhois.Whois[i].IsZipNull() ? "" : dsWhois.Whois[i].Zip) + " " +
                                (dsWhois.Whois[i].IsCityNull() ? "" : dsWhois.Whois[i].City) + "\n" +
                                (dsWhois.Whois[i].IsCountryNull() ? "" : dsWhois.Whois[i].Country);
                        }
                        catch (System.Exception ex)
                        {
                        }
                    }
                }
            }
            else
            {
                strResult = "\nWhois Anfrage ist fehlgeschlagen";
            }
            return strResult;
        }

         #endregion
    }
}

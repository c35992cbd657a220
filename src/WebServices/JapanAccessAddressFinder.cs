namespace WebServices
{
    /// <summary>
    /// CLASS: JapanAccessAddressFinder
    /// Calls the Japan Web service to geocode street addresses in the Japanese Access Sample Data
    /// 
    /// </summary>
    public class JapanAccessAddressFinder
    {
        public JapanAccessAddressFinder()
        {

        }

        private string m_token;

        /// <summary>
        /// Gets a token for the user at construction and drops the token's last character before
        /// storing it. The parameterless constructor leaves m_token unset.
        /// </summary>
        public JapanAccessAddressFinder(string user, string password)
        {
            JapanAuthenticationService auth = new JapanAuthenticationService();
            m_token = auth.getToken(user, password, 30);
            if (m_token.Length > 0)
                m_token = m_token.Substring(0, m_token.Length - 1);
        }

        public AddressInfoJ GetResults(string address)
        {
            AddressInfoJ oResult;
            JapanAddressFinderService findAddress = new JapanAddressFinderService();

            AddressFinderOptionsJ optionsJP = new AddressFinderOptionsJ();

            optionsJP.queryPattern = "PREFIX";
            optionsJP.dataSource = "gaiku_address_data";

            oResult = findAddress.findAddress(address, optionsJP, m_token);

            //Check to see if there were any results.  If not, return NULL.
            if (oResult == null || oResult.candidates.Length == 0)
            {
                // An empty candidate list also returns null, so callers need only test for null.
                return null;
            }

            return oResult;
        }
    }
}

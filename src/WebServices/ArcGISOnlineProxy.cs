/*
 * Wraps a generated geocode-server client so callers can turn addresses into candidate points and
 * a point into an address, either synchronously or through the GeocodeCompleted and
 * ReverseGeocodeCompleted events. Each async request carries a ProxyArgs user state that holds
 * proxy and service attempt counters and the original input. When a request fails with HTTP 407,
 * 401, 499 or 498, the completion handler changes the client's proxy, credentials or token and
 * reissues the same input with that state. GetToken asks an endpoint derived from the server URL
 * for a token and writes it into that URL, so later calls, saved settings and the per-URL field
 * cache all see the tokenized address. Address fields come from a cache in
 * WebServiceParametersHelper before the server is asked, and the same retry ladder runs there
 * recursively.
 */
using System;
using System.Collections.Generic;
using ESRI.ArcGISExplorer.Mapping;
using System.Net;
using ESRI.ArcGISExplorer.Internal;
using System.IO;
using System.Xml.Serialization;
using WebServices.Properties;
using Environment = ESRI.ArcGISExplorer.Internal.Environment;
using Geometry = ESRI.ArcGISExplorer.Geometry;
using ArcGISServerRedirect;

namespace WebServices
{
    /// <summary>
    /// One instance owns one client for its lifetime. Proxy, credential and URL changes made while
    /// retrying stay on that client and apply to every later request, including the synchronous
    /// ones.
    /// </summary>
    class ArcGISOnlineProxy
    {
        #region Private members
        /// <summary>
        /// Generated client whose Url, Proxy and Credentials are rewritten by the retry handlers
        /// and by GetToken.
        /// </summary>
        private ArcGISExplorerGeocodeServer _server;
        /// <summary>
        /// User state of the most recently started async call, which CancelAsyncRequest passes to
        /// CancelAsync. Before any call it is a plain object that matches no request.
        /// </summary>
        private object _userState = new object();
        private string _token = "";
        /// <summary>
        /// Also written as an out value by every credentials dialog below, so a prompt replaces
        /// whatever a caller set through SaveCredentials.
        /// </summary>
        private bool _saveCredentials; 

        #endregion

        /// <summary>
        /// Constructor method for the Geocode Service proxy class
        /// </summary>
        public ArcGISOnlineProxy()
        {
            // Default endpoint. The URL property can replace it before requests start, and
            // GetToken later edits it in place.
            _server = new ArcGISExplorerGeocodeServer();
            _server.Url = "http://geocode.arcgis.com/arcgis/rest/services/World/GeocodeServer";

            // Both async paths report back only through these handlers. They are attached once
            // here, so every completed or reissued request is handled by this instance.
            _server.FindAddressCandidatesCompleted += new ArcGISServerRedirect.FindAddressCandidatesCompletedEventHandler(server_FindAddressCandidatesCompleted);
            _server.ReverseGeocodeCompleted += new ArcGISServerRedirect.ReverseGeocodeCompletedEventHandler(server_ReverseGeocodeCompleted);
        }


        /// <summary>
        /// Gets and sets the saveCredentials flag which controls whether the end user's credentials are saved
        /// </summary>
        public bool SaveCredentials
        {
            get
            {
                return _saveCredentials;
            }
            set
            {
                _saveCredentials = value;
            }
        }

        /// <summary>
        /// Cancels the asynchronous geocode or reverse geocode operation
        /// </summary>
        public void CancelAsyncRequest()
        {
            // Only the call started with the stored user state is targeted. Every reissue from the
            // handlers resets _userState as it starts, so the latest attempt of the latest request
            // is the one cancelled.
            _server.CancelAsync(_userState);
        }

        #region Reverse Geocode

        /// <summary>
        /// Runs when a reverse geocode finishes: a failed request may be reissued instead of
        /// reported, and otherwise the result's properties are folded into one candidate. The whole
        /// body sits in a try with an empty catch, so any exception while retrying or parsing ends
        /// the request with no event raised.
        /// </summary>
        private void server_ReverseGeocodeCompleted(object sender, ReverseGeocodeCompletedEventArgs e)
        {
            try
            {
                // Without a subscriber nothing is done, not even the retries.
                if (ReverseGeocodeCompleted == null)
                {
                    return;
                }

                // Created before the error checks so that each reporting branch can raise it
                // empty.
                FindPlaceEventArgs eventArgs = new FindPlaceEventArgs();
                if (e.Error != null)
                {
                    // Only web errors enter the retry ladder; any other error falls through to the
                    // reporting block below.
                    System.Net.WebException wex = e.Error as System.Net.WebException;
                    if (wex != null)
                    {
                        // Retrieve username and password if any was saved, decrypt password
                        string username = WebServiceParametersHelper.FindUserName(_server.Url);
                        // The password stays empty when no user name is saved and becomes null
                        // when the saved value cannot be decrypted. The checks below treat both as
                        // missing.
                        string password = "";
                        try { if (username != null) password = EncryptionHelper.Decrypt(WebServiceParametersHelper.FindPassword(_server.Url)); }
                        catch { password = null; }

                        // If proxy authentication is required, try assigning the proxy information
                        // from the system settings.
                        HttpWebResponse response = wex.Response as System.Net.HttpWebResponse;
                        // A 407 is retried while ProxyAttempts is at most 2. Once it is higher, or
                        // the state is not ProxyArgs, control drops to the reporting block, where
                        // the non-null Error yields empty results.
                        if (response != null && response.StatusCode == HttpStatusCode.ProxyAuthenticationRequired)
                        {
                            ProxyArgs proxyArgs = e.UserState as ProxyArgs;
                            if (proxyArgs != null && proxyArgs.ProxyAttempts <= 2)
                            {
                                // The first 407 only installs the system proxy when none is set.
                                // At ProxyAttempts 2 the proxy is also reconfigured through
                                // Environment.ConfigureProxy. A third 407 is reported below.
                                if (_server.Proxy == null)
                                    _server.Proxy = ProxyHelper.InitializeWebProxy(_server.Url);
                                if (proxyArgs.ProxyAttempts > 1)
                                {
                                    System.Net.WebProxy proxy = _server.Proxy as System.Net.WebProxy;
                                    ESRI.ArcGISExplorer.Internal.Environment.ConfigureProxy(proxy, _server.Url.ToLower().StartsWith("https"), true);
                                }
                                // Raised before reissuing so the next 407 for this request sees
                                // the new count.
                                proxyArgs.ProxyAttempts++;

                                // Preserve the original address being used in geocode request
                                PointN adhocAddress = proxyArgs.Args as PointN;
                                // Both internal overloads store a PointN in Args, so the cast
                                // recovers the same point and the retry runs with the same
                                // ProxyArgs and its counters.
                                this.ReverseGeocodeAsync(adhocAddress, proxyArgs);
                                return;
                            }
                        }


                        else if (response != null && response.StatusCode == HttpStatusCode.Unauthorized)
                        {
                            // Credentials are cleared first. If the state is not ProxyArgs the
                            // cleared value stays on the client and the error is reported below.
                            _server.Credentials = new System.Net.NetworkCredential();
                            ProxyArgs proxyArgs = e.UserState as ProxyArgs;
                            if (proxyArgs != null)
                            {
                                // On the first service attempt the saved pair is used without
                                // prompting, or the process's default credentials when no complete
                                // saved pair exists. Later attempts prompt the user.
                                if (proxyArgs.ServiceAttempts == 1 && (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(password)))
                                {
                                    _server.Credentials = System.Net.CredentialCache.DefaultCredentials;
                                }
                                else if (proxyArgs.ServiceAttempts == 1 && !string.IsNullOrEmpty(username) && !string.IsNullOrEmpty(password))
                                {
                                    _server.Credentials = new System.Net.NetworkCredential(username, password);
                                }
                                else
                                {
                                    // Together with the increment after this block, a prompt
                                    // raises ServiceAttempts by two. For example, at 1 a 401 moves
                                    // it to 2 without a prompt, and a second 401 prompts and moves
                                    // it to 4. This branch has no upper limit, so each further 401
                                    // prompts again until the dialog is cancelled.
                                    proxyArgs.ServiceAttempts++;

                                    // Cancelling the dialog raises the event with null arguments,
                                    // so subscribers must accept a null FindPlaceEventArgs.
                                    if (!Environment.DisplayUsernamePasswordDialog(_server.Url, out username, out password, out _saveCredentials))
                                    {
                                        ReverseGeocodeCompleted(this, null);
                                        return;
                                    }
                                    _server.Credentials = new System.Net.NetworkCredential(username, password);
                                    // The entered pair is written back under the current URL with
                                    // the password encrypted, so the lookup at the start of the
                                    // next failure finds it.
                                    WebServiceParametersHelper.UpdateUserName(_server.Url, username);
                                    WebServiceParametersHelper.UpdatePassword(_server.Url, ESRI.ArcGISExplorer.Internal.EncryptionHelper.Encrypt(password));

                                }
                                proxyArgs.ServiceAttempts++;

                                // Preserve the original address being used in geocode request
                                PointN adhocAddress = proxyArgs.Args as PointN;
                                // Retries with the original point and the shared counters.
                                this.ReverseGeocodeAsync(adhocAddress, proxyArgs);

                                return;
                            }
                        }

                        else if (response != null && response.StatusCode ==(HttpStatusCode)499)
                        {
                            ProxyArgs proxyArgs = e.UserState as ProxyArgs;
                            if (proxyArgs != null)
                            {
                                // For a 499 on the first service attempt with a complete saved
                                // pair, a token is fetched from the stored credentials and the
                                // request reissued. GetToken's result is not checked, so the retry
                                // happens even if no token was obtained.
                                if (proxyArgs.ServiceAttempts == 1 && !string.IsNullOrEmpty(username) && !string.IsNullOrEmpty(password))
                                {
                                    this.GetToken();
                                    // Preserve the original address being used in geocode request
                                    PointN adhocAddress = proxyArgs.Args as PointN;
                                    this.ReverseGeocodeAsync(adhocAddress, proxyArgs);
                                    return;
                                }
                                else if (proxyArgs.ServiceAttempts <= 3)
                                {
                                    proxyArgs.ServiceAttempts++;

                                    if (!Environment.DisplayUsernamePasswordDialog(_server.Url, out username, out password, out _saveCredentials))
                                    {
                                        ReverseGeocodeCompleted(this, null);
                                        return;
                                    }

                                    // Storing comes before GetToken because GetToken reads the
                                    // user name and password from WebServiceParametersHelper, not
                                    // from the dialog's out values.
                                    WebServiceParametersHelper.UpdateUserName(_server.Url, username);
                                    WebServiceParametersHelper.UpdatePassword(_server.Url, ESRI.ArcGISExplorer.Internal.EncryptionHelper.Encrypt(password));
                                    this.GetToken();
                                    // Preserve the original address being used in geocode request
                                    PointN adhocAddress = proxyArgs.Args as PointN;
                                    this.ReverseGeocodeAsync(adhocAddress, proxyArgs);
                                    return;
                                }
                            }
                          
                            
                        }
                        else if (response != null && response.StatusCode == (HttpStatusCode)498)
                        {
                            ProxyArgs proxyArgs = e.UserState as ProxyArgs;
                            if (proxyArgs != null)
                            {
                                // For a 498 the token is refreshed and the request reissued while
                                // ServiceAttempts is at most 3.
                                if (proxyArgs.ServiceAttempts <= 3)
                                {
                                    proxyArgs.ServiceAttempts++;
                                    this.GetToken();
                                    // Preserve the original address being used in geocode request
                                    PointN adhocAddress = proxyArgs.Args as PointN;
                                    this.ReverseGeocodeAsync(adhocAddress, proxyArgs);
                                }
                            }
                            // This return sits outside the attempt check. Once the limit is
                            // passed, or the state is not ProxyArgs, the request ends without any
                            // event.
                            return;
                        }
                    }
                }


                // Reached by errors that were not retried (other status codes, exhausted attempts,
                // non-web errors or web errors without an HTTP response) and by replies with no
                // property array. The args go out with no results, and unlike the geocode path the
                // error is not copied in.
                if (e.Error != null || e.Result.PropertyArray == null)
                {
                    ReverseGeocodeCompleted(this, eventArgs);
                }
                else if (e.Result.PropertyArray.Length == 0)
                {
                    ReverseGeocodeCompleted(this, eventArgs);
                }
                else
                {
                    // Every property of the reply feeds a single candidate.
                    ArcGISOnlineCandidate candidate = new ArcGISOnlineCandidate();
                    String address = String.Empty;

                    // Any PointN value sets the point, and the last one wins. "Address" replaces
                    // the text built so far while the other keys append ", " and their value, so
                    // order matters: Address "A", City "B", Country "C" give "A, B, C". A City
                    // placed before Address is lost, and a reply without Address starts with ", ".
                    foreach (PropertySetProperty prop in e.Result.PropertyArray)
                    {
                        if (prop.Value is PointN)
                        {
                            PointN point = (PointN)prop.Value;
                            candidate.Point = new Geometry.Point(point.X, point.Y);
                        }
                        if (prop.Key == "Address")
                            address = (string)prop.Value;
                        if (prop.Key == "City")
                            address = address + ", " + (string)prop.Value;
                        if (prop.Key == "State")
                            address = address + ", " + (string)prop.Value;
                        if (prop.Key == "Zip")
                            address = address + ", " + (string)prop.Value;
                        if (prop.Key == "Postcode")
                            address = address + ", " + (string)prop.Value;
                        if (prop.Key == "Country")
                            address = address + ", " + (string)prop.Value;
                    }
                    candidate.Address = address;
                    // Reverse results carry no match score, so 0 is used.
                    candidate.Score = 0;

                    // The WKID is taken from the first property, cast to PointN. If the first
                    // value is not a point, the cast throws and the empty catch drops the event.
                    candidate.CoordinateSystemID = ((PointN)e.Result.PropertyArray[0].Value).SpatialReference.WKID;
                    // A successful reverse geocode reports exactly one result.
                    eventArgs.Results.Add(new GeocodeResult(candidate));

                    // fire the event
                    ReverseGeocodeCompleted(this, eventArgs);
                }
            } catch
            {
            }

            }
        #endregion

        #region FindAddressCandidates(Geocode)

        /// <summary>
        /// Runs when a forward geocode finishes. It follows the same retry ladder as the reverse
        /// handler, but reissues go through the overload that matches the original input. No catch
        /// surrounds it, so an exception while parsing leaves this handler.
        /// </summary>
        private void server_FindAddressCandidatesCompleted(object sender, ArcGISServerRedirect.FindAddressCandidatesCompletedEventArgs e)
        { 
            // Without a subscriber nothing is done, retries included.
            if (GeocodeCompleted == null)
            {
                return;
            }

            if (e.Error != null)
            {
                System.Net.WebException wex = e.Error as System.Net.WebException;
                if (wex != null)
                {
                    // Retrieve username and password if any was saved, decrypt password
                    string username = WebServiceParametersHelper.FindUserName(_server.Url);
                    string password = "";
                    try {if (username != null) password = EncryptionHelper.Decrypt(WebServiceParametersHelper.FindPassword(_server.Url)); }
                    catch { password = null; }

                    // If proxy authentication is required, try assigning the proxy information
                    // from the system settings.
                    HttpWebResponse response = wex.Response as System.Net.HttpWebResponse;
                    // Same 407 ladder as the reverse handler: at most two proxy retries before the
                    // error is reported.
                    if (response != null && response.StatusCode == HttpStatusCode.ProxyAuthenticationRequired)
                    {
                        ProxyArgs proxyArgs = e.UserState as ProxyArgs;
                        if (proxyArgs != null && proxyArgs.ProxyAttempts <= 2)
                        {
                            // The first 407 only installs the system proxy when none is set. At
                            // ProxyAttempts 2 the proxy is also reconfigured through
                            // Environment.ConfigureProxy. A third 407 is reported below.
                            if (_server.Proxy == null)
                                _server.Proxy = ProxyHelper.InitializeWebProxy(_server.Url);
                            if (proxyArgs.ProxyAttempts > 1)
                            {
                                System.Net.WebProxy proxy = _server.Proxy as System.Net.WebProxy;
                                ESRI.ArcGISExplorer.Internal.Environment.ConfigureProxy(proxy, _server.Url.ToLower().StartsWith("https"), true);
                            }
                            proxyArgs.ProxyAttempts++;

                            // Preserve the original address being used in geocode request
                            if (proxyArgs.Args is Address)
                            {
                                // Address requests reuse this ProxyArgs and so keep their
                                // counters.
                                this.GeocodeAddressAsync(proxyArgs.Args as Address, proxyArgs);
                            }
                            else
                            {
                                // The dictionary overload builds a new ProxyArgs, so for
                                // dictionary input the proxy and service counters start over with
                                // each reissue.
                                this.GeocodeAddressAsync(proxyArgs.Args as Dictionary<string, string>);
                            }
                            return;
                        }
                    }


                    else if (response != null && response.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        // Same 401 handling as the reverse path, except that credentials entered
                        // in the dialog are only placed on the client and are not written to the
                        // saved settings.
                        _server.Credentials = new System.Net.NetworkCredential();
                        ProxyArgs proxyArgs = e.UserState as ProxyArgs;
                        if (proxyArgs != null)
                        {
                            if (proxyArgs.ServiceAttempts == 1 && (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(password)))
                            {
                                _server.Credentials = System.Net.CredentialCache.DefaultCredentials;
                            }
                            else if (proxyArgs.ServiceAttempts == 1 && !string.IsNullOrEmpty(username) && !string.IsNullOrEmpty(password))
                            {
                                _server.Credentials = new System.Net.NetworkCredential(username, password);
                            }
                            else
                            {
                                proxyArgs.ServiceAttempts++;

                                if (!Environment.DisplayUsernamePasswordDialog(_server.Url, out username, out password, out _saveCredentials))
                                {
                                    // A cancelled dialog raises GeocodeCompleted with null
                                    // arguments.
                                    GeocodeCompleted(this, null);
                                    return;
                                }
                                _server.Credentials = new System.Net.NetworkCredential(username, password);
                            }
                            proxyArgs.ServiceAttempts++;

                            // Preserve the original address being used in geocode request
                            if (proxyArgs.Args is Address)
                            {
                                this.GeocodeAddressAsync(proxyArgs.Args as Address, proxyArgs);
                            }
                            else
                            {
                                this.GeocodeAddressAsync(proxyArgs.Args as Dictionary<string, string>);
                            }
                            return;
                        }
                    }

                    else if (response != null && response.StatusCode == (HttpStatusCode)499)
                    {
                        ProxyArgs proxyArgs = e.UserState as ProxyArgs;
                        if (proxyArgs != null)
                        {
                            // As in the reverse path, a first attempt with a complete saved pair
                            // fetches a token without prompting and reissues.
                            if (proxyArgs.ServiceAttempts == 1 && !string.IsNullOrEmpty(username) && !string.IsNullOrEmpty(password))
                            {
                                this.GetToken();
                                // Preserve the original address being used in geocode request
                                if (proxyArgs.Args is Address)
                                {
                                    this.GeocodeAddressAsync(proxyArgs.Args as Address, proxyArgs);
                                }
                                else
                                {
                                    this.GeocodeAddressAsync(proxyArgs.Args as Dictionary<string, string>);
                                }
                                return;
                            }
                            else if (proxyArgs.ServiceAttempts <= 3)
                            {
                                proxyArgs.ServiceAttempts++;

                                
                                
                                if (!Environment.DisplayUsernamePasswordDialog(_server.Url, out username, out password, out _saveCredentials))
                                {
                                    GeocodeCompleted(this, null);
                                    return;
                                }
                                // Saved before GetToken because GetToken reads the stored values.
                                WebServiceParametersHelper.UpdateUserName(_server.Url, username);
                                WebServiceParametersHelper.UpdatePassword(_server.Url, ESRI.ArcGISExplorer.Internal.EncryptionHelper.Encrypt(password));
                                this.GetToken();
                                
                                // Preserve the original address being used in geocode request
                                if (proxyArgs.Args is Address)
                                {
                                    this.GeocodeAddressAsync(proxyArgs.Args as Address, proxyArgs);
                                }
                                else
                                {
                                    this.GeocodeAddressAsync(proxyArgs.Args as Dictionary<string, string>);
                                }
                                return;
                            }

                        }
                    }
                    else if (response != null && response.StatusCode == (HttpStatusCode)498)
                    {
                        ProxyArgs proxyArgs = e.UserState as ProxyArgs;
                        if (proxyArgs != null)
                        {
                            // A 498 refreshes the token and reissues while ServiceAttempts is at
                            // most 3.
                            if (proxyArgs.ServiceAttempts <= 3)
                            {
                                proxyArgs.ServiceAttempts++;
                                this.GetToken();

                                // Preserve the original address being used in geocode request
                                if (proxyArgs.Args is Address)
                                {
                                    this.GeocodeAddressAsync(proxyArgs.Args as Address, proxyArgs);
                                }
                                else
                                {
                                    this.GeocodeAddressAsync(proxyArgs.Args as Dictionary<string, string>);
                                }
                            }
                        }
                        // Returns whatever the attempt count, so past the limit no event is
                        // raised.
                        return;
                    }
                }
            }

            FindPlaceEventArgs eventArgs = new FindPlaceEventArgs();
            List<GeocodeResult> tempResults = new List<GeocodeResult>();
            if (e == null)
            {
                GeocodeCompleted(this, null);
                return;
            }

            // Errors that reach this point and empty record sets both report no results. Error
            // carries the exception, or null when the search simply found nothing.
            if (e.Error != null || e.Result.Records.Length == 0)
            {
                eventArgs.Error = e.Error;
                GeocodeCompleted(this, eventArgs);
                return;
            }

            ArcGISOnlineCandidate candidate = new ArcGISOnlineCandidate();

            // Column positions are found by exact, case-sensitive names, and a name that is absent
            // leaves -1. Shape and Score are used without a check, so a schema lacking either
            // throws here or in the loop.
            int fieldCount = e.Result.Fields.FieldArray.Length;
            int indexShape = -1;
            int indexMatchAddress = -1;
            int indexAddress = -1;
            int indexScore = -1;
            for (int c = 0; c < fieldCount; c++)
            {
                if (e.Result.Fields.FieldArray[c].Name == "Shape")
                    indexShape = c;
                if (e.Result.Fields.FieldArray[c].Name == "Match_addr")
                    indexMatchAddress = c;
                if (e.Result.Fields.FieldArray[c].Name == "Descr")
                    indexAddress = c;
                if (e.Result.Fields.FieldArray[c].Name == "Score")
                    indexScore = c;
            }
            // One WKID, read from the Shape field's geometry definition, is applied to every
            // candidate.
            int geoWkid = e.Result.Fields.FieldArray[indexShape].GeometryDef.SpatialReference.WKID;

            foreach (Record r in e.Result.Records)
            {
                // Low scores are dropped only when there is more than one record. Scores 92 and 35
                // keep only 92, while a lone record scoring 20 is kept.
                int score = Convert.ToInt32(r.Values[indexScore]);
                if (score < 40 && e.Result.Records.Length > 1)
                    continue;

                PointN value = r.Values[indexShape] as PointN;

                // The Shape value must be a PointN; any other value gives null and the X read
                // throws.
                candidate.Point = new Geometry.Point(value.X, value.Y);
                // Descr is preferred as the address text, and Match_addr is used only when Descr
                // is absent.
                if (indexAddress != -1)
                    candidate.Address = (string)r.Values[indexAddress];
                else
                    candidate.Address = (string)r.Values[indexMatchAddress];
                candidate.Score = score;
                candidate.CoordinateSystemID = geoWkid;                    

                tempResults.Add(new GeocodeResult(candidate));
            }

            // The first candidate is kept outright. Each later one is added only if, for some
            // result already kept, its Score is at least as high and its Name differs; `added`
            // turns true once the list is non-empty and is never reset. Example: 90 "A", 85 "B",
            // 95 "A" keeps only the first A, since 85 is below 90 and the later A shares its Name.
            bool added = false;
            for (int x = 0; x < tempResults.Count; x++)
            {
                for (int y = 0; y < eventArgs.Results.Count; y++)
                {
                    added = true;
                    if (tempResults[x].Score >= eventArgs.Results[y].Score && tempResults[x].Name != eventArgs.Results[y].Name)
                    {
                        eventArgs.Results.Add(tempResults[x]);
                        break;
                    }
                }
                if (added == false)
                    eventArgs.Results.Add(tempResults[x]);
            }

            GeocodeCompleted(this, eventArgs);
        }

        #endregion 

        /// <summary>
        /// Builds a token URL from the server URL, requests it synchronously with the saved user
        /// name and password, and writes the returned text into the server URL. It returns true
        /// only when every step succeeds; any exception yields false.
        /// </summary>
        private bool GetToken()
        {
            try {
            string retUrl = _server.Url;
            string username = WebServiceParametersHelper.FindUserName(retUrl);
            string password = "";
             // A missing user name leaves the password empty and a decrypt failure makes it null;
             // both are sent as empty strings below.
             try { if (username != null) password = EncryptionHelper.Decrypt(WebServiceParametersHelper.FindPassword(_server.Url)); }           
              catch { password = null; }

            if (!retUrl.ToLower().StartsWith("https"))
                retUrl = retUrl.Replace("http", "https");


            // Everything from the first lowercase "server" is cut and the tokens path appended, so
            // ".../arcgis/server/services/..." becomes
            // ".../arcgis/server/tokens?request=gettoken&username=". With no lowercase "server",
            // IndexOf returns -1, Remove throws and the method returns false.
            int serverIndex = retUrl.IndexOf("server");
            retUrl = retUrl.Remove(serverIndex, retUrl.Length - serverIndex);            
            retUrl += "server/tokens?request=gettoken&username=";
            // The user name and password are escaped for the query string, and null values become
            // empty.
            string tokenUrl = retUrl + Uri.EscapeDataString(username ?? "") + "&password=" + Uri.EscapeDataString(password ?? "");

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(tokenUrl);
            string tokenTemp;
            // Blocking request; the whole response body, untrimmed, becomes the token text.
            HttpWebResponse response = (HttpWebResponse)request.GetResponse();
            Stream stream = response.GetResponseStream();
            StreamReader reader = new StreamReader(stream);
            tokenTemp = reader.ReadToEnd();

            // The token goes into the query string. "…?wsdl" becomes "…?token=" followed by the
            // token. If the URL already holds "?token=", everything after it (the previous token,
            // also one restored with the URL from saved settings) is replaced by the new token.
            if (_server.Url.Contains("?wsdl"))
                _server.Url = _server.Url.Replace("?wsdl", "?token=") + tokenTemp;
            else
            {
                if (_server.Url.Contains("?token="))
                {
                    _server.Url = _server.Url.Substring(0, _server.Url.IndexOf("?token=") + "?token=".Length) + tokenTemp;
                }
                else
                {
                    _server.Url = _server.Url + "?token=" + tokenTemp;
                }
            }

           // The settings lookups in this class all key on _server.Url, so once the tokenized URL
           // is passed on, later lookups use the new value.
           WebServiceParametersHelper.UpdateUrl(_server.Url);
            // The text now appended to the URL.
            _token = tokenTemp;
            return true;
        }
            catch
            { return false; }
        }

        #region Region Geocode

        /// <summary>
        /// Returns the address fields for the current URL, trying the cache first, then the server,
        /// and caching a server answer. On a web error it adjusts the proxy, credentials or token
        /// by status and calls itself with attemptCount raised by one. It returns null when a limit
        /// is hit, a dialog is cancelled or the status is not handled; non-web exceptions are not
        /// caught here.
        /// </summary>
        private Fields GetAddressFieldsHelper(Int32 attemptCount)
        {
            Fields fields = null;
            try
            {
                fields = WebServiceParametersHelper.FindFields(_server.Url);
                if (fields == null)
                {
                    fields = _server.GetAddressFields();
                    if (fields != null)
                    {
                        WebServiceParametersHelper.UpdateFields(_server.Url, fields);
                    }
                }
                return fields;
            }
            catch (WebException wex)
            {
                // Retrieve username and password if any was saved, decrypt password
                string username = WebServiceParametersHelper.FindUserName(_server.Url);
                string password = "";
                try
                {
                    if (username != null) password = EncryptionHelper.Decrypt(WebServiceParametersHelper.FindPassword(_server.Url));
                }
                catch { password = null; }

                // If proxy authentication is required, try assigning the proxy information
                // from the system settings.
                HttpWebResponse response = wex.Response as System.Net.HttpWebResponse;
                if (response != null && response.StatusCode == HttpStatusCode.ProxyAuthenticationRequired)
                {
                    // Attempt 1 installs the system proxy, replacing any proxy already set;
                    // attempt 2 reconfigures it; attempt 3 gives up.
                    if (attemptCount == 1)
                        _server.Proxy = ESRI.ArcGISExplorer.Internal.ProxyHelper.InitializeWebProxy(_server.Url);
                    else if (attemptCount == 2)
                        ESRI.ArcGISExplorer.Internal.Environment.ConfigureProxy(_server.Proxy as System.Net.WebProxy, _server.Url.ToLower().StartsWith("https"), true);
                    else
                        return null;
                    return GetAddressFieldsHelper(++attemptCount);
                }

                else if (response != null && response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    // Attempt 1 uses saved or default credentials silently. From attempt 2 the
                    // user is prompted, with no attempt limit, until the dialog is cancelled.
                    if (attemptCount == 1 && (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(password)))
                    {
                        _server.Credentials = System.Net.CredentialCache.DefaultCredentials;
                    }
                    else if (attemptCount == 1 && !string.IsNullOrEmpty(username) && !string.IsNullOrEmpty(password))
                    {
                        _server.Credentials = new System.Net.NetworkCredential(username, password);
                    }
                    else
                    {
                        if (!ESRI.ArcGISExplorer.Internal.Environment.DisplayUsernamePasswordDialog(_server.Url, out username, out password, out _saveCredentials))
                        {
                            return null;
                        }
                        _server.Credentials = new System.Net.NetworkCredential(username, password);
                        WebServiceParametersHelper.UpdateUserName(_server.Url, username);
                        WebServiceParametersHelper.UpdatePassword(_server.Url, ESRI.ArcGISExplorer.Internal.EncryptionHelper.Encrypt(password));
                    }
                    return GetAddressFieldsHelper(++attemptCount);
                }

                else if (response != null && response.StatusCode == (HttpStatusCode)499)
                {
                    // Attempt 1 with a complete saved pair fetches a token without prompting.
                    // Otherwise, up to attempt 3, the user is prompted, the pair stored and a
                    // token fetched before retrying; beyond 3 the method returns null.
                    if (attemptCount == 1 && !string.IsNullOrEmpty(username) && !string.IsNullOrEmpty(password))
                    {
                        this.GetToken();
                        
                        return GetAddressFieldsHelper(++attemptCount);
                    }
                    else if (attemptCount <= 3)
                    {

                        if (!ESRI.ArcGISExplorer.Internal.Environment.DisplayUsernamePasswordDialog(_server.Url, out username, out password, out _saveCredentials))
                        {
                            return null;
                        }
                        WebServiceParametersHelper.UpdateUserName(_server.Url, username);
                        WebServiceParametersHelper.UpdatePassword(_server.Url, ESRI.ArcGISExplorer.Internal.EncryptionHelper.Encrypt(password));
                        this.GetToken();
                        return GetAddressFieldsHelper(++attemptCount);
                    }
                    return null;
                }

                else if (response != null && response.StatusCode == (HttpStatusCode)498)
                {
                    // With the new token the fields are asked for again, as after a 499; past
                    // attempt 3 the method returns null.
                    if (attemptCount > 3 || !this.GetToken())
                    {
                        return null;
                    }
                    return GetAddressFieldsHelper(++attemptCount);
                }
            }
            // Unhandled statuses and web errors without an HTTP response end here.
            return null;
        }

        /// <summary>
        /// Starts the attempt counter at 1.
        /// </summary>
        private Fields GetAddressFieldsHelper()
        {
            return GetAddressFieldsHelper(1);
        }

        /// <summary>
        /// Builds a property set from the service's address fields and the Address, then starts
        /// FindAddressCandidatesAsync, whose results arrive through the completion handler. Getting
        /// the fields can block and prompt, since it may run the recursive retry ladder.
        /// </summary>
        internal bool GeocodeAddressAsync(Address address, ProxyArgs proxyArgs)
        {
            try
            {
                Fields fields = GetAddressFieldsHelper();
                if (fields == null)
                {
                    // Without fields no request is started and no event is raised; this is the
                    // only false return.
                    return false;
                }

                PropertySet ps = new PropertySet();
                PropertySetProperty[] properties = new PropertySetProperty[fields.FieldArray.Length];

                // Field names are matched case-insensitively. A field not listed below is still
                // sent under its name, with no value assigned.
                for (int i = 0; i < fields.FieldArray.Length; i++)
                {
                    Field field = fields.FieldArray[i];
                    PropertySetProperty prop = new PropertySetProperty();
                    prop.Key = field.Name;
                    switch (field.Name.ToUpper())
                    {
                        case "ADDRESS":
                            prop.Value = address.Street;
                            break;
                        case "STREET":
                            prop.Value = address.Street;
                            break;
                        case "CITY":
                            prop.Value = address.City;
                            break;
                        case "COUNTRY":
                            prop.Value = address.Country;
                            break;
                        case "STATE":
                            prop.Value = address.StateProvince;
                            break;
                        case "ZIP":
                            prop.Value = address.PostalCode;
                            break;
                        case "PLACENAME":
                            // Joins three parts with ", ": City "B", StateProvince "C", Country
                            // "D" give "B, C, D". Empty parts keep their separators, as in ", C,
                            // D".
                            prop.Value = address.City + ", " + address.StateProvince + ", " + address.Country;
                            break;
                        case "POSTCODE":
                            prop.Value = address.PostalCode;
                            break;
                    }
                    properties.SetValue(prop, i);
                }
                ps.PropertyArray = properties;

                // A null ProxyArgs marks a first call. Reissues from the handler pass their
                // existing one, so the counters carry over.
                if (proxyArgs == null)
                {
                    proxyArgs = new ProxyArgs(1, address);
                }
                // Stored before the call starts so CancelAsyncRequest can reach it.
                _userState = proxyArgs;
                _server.FindAddressCandidatesAsync(ps, null, proxyArgs);
            }
            catch
            {
                // On any exception a call is started with no address and without a ProxyArgs user
                // state, so if it fails the handler's retry branches do not apply.
                _server.FindAddressCandidatesAsync(null, null);
            }
            // Returns true whether or not the catch path ran.
            return true;
        }

        /// <summary>
        /// Sends the dictionary's pairs directly as the property set, without looking up the
        /// address fields.
        /// </summary>
        internal bool GeocodeAddressAsync(Dictionary<string, string> address)
        {
            try
            {
                PropertySet ps = new PropertySet();
                // The array is sized to all entries. Pairs with an empty value are skipped and the
                // rest packed from index 0, so three entries with one empty value give two
                // properties followed by a null slot.
                PropertySetProperty[] properties = new PropertySetProperty[address.Count];
                Int32 count = 0;

                foreach (KeyValuePair<string, string> pair in address)
                {
                    PropertySetProperty prop = new PropertySetProperty();
                    prop.Key = pair.Key.Trim();
                    prop.Value = pair.Value.Trim();
                    // The emptiness check uses the untrimmed value, so a whitespace-only value is
                    // sent as an empty string.
                    if (!string.IsNullOrEmpty(pair.Value))
                    {
                        properties.SetValue(prop, count);
                        count++;
                    }
                }
                ps.PropertyArray = properties;

                // Every call gets a fresh ProxyArgs at 1, including reissues from the handler.
                ProxyArgs proxyArgs = new ProxyArgs(1, address);
                _userState = proxyArgs;
                _server.FindAddressCandidatesAsync(ps, null, proxyArgs);
            }
            catch
            {
                _server.FindAddressCandidatesAsync(null, null);
            }
            return true;
        }

        /// <summary>
        /// Asynchronously geocodes an address; the value is retrieved via the GeocodeCompleted event
        /// </summary>
        /// <param name="address">
        /// Address is an Address object that represents an address to geocode
        /// </param>
        public bool GeocodeAddressAsync(Address address)
        {
            // Passing a null ProxyArgs makes this a first attempt with new counters.
            return this.GeocodeAddressAsync(address, null);
        }

        /// <summary>
        /// Synchronously geocodes an address and returns a list of GeocodeResults, where each item contains a possible point match.
        /// </summary>
        /// <param name="address">
        /// Address is an Address object that contains the address to geocode.
        /// </param>
        public FindPlaceEventArgs GeocodeAddressSync(Address address)
        {
            // Synchronous version with no field cache and no retries: any exception, an
            // authentication failure included, returns null. Result filtering matches the async
            // handler.
            FindPlaceEventArgs eventArgs = new FindPlaceEventArgs();

            try
            {
                // The fields are fetched from the server on every call.
                Fields fields = _server.GetAddressFields();

                PropertySet ps = new PropertySet();
                PropertySetProperty[] properties = new PropertySetProperty[fields.FieldArray.Length];

                for (int i = 0; i < fields.FieldArray.Length; i++)
                {
                    Field field = fields.FieldArray[i];
                    PropertySetProperty prop = new PropertySetProperty();
                    prop.Key = field.Name;
                    switch (field.Name.ToUpper())
                    {
                        case "ADDRESS":
                            prop.Value = address.Street;
                            break;
                        case "STREET":
                            prop.Value = address.Street;
                            break;
                        case "CITY":
                            prop.Value = address.City;
                            break;
                        case "COUNTRY":
                            prop.Value = address.Country;
                            break;
                        case "STATE":
                            prop.Value = address.StateProvince;
                            break;
                        case "ZIP":
                            prop.Value = address.PostalCode;
                            break;
                        case "PLACENAME":
                            prop.Value = address.City + ", " + address.StateProvince + ", " + address.Country;
                            break;
                        case "POSTCODE":
                            prop.Value = address.PostalCode;
                            break;
                    }
                    properties.SetValue(prop, i);
                }

                List<GeocodeResult> tempResults = new List<GeocodeResult>();
                ArcGISOnlineCandidate candidate = new ArcGISOnlineCandidate();

                ps.PropertyArray = properties;
                // Blocks until the server answers.
                RecordSet recordSet = _server.FindAddressCandidates(ps, null);

                int fieldCount = recordSet.Fields.FieldArray.Length;
                int indexShape = -1;
                int indexMatchAddress = -1;
                int indexAddress = -1;
                int indexScore = -1;
                for (int c = 0; c < fieldCount; c++)
                {
                    if (recordSet.Fields.FieldArray[c].Name == "Shape")
                        indexShape = c;
                    if (recordSet.Fields.FieldArray[c].Name == "Match_addr")
                        indexMatchAddress = c;
                    if (recordSet.Fields.FieldArray[c].Name == "Descr")
                        indexAddress = c;
                    if (recordSet.Fields.FieldArray[c].Name == "Score")
                        indexScore = c;
                }
                foreach (Record r in recordSet.Records)
                {
                    int score = Convert.ToInt32(r.Values[indexScore]);
                    if (score < 40 && recordSet.Records.Length > 1)
                        continue;

                    Field[] fieldArray = recordSet.Fields.FieldArray;
                    // The Shape field's geometry definition is read for each record. When it is
                    // null, the candidate's CoordinateSystemID is left as it was.
                    GeometryDef geometryDef = fieldArray[indexShape].GeometryDef;

                    PointN value = r.Values[indexShape] as PointN;

                    candidate.Point = new Geometry.Point(value.X, value.Y);
                    if (geometryDef != null)
                    {
                        candidate.CoordinateSystemID = geometryDef.SpatialReference.WKID;
                    }
                    if (indexAddress != -1)
                        candidate.Address = (string)r.Values[indexAddress];
                    else
                        candidate.Address = (string)r.Values[indexMatchAddress];
                    candidate.Score = score;

                    tempResults.Add(new GeocodeResult(candidate));
                }
                // Same de-duplication as the async handler: the first candidate is kept, and later
                // ones only if they score at least as high as some kept result with a different
                // Name.
                bool added = false;
                for (int x = 0; x < tempResults.Count; x++)
                {
                    for (int y = 0; y < eventArgs.Results.Count; y++)
                    {
                        added = true;
                        if (tempResults[x].Score >= eventArgs.Results[y].Score && tempResults[x].Name != eventArgs.Results[y].Name)
                        {
                            eventArgs.Results.Add(tempResults[x]);
                            break;
                        }
                    }
                    if (added == false)
                        eventArgs.Results.Add(tempResults[x]);
                }
            }
            catch
            {
                return null;
            }
            // Error is never set on this path; failures return null instead.
            return eventArgs;
        }

        /// <summary>
        /// Synchronously geocodes an address and returns a list of GeocodeResults, where each item contains a possible point match.
        /// </summary>
        /// <param name="address">
        /// Address is a Dictionary of unique strings representing an address to geocode
        /// </param>
        public FindPlaceEventArgs GeocodeAddressSync(Dictionary<string, string> address)
        {
            // Turns the pairs into properties as the async dictionary overload does, then reads
            // the records as the Address version does.
            FindPlaceEventArgs eventArgs = new FindPlaceEventArgs();

            try
            {
                PropertySet ps = new PropertySet();
                // Same packing as the async dictionary overload: skipped empty values leave null
                // slots at the end.
                PropertySetProperty[] properties = new PropertySetProperty[address.Count];
                Int32 count = 0;

                foreach (KeyValuePair<string, string> pair in address)
                {
                    PropertySetProperty prop = new PropertySetProperty();
                    prop.Key = pair.Key.Trim();
                    prop.Value = pair.Value.Trim();
                    if (!string.IsNullOrEmpty(pair.Value))
                    {
                        properties.SetValue(prop, count);
                        count++;
                    }
                }

                List<GeocodeResult> tempResults = new List<GeocodeResult>();
                ArcGISOnlineCandidate candidate = new ArcGISOnlineCandidate();

                ps.PropertyArray = properties;
                // Blocks until the server answers.
                RecordSet recordSet = _server.FindAddressCandidates(ps, null);

                int fieldCount = recordSet.Fields.FieldArray.Length;
                int indexShape = -1;
                int indexMatchAddress = -1;
                int indexAddress = -1;
                int indexScore = -1;
                for (int c = 0; c < fieldCount; c++)
                {
                    if (recordSet.Fields.FieldArray[c].Name == "Shape")
                        indexShape = c;
                    if (recordSet.Fields.FieldArray[c].Name == "Match_addr")
                        indexMatchAddress = c;
                    if (recordSet.Fields.FieldArray[c].Name == "Descr")
                        indexAddress = c;
                    if (recordSet.Fields.FieldArray[c].Name == "Score")
                        indexScore = c;
                }
                foreach (Record r in recordSet.Records)
                {
                    int score = Convert.ToInt32(r.Values[indexScore]);
                    if (score < 40 && recordSet.Records.Length > 1)
                        continue;

                    Field[] fieldArray = recordSet.Fields.FieldArray;
                    GeometryDef geometryDef = fieldArray[indexShape].GeometryDef;

                    PointN value = r.Values[indexShape] as PointN;

                    candidate.Point = new Geometry.Point(value.X, value.Y);
                    if (geometryDef != null)
                    {
                        candidate.CoordinateSystemID = geometryDef.SpatialReference.WKID;
                    }
                    if (indexAddress != -1)
                        candidate.Address = (string)r.Values[indexAddress];
                    else
                        candidate.Address = (string)r.Values[indexMatchAddress];
                    candidate.Score = score;

                    tempResults.Add(new GeocodeResult(candidate));
                }
                bool added = false;
                for (int x = 0; x < tempResults.Count; x++)
                {
                    for (int y = 0; y < eventArgs.Results.Count; y++)
                    {
                        added = true;
                        if (tempResults[x].Score >= eventArgs.Results[y].Score && tempResults[x].Name != eventArgs.Results[y].Name)
                        {
                            eventArgs.Results.Add(tempResults[x]);
                            break;
                        }
                    }
                    if (added == false)
                        eventArgs.Results.Add(tempResults[x]);
                }
            }
            catch
            {
                return null;
            }
            return eventArgs;
        }

        #endregion

        #region ReverseGeocode

        /// <summary>
        /// Builds the reverse-geocode options and starts the async call for a point already in
        /// service form. The completion handler reissues through this overload, because
        /// ProxyArgs.Args holds a PointN.
        /// </summary>
        internal void ReverseGeocodeAsync(PointN point,ProxyArgs proxyArgs)
        {
            // Instead of setting the SenseReliability parameter, set the equivalent ReverseDistance
            // and ReverseDistanceUnits parameters directly

            PropertySetProperty distanceUnits = new PropertySetProperty();
            distanceUnits.Key = "ReverseDistanceUnits";
            distanceUnits.Value = "Meters";

            PropertySetProperty toler = new PropertySetProperty();
            // Together with the units above, this asks for matches within 100 meters of the point.
            toler.Key = "ReverseDistance";
            toler.Value = 100;

            GeographicCoordinateSystem gcs = new GeographicCoordinateSystem();
            // Results are requested in the geographic system with WKID 4326.
            gcs.WKID = 4326;
            gcs.WKIDSpecified = true;

            PropertySetProperty SRProp = new PropertySetProperty();
            SRProp.Key = "OutputSpatialReference";
            SRProp.Value = gcs;

            PropertySetProperty[] properties = new PropertySetProperty[] { distanceUnits, toler, SRProp };

            PropertySet ps = new PropertySet();
            ps.PropertyArray = properties;


            // A null ProxyArgs marks a first call. The point is kept in Args so the handler can
            // reissue it.
            if (proxyArgs == null)
            {
                proxyArgs = new ProxyArgs(1, point);
            }
            // Stored before the call starts so CancelAsyncRequest can reach it.
            _userState = proxyArgs;
            // Call asynch version of GeoCoding service's ReverseGeocode method
            _server.ReverseGeocodeAsync(point,false,ps,proxyArgs);
        }

        /// <summary>
        /// Uses the same options as the PointN overload. The first ProxyArgs keeps the built
        /// PointN, so retries go through the PointN overload.
        /// </summary>
        internal void ReverseGeocodeAsync(Geometry.Point point, ProxyArgs proxyArgs)
        {
            // Instead of setting the SenseReliability parameter, set the equivalent ReverseDistance
            // and ReverseDistanceUnits parameters directly

            PropertySetProperty distanceUnits = new PropertySetProperty();
            distanceUnits.Key = "ReverseDistanceUnits";
            distanceUnits.Value = "Meters";

            PropertySetProperty toler = new PropertySetProperty();
            toler.Key = "ReverseDistance";
            toler.Value = 100;

            GeographicCoordinateSystem gcs = new GeographicCoordinateSystem();
            gcs.WKID = 4326;
            gcs.WKIDSpecified = true;

            PropertySetProperty SRProp = new PropertySetProperty();
            SRProp.Key = "OutputSpatialReference";
            SRProp.Value = gcs;

            PropertySetProperty[] properties = new PropertySetProperty[] { distanceUnits, toler, SRProp };

            PropertySet ps = new PropertySet();
            ps.PropertyArray = properties;

            // X and Y are copied without reprojection and tagged with WKID 4326, so they must
            // already be in that system.
            PointN pointN = new PointN();
            pointN.X = point.X;
            pointN.Y = point.Y;
            pointN.SpatialReference = gcs;


            if (proxyArgs == null)
            {
                proxyArgs = new ProxyArgs(1, pointN);
            }
            _userState = proxyArgs;
            // Call asynch version of GeoCoding service's ReverseGeocode method
            _server.ReverseGeocodeAsync(pointN, false, ps, proxyArgs);
        }

        /// <summary>
        ///  Reverse geocodes a location asynchronously; the result is retrieved via the ReverseGeocodeCompleted event
        /// </summary>
        /// <param name="Point">
        /// Point is a ESRI.ArcGISExplorer.Geometry.Point object in decimal degrees like Lat/Lon
        /// </param>
        public void ReverseGeocodeAsync(Geometry.Point point)
        {
            // Passing a null ProxyArgs makes this a first attempt with new counters.
            this.ReverseGeocodeAsync(point, null);
        }
   

        #endregion

        /// <summary>
        /// Gets or sets the url for the Geocode Service
        /// </summary>
        public string URL
        {
            // Returns the live client URL, including any token GetToken appended.
            get { return _server.Url; }
            // A new URL also changes the key under which cached fields and saved credentials are
            // looked up.
            set { _server.Url = value; }
        }

        /// <summary>
        /// Gets the AddressFields property of the Geocode service, or null if the fields could not be retrieved.
        /// </summary>
        public Fields AddressFields
        {
            get
            {
                try
                {
                    // Asks the server directly, bypassing the cache and the retry ladder; any
                    // exception yields null.
                    return _server.GetAddressFields();
                }
                catch
                {
                    return null;
                }
            }
        }



        #region Event Handling

        /// <summary>
        /// Occurs after the Geocode service has completed geocoding. You need to handle it in your main application to retrieve the results of the Geocode service.
        /// </summary>
        public event System.EventHandler<FindPlaceEventArgs> GeocodeCompleted;

        /// <summary>
        /// Occurs after the Geocode service has reverse geocoded. You need to handle it in your main application to retrieve the results of the Geocode service.
        /// </summary>
        public event System.EventHandler<FindPlaceEventArgs> ReverseGeocodeCompleted;

        #endregion
    }
}

/*
 * Finds driving routes through a remote network analysis service and turns its compact directions
 * into route geometry, legs, distance and time for FindRouteCompleted subscribers. The constructor
 * and each FindRouteAsync call run Initialize, which loads route layer names and solver parameters
 * from saved settings or from the server and then sets the route options. FindRouteAsync then adds
 * the stops and starts an asynchronous solve. GetNALayerNames and _server_SolveCompleted answer
 * proxy, login and token errors by asking for credentials, renewing the token through GetToken2
 * and retrying with an attempt counter. On success the completion handler decodes each direction's
 * compressed geometry with ExtractPointsFromCompressedGeometry, ExtractInt and FromStringRadix32
 * and reports through RouteServiceCallback.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net;
using System.Xml.Serialization;
using System.IO;
using System.Web;
using ESRI.ArcGISExplorer.Geometry;
using ExplorerCore.DrivingDirections;
using ESRI.ArcGISExplorer.Internal;

namespace WebServices
{
    /// <summary>
    /// One service client and one parameter object are reused across requests, so settings made in
    /// Initialize and stops set in FindRouteAsync stay in place until they are overwritten.
    /// </summary>
    class ArcGISOnlineProxyRouteFinder : RouteFinderClass
    {
        /// <summary>
        /// The member names are sent as the impedance attribute name, so Time becomes "Time" and
        /// Length becomes "Length".
        /// </summary>
        public enum ImpedenceValues {Time,Length};
        /// <summary>
        /// Empty until ServiceDistanceUnits is set; an empty value maps to unknown units and gives
        /// the "kms" label.
        /// </summary>
        string _directionLengthUnits="";
        public override event RouteResultCompletedEventHandler FindRouteCompleted;
        private ArcGISServerRedirect.ArcGISExplorerNAServer _server;
        private ArcGISServerRedirect.NAServerSolverParams _solverParameters;
        /// <summary>
        /// The same object as _solverParameters seen as route parameters, so options and stops set
        /// on it go out with the solve.
        /// </summary>
        private ArcGISServerRedirect.NAServerRouteParams _routeParams;
        private string[] _cultures;
        private ImpedenceValues _impedance;
        /// <summary>
        /// Last token received by GetToken2; the token used on requests is carried in the query of
        /// _server.Url.
        /// </summary>
        private string _token;
        /// <summary>
        /// Filled by the login dialog's out parameter and exposed through SaveCredentials.
        /// </summary>
        private bool _saveCredentials;
        System.Collections.Generic.List<string> _addresses;
        /// <summary>
        /// Url must be set before Initialize because saved layer names, solver parameters and
        /// logins are looked up by it. Initialize here can make network calls and show login
        /// dialogs, and it runs before Impedence or ServiceDistanceUnits can be set, so those take
        /// effect only when FindRouteAsync runs Initialize again.
        /// </summary>
        public ArcGISOnlineProxyRouteFinder(string[] cultures, string customRouteServiceURL)
        {
            _server = new ArcGISServerRedirect.ArcGISExplorerNAServer();
            _server.Url = customRouteServiceURL;
            // Subscribed before any solve is started, so every asynchronous result reaches
            // _server_SolveCompleted.
            _server.SolveCompleted += new ArcGISServerRedirect.SolveCompletedEventHandler(_server_SolveCompleted);
            _cultures = cultures;

            Initialize();
        }

        /// <summary>
        /// attempt starts at 1, and each retry after an authentication or token error passes a
        /// higher value; the count decides which remedy is tried and when to give up with null.
        /// Names saved for this URL skip the server call, and names fetched from the server are
        /// saved only when not null.
        /// </summary>
        string[] GetNALayerNames(int attempt)
        {
            string[] strArray = null;

            //Ask saved layernames first before requesting from server
            try
            {
                strArray = WebServiceParametersHelper.FindLayerNames(_server.Url);
                if (strArray == null)
                {
                    strArray = _server.GetNALayerNames(ArcGISServerRedirect.esriNAServerLayerType.esriNAServerRouteLayer);
                    if (strArray != null)
                    {
                        WebServiceParametersHelper.UpdateLayerNames(_server.Url, strArray);
                    }
                }
                return strArray;
            }
            catch (WebException ex)
            {
                // A stored login counts only when both parts are non-empty; a failed lookup or
                // decryption sets the password to null, so the stored login is not used.
                string userName = WebServiceParametersHelper.FindUserName(_server.Url);
                string password = "";
                try
                {
                    if (userName != null)
                        password = EncryptionHelper.Decrypt(WebServiceParametersHelper.FindPassword(_server.Url));
                }
                catch
                {
                    password = null;
                }

                HttpWebResponse resp = ex.Response as HttpWebResponse;
                if (resp != null && resp.StatusCode == HttpStatusCode.ProxyAuthenticationRequired)
                {
                    // Proxy authentication: attempt 1 installs the proxy from ProxyHelper, attempt
                    // 2 configures it through the environment with https taken from the URL, and
                    // attempt 3 gives up with null.
                    if (attempt == 1)
                    {
                        _server.Proxy = ProxyHelper.InitializeWebProxy(_server.Url);
                    }
                    else if (attempt == 2)
                    {
                        ESRI.ArcGISExplorer.Internal.Environment.ConfigureProxy((WebProxy)_server.Proxy, (_server.Url.ToLower().StartsWith("https")) ? true : false, true);
                    }
                    else
                        return null;
                    return GetNALayerNames(attempt += 1);
                }

                if (resp != null && resp.StatusCode == HttpStatusCode.Unauthorized)
                {

                    if (attempt == 1)
                    {
                        // With no stored login, the names are asked for again with the default
                        // credentials.
                        if (string.IsNullOrEmpty(userName) || string.IsNullOrEmpty(password))
                        {
                            _server.Credentials = CredentialCache.DefaultCredentials;
                            return GetNALayerNames(attempt + 1);
                        }
                    }

                    // Attempt 1 always returns through one of these two branches, so the dialog
                    // below is reached only from attempt 2 on; each accepted dialog saves the
                    // login and retries, and cancelling returns null.
                    if (attempt == 1 && !string.IsNullOrEmpty(userName) && !string.IsNullOrEmpty(password))
                    {
                        _server.Credentials = new NetworkCredential(userName, password);


                        return GetNALayerNames(attempt + 1);

                    }

                    if (ESRI.ArcGISExplorer.Internal.Environment.DisplayUsernamePasswordDialog(_server.Url, out userName, out password, out _saveCredentials))
                    {
                        _server.Credentials = new NetworkCredential(userName, password);
                        WebServiceParametersHelper.UpdateUserName(_server.Url, userName);
                        WebServiceParametersHelper.UpdatePassword(_server.Url, EncryptionHelper.Encrypt(password));

                        return GetNALayerNames(attempt + 1);
                    }
                    else
                    {
                        return null;
                    }

                }

                else if (resp != null && (int)resp.StatusCode == 499)//Token Required
                {
                    // Token required: a stored login on the first attempt gets a token at once.
                    // Otherwise, up to attempt 3, the user is asked and the login is saved before
                    // GetToken2, which reads it back from saved settings. A cancelled dialog or a
                    // later attempt falls through to return null.
                    if ((attempt == 1) && (!string.IsNullOrEmpty(userName)) && (!string.IsNullOrEmpty(password)))
                    {
                        attempt+=1;
                        GetToken2();
                        return GetNALayerNames( attempt);
                    }
                    else if (attempt <= 3 && ESRI.ArcGISExplorer.Internal.Environment.DisplayUsernamePasswordDialog(_server.Url, out userName, out password, out _saveCredentials))
                    {
                        WebServiceParametersHelper.UpdateUserName(_server.Url, userName);
                        WebServiceParametersHelper.UpdatePassword(_server.Url, EncryptionHelper.Encrypt(password));
                        attempt+=1;
                        GetToken2();
                        return GetNALayerNames( attempt);
                    }
                }
                else if (resp != null && (int)resp.StatusCode == 498)//Invalid Token
                {
                    // Invalid token: the token is renewed and the call retried while attempt is at
                    // most 3, so the last retry runs with attempt 4.
                    if (attempt <= 3)
                    {
                        GetToken2();
                        return GetNALayerNames(attempt + 1);
                    }

                }
                else
                    return null;

            }

            return null;
        }

        string[] GetNALayerNames()
        {
            return GetNALayerNames(1);
        }
     
        /// <summary>
        /// If no layer names can be obtained it returns early and leaves the parameter fields as
        /// they were, which is null on the first call. Solver parameters come from saved settings
        /// for the URL, otherwise from the server for the first route layer, and are then saved.
        /// The options are rewritten on every call, so the current impedance, language, stop-order
        /// and unit settings are used.
        /// </summary>
        void Initialize()
        {
            string[] strArray = GetNALayerNames();
            if (strArray == null)
            {
                return;
            }

            _solverParameters = WebServiceParametersHelper.FindNAServerSolverParams(_server.Url);

            if (_solverParameters == null)
            {
                _solverParameters = _server.GetSolverParameters(strArray[0]);
                if (_solverParameters != null)
                {
                    WebServiceParametersHelper.UpdateNAServerParams(_server.Url, _solverParameters);

                }


            }




            _solverParameters.ReturnMap = false;
            // For example, the default Impedence value Time sets the attribute name "Time".
            _solverParameters.ImpedanceAttributeName = _impedance.ToString();
            // The as-cast gives null when the service returned another parameter type, and then
            // none of the route options below are set.
            _routeParams = _solverParameters as ArcGISServerRedirect.NAServerRouteParams;
            if (_routeParams != null)
            {
                // Set output line simplification to only return the true shape for the route
                _routeParams.OutputLines = ArcGISServerRedirect.esriNAOutputLineType.esriNAOutputLineTrueShape;

                // Don't return directions
                _routeParams.ReturnDirections = false;

                // Don't return individual route feature geometries
                _routeParams.ReturnRouteGeometries = false;

                // Do return the compressed directions in a string
                _routeParams.ReturnCompactDirections = true;

                // Don't ask route task to return Route object
                _routeParams.ReturnRoutes = false;

                // Ask route task to return stops
                _routeParams.ReturnStops = true;

                // Set language for returned directions
                if (ReturnLanguage != null)
                {
                    _routeParams.DirectionsLanguage = ReturnLanguage;
                }
                else
                {
                    // Without ReturnLanguage, directions are requested in en_US.
                    _routeParams.DirectionsLanguage = "en_US";
                }
                // Stop-order optimisation follows OptomizeStopOrder; the units on the next line
                // come from ServiceDistanceUnits through GetstringToEsriUnits, so the initial ""
                // gives unknown units.
                _routeParams.FindBestSequence = OptomizeStopOrder;

                // Set distance units for directions
                _routeParams.DirectionsLengthUnits = GetstringToEsriUnits(_directionLengthUnits);

            }

            return;

        }
        public bool SaveCredentials
        {
            get { return _saveCredentials; }
            set { _saveCredentials = value; }

        }

        private bool GetToken2()
        {
            try
            {
                string url = _server.Url;
                string userName = WebServiceParametersHelper.FindUserName(_server.Url);
                string password = "";
                try
                {
                    if (userName != null)
                        password = EncryptionHelper.Decrypt(WebServiceParametersHelper.FindPassword(_server.Url));
                }
                catch
                {
                    password = null;
                }


                if (!url.ToLower().StartsWith("https"))
                {
                    // Forces the https scheme for the token request.
                    url = url.Replace("http", "https");
                }
                int serverPos = url.IndexOf("server");
                url = url.Remove(serverPos, url.Length - serverPos);
                url += "server/tokens";
                // Missing login parts are sent as empty strings, and both values are escaped for
                // the form body.
                string body = "request=gettoken&username=" + Uri.EscapeDataString(userName ?? "") + "&password=" + Uri.EscapeDataString(password ?? "");
                var wreq = WebRequest.Create(url);
                wreq.Method = "POST";
                wreq.ContentType = "application/x-www-form-urlencoded";
                byte[] bodyBytes = Encoding.UTF8.GetBytes(body);
                wreq.ContentLength = bodyBytes.Length;
                using (Stream requestStream = wreq.GetRequestStream())
                {
                    requestStream.Write(bodyBytes, 0, bodyBytes.Length);
                }
                string token = "";

                WebResponse res = wreq.GetResponse();
                Stream responseStream = res.GetResponseStream();
                StreamReader sr = new StreamReader(responseStream);
                // The whole response body is taken as the token text.
                token = sr.ReadToEnd();

                // The three branches keep exactly one token query in the URL. A wsdl suffix
                // becomes "?token=", an old token is replaced by the new one, and otherwise the
                // query is added.
                if (_server.Url.Contains("?wsdl"))
                {
                    _server.Url = _server.Url.Replace("?wsdl", "?token=") + token;
                }
                else if (_server.Url.Contains("?token="))
                {

                    // Everything after "?token=" is the previous token, also one restored with the
                    // URL from saved settings while _token is still null.
                    _server.Url = _server.Url.Substring(0, _server.Url.IndexOf("?token=") + "?token=".Length) + token;
                }
                else
                {
                    _server.Url += "?token=" + token;
                }
                // The URL is saved and _token recorded only after the token request succeeded.
                WebServiceParametersHelper.UpdateUrl(_server.Url);

                _token = token;

                return true;
            }
            catch
            {

                return false;
            }

        }

        /// <summary>
        /// UserState carries the attempt number passed to SolveAsync. Token errors trigger a new
        /// token and a resubmit with the attempt incremented, for an invalid token up to attempt 3.
        /// Any other outcome is reported once through RouteServiceCallback.
        /// </summary>
        void _server_SolveCompleted(object sender, ArcGISServerRedirect.SolveCompletedEventArgs e)
        {
            RouteResultEventArgs args = new RouteResultEventArgs();

            // Only WebExceptions with token status codes are retried here; other errors, and an
            // invalid token after attempt 3, fall through and are reported with their message.
            if (e.Error != null)
            {


                WebException ex = e.Error as WebException;
                if (ex != null)
                {
                    string userName = WebServiceParametersHelper.FindUserName(_server.Url);
                    string password = "";
                    try
                    {
                        if (userName != null)
                            password = EncryptionHelper.Decrypt(WebServiceParametersHelper.FindPassword(_server.Url));
                    }
                    catch
                    {
                        password = null;
                    }

                    HttpWebResponse resp = ex.Response as HttpWebResponse;

                    if (resp != null && (int)resp.StatusCode == 499)//Token Required
                    {
                        // UserState is the attempt number: 1 from FindRouteAsync, then one higher
                        // for each resubmit.
                        if (((int)e.UserState == 1) && (!string.IsNullOrEmpty(userName)) && (!string.IsNullOrEmpty(password)))
                        {

                            GetToken2();
                            _server.SolveAsync(_solverParameters, (int)e.UserState + 1);
                            return;
                        }
                        else
                        {
                            // Cancelling returns without calling RouteServiceCallback, so
                            // subscribers receive no result for this request.
                            if (!ESRI.ArcGISExplorer.Internal.Environment.DisplayUsernamePasswordDialog(_server.Url, out userName, out password, out _saveCredentials))
                            {
                                return;
                            }
                            // Saved before GetToken2, which reads the login back from settings.
                            WebServiceParametersHelper.UpdateUserName(_server.Url, userName);
                            WebServiceParametersHelper.UpdatePassword(_server.Url, EncryptionHelper.Encrypt(password));
                            GetToken2();
                            _server.SolveAsync(_solverParameters, (int)e.UserState + 1);
                            return;
                        }
                    }
                    else if (resp != null && (int)resp.StatusCode == 498 && (int)e.UserState <= 3)//Invalid Token, renewed up to three times
                    {
                        GetToken2();
                        _server.SolveAsync(_solverParameters, (int)e.UserState + 1);
                        return;
                    }

                }

            }
            if (e.Error == null)
            {
                // Only the first compact-directions entry is read for the totals and the geometry.
                ArcGISServerRedirect.NAServerRouteResults route_results = (e.Result as ArcGISServerRedirect.NAServerRouteResults);

                args.Distance = route_results.CompactDirections[0].Summary.TotalLength;
                // Times are multiplied by 60 and truncated to whole seconds, for example 12.51
                // gives 750.
                args.TotalTimeInSeconds = (long)(route_results.CompactDirections[0].Summary.TotalTime * 60);


                args.RouteGeometry = new ExplorerCore.DrivingDirections.Polyline();


                // The WKID of the summary envelope's spatial reference becomes the route's
                // coordinate system.
                args.RouteGeometry.CoordSys = ((ArcGISServerRedirect.EnvelopeN)route_results.CompactDirections[0].Summary.Envelope).SpatialReference.WKID;

                args.RouteGeometry.CoordSysSpecified = true;
                // One path slot per direction; a direction without compressed geometry leaves its
                // slot null and adds no leg, so RouteLegs can be shorter than Paths.
                ExplorerCore.DrivingDirections.Point[][] arrPaths = new ExplorerCore.DrivingDirections.Point[route_results.CompactDirections[0].Directions.Length][];

                XY[] arrXY = null;
                for (int i = 0; i < route_results.CompactDirections[0].Directions.Length; i++)
                {
                    var validateString = route_results.CompactDirections[0].Directions[i].CompressedGeometry;
                    if (validateString != null)
                    {
                        arrXY = ExtractPointsFromCompressedGeometry(validateString);
                        ExplorerCore.DrivingDirections.Point[] arrPoints = new ExplorerCore.DrivingDirections.Point[arrXY.Length];
                        RouteResultEventArgs.RouteLeg routeLeg = new RouteResultEventArgs.RouteLeg();
                        routeLeg.LegInstruction = route_results.CompactDirections[0].Directions[i].Text;
                        routeLeg.LegLength = route_results.CompactDirections[0].Directions[i].Length;
                        routeLeg.LegTravelTime = (long)(route_results.CompactDirections[0].Directions[i].Time*60);
                        ExplorerCore.DrivingDirections.Point _centroid = new ExplorerCore.DrivingDirections.Point();
                        // The leg's Centroid is the first decoded point of that direction.
                        _centroid.X = arrXY[0].x;
                        _centroid.Y = arrXY[0].y;
                        routeLeg.Centroid = _centroid;
                        args.RouteLegs.Add(routeLeg);
                        for (int j = 0; j < arrXY.Length; j++)
                        {
                            ExplorerCore.DrivingDirections.Point p;
                            p = new ExplorerCore.DrivingDirections.Point();
                            p.X = arrXY[j].x;
                            p.Y = arrXY[j].y;
                            arrPoints[j] = p;
                        }

                        arrPaths[i] = arrPoints;
                    }
                }

                args.RouteGeometry.Paths = arrPaths;
                // The label is "Miles" only for exactly "miles", which is case-sensitive here; any
                // other value, including "km" or "feet", gives "kms".
                if (_directionLengthUnits == "miles")
                {
                    args.Units = "Miles";
                }
                else
                {
                    args.Units = "kms";
                }
            }

            else
            {
                args.Error = e.Error.Message;

            }
            // Reached both for results and for errors not retried above.
            RouteServiceCallback(args);

        }

        /// <summary>
        /// Runs Initialize again so property changes made since construction are applied, then
        /// sends one property set per stop with keys X and Y, in list order. The result arrives
        /// later through _server_SolveCompleted. Any exception while preparing, for example when no
        /// parameters could be loaded, reports null args through RouteServiceCallback instead of
        /// throwing.
        /// </summary>
        public override void FindRouteAsync(System.Collections.Generic.List<ESRI.ArcGISExplorer.Geometry.Point> stops, System.Collections.Generic.List<string> addresses)
        {
            try
            {
                Initialize();
                _addresses = addresses;
                ArcGISServerRedirect.NAServerPropertySets propSets = new ArcGISServerRedirect.NAServerPropertySets();

                // Sets the locations
                ArcGISServerRedirect.PropertySet[] propSetArray = new ArcGISServerRedirect.PropertySet[stops.Count];
                for (int i = 0; i < stops.Count; i++)
                {
                    double X, Y;
                    X = stops[i].X;
                    Y = stops[i].Y;


                    ArcGISServerRedirect.PropertySetProperty[] propArray = new ArcGISServerRedirect.PropertySetProperty[2];
                    propArray[0] = new ArcGISServerRedirect.PropertySetProperty();
                    propArray[0].Key = "X";
                    propArray[0].Value = X;
                    propArray[1] = new ArcGISServerRedirect.PropertySetProperty();
                    propArray[1].Key = "Y";
                    propArray[1].Value = Y;
                    ArcGISServerRedirect.PropertySet propSet = new ArcGISServerRedirect.PropertySet();
                    propSet.PropertyArray = propArray;
                    propSetArray[i] = propSet;
                }
                // Set stops

                propSets.PropertySets = propSetArray;
                // Because _routeParams is the same object as _solverParameters, the stops become
                // part of the solve below.
                _routeParams.Stops = propSets;

                // Call service with parameters.
                _server.SolveAsync(_solverParameters, 1);

            }
            catch
            {
                RouteServiceCallback(null);
            }
        }

        /// <summary>
        /// The string is a run of signed base-32 integers: the first is the divisor, and the rest
        /// are x,y pairs of differences added to the previous point. Example "+a+k+c-2+1": divisor
        /// 10, then (20,12) gives (2.0,1.2), and (-2,1) makes the running sums (18,13) and the
        /// point (1.8,1.3).
        /// </summary>
        private XY[] ExtractPointsFromCompressedGeometry(string compresedGeometry)
        {
            List<XY> listXY = new List<XY>();

            int startPos = 0;

            // Extract the start uncompression value.
            double u0 = ExtractInt(compresedGeometry, ref startPos);

            int x0 = 0, y0 = 0;

            int srcLen = compresedGeometry.Length;

            XY xy;

            // Loops until ExtractInt has consumed the whole string; the running sums x0 and y0
            // start at zero.
            while (startPos != srcLen)
            {
                int x = ExtractInt(compresedGeometry, ref startPos);

                int y = ExtractInt(compresedGeometry, ref startPos);

                int xx = x0 + x;

                int yy = y0 + y;

                // u0 is a double, so the division keeps fractions.
                double uxx = xx / u0;

                double uyy = yy / u0;

                xy = new XY();

                xy.x = uxx;

                xy.y = uyy;

                listXY.Add(xy);

                x0 = xx;
                y0 = yy;
            }

            return listXY.ToArray();

        }


        /// <summary>
        /// A decoded coordinate pair, already divided by the leading divisor.
        /// </summary>
        struct XY
        {
            public double x;

            public double y;
        }

        /// <summary>
        /// Reads one token starting at nStartPos: its leading sign is kept, and the next '+' or '-'
        /// or the end of the string ends it. On success nStartPos moves to the next sign;
        /// Int32.MinValue is returned only when nothing was read, and then nStartPos is unchanged.
        /// </summary>
        int ExtractInt(string src, ref int nStartPos)
        {

            bool bEnd = false;

            StringBuilder sb = new StringBuilder();

            int pos = nStartPos;

            while (!bEnd)
            {

                char c = src[pos];

                // A sign at the start position belongs to this token; any later sign begins the
                // next one.
                if (c == '+' || c == '-')
                {
                    if (pos != nStartPos)
                    {
                        bEnd = true;
                        continue;
                    }
                }

                sb.Append(c);

                pos++;

                if (pos == src.Length)
                {

                    bEnd = true;
                }
            }

            int n = Int32.MinValue;

            if (sb.Length > 0)
            {

                n = FromStringRadix32(sb.ToString());

                nStartPos = pos;
            }

            return n;

        }

        /// <summary>
        /// Parses a token whose first character is '+' or '-', followed by base-32 digits 0-9 and
        /// a-v (values 0-31), each shifting the value five bits left. For example "+10" is 1*32+0 =
        /// 32 and "-v" is -31. Any other digit or first character throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private int FromStringRadix32(string s)
        {

            int n = 0;

            // skip over (- or %2B for plus sign)

            for (int i = 1; i < s.Length; i++)
            {


                char c = s[i];

                if (c >= '0' && c <= '9')
                {
                    n = (n << 5) + (Convert.ToInt32(c) - Convert.ToInt32('0'));
                }
                else if (c >= 'a' && c <= 'v')
                {

                    // start at 10, since 0-9 are numbers

                    n = (n << 5) + (Convert.ToInt32(c) - Convert.ToInt32('a') + 10);
                }
                else
                {
                    throw new ArgumentOutOfRangeException();

                }
            }


            // The sign is applied only after all digits have been read.
            if (s[0] == '-')
            {

                n = -n;
            }
            else if (s[0] != '+')
            {

                throw new ArgumentOutOfRangeException();
            }

            return n;

        }

        /// <summary>
        /// Raises FindRouteCompleted only when a handler is attached; args is null when
        /// FindRouteAsync failed before sending.
        /// </summary>
        public override void RouteServiceCallback(RouteResultEventArgs args)
        {

            if (FindRouteCompleted == null)
            {
                return;
            }
            FindRouteCompleted(this, args);
        }

        /// <summary>
        /// Read by Initialize for the directions units and by the completion handler for the Units
        /// label; changes apply on the next FindRouteAsync.
        /// </summary>
        public string ServiceDistanceUnits
        {
            get
            {
                return _directionLengthUnits;
            }
            set
            {
                _directionLengthUnits = value;
            }
        }

        /// <summary>
        /// Used by Initialize as the impedance attribute name, so a change applies from the next
        /// FindRouteAsync.
        /// </summary>
        public ImpedenceValues Impedence
        {
            get
            {
                return _impedance;
            }
            set
            {
                _impedance = value;
            }
        }

        /// <summary>
        /// Changing the URL changes which saved layer names, parameters and login are looked up; it
        /// takes effect when Initialize next runs.
        /// </summary>
        public string URL
        {
            get
            {
                return _server.Url;
            }
            set
            {
                _server.Url = value;
            }
        }

        /// <summary>
        /// Returns the array passed to the constructor.
        /// </summary>
        public string[] Cultures
        {
            get
            {
                return _cultures;
            }
        }

        /// <summary>
        /// Matches case-insensitively; "kilometers" and "km" both give kilometres, and anything
        /// unmatched, including "", gives unknown.
        /// </summary>
        private  ArcGISServerRedirect.esriNetworkAttributeUnits GetstringToEsriUnits(string stresriUnits)
        {
            switch (stresriUnits.ToLower())
            {

                case "inches":
                    return ArcGISServerRedirect.esriNetworkAttributeUnits.esriNAUInches;

                case "feet":
                    return ArcGISServerRedirect.esriNetworkAttributeUnits.esriNAUFeet;

                case "yards":
                    return ArcGISServerRedirect.esriNetworkAttributeUnits.esriNAUYards;

                case "miles":
                    return ArcGISServerRedirect.esriNetworkAttributeUnits.esriNAUMiles;

                case "nautical miles":
                    return ArcGISServerRedirect.esriNetworkAttributeUnits.esriNAUNauticalMiles;

                case "millimeters":
                    return ArcGISServerRedirect.esriNetworkAttributeUnits.esriNAUMillimeters;

                case "centimeters":
                    return ArcGISServerRedirect.esriNetworkAttributeUnits.esriNAUCentimeters;

                case "meters":
                    return ArcGISServerRedirect.esriNetworkAttributeUnits.esriNAUMeters;

                case "kilometers":
                    return ArcGISServerRedirect.esriNetworkAttributeUnits.esriNAUKilometers;

                   case "km":
                    return ArcGISServerRedirect.esriNetworkAttributeUnits.esriNAUKilometers;
                case "decimal degrees":
                    return ArcGISServerRedirect.esriNetworkAttributeUnits.esriNAUDecimalDegrees;

                case "decimeters":
                    return ArcGISServerRedirect.esriNetworkAttributeUnits.esriNAUDecimeters;

                case "seconds":
                    return ArcGISServerRedirect.esriNetworkAttributeUnits.esriNAUSeconds;

                case "minutes":
                    return ArcGISServerRedirect.esriNetworkAttributeUnits.esriNAUMinutes;

                case "hours":
                    return ArcGISServerRedirect.esriNetworkAttributeUnits.esriNAUHours;

                case "days":
                    return ArcGISServerRedirect.esriNetworkAttributeUnits.esriNAUDays;

                case "unknown":
                    return ArcGISServerRedirect.esriNetworkAttributeUnits.esriNAUUnknown;


                default:
                    return ArcGISServerRedirect.esriNetworkAttributeUnits.esriNAUUnknown;
            }
        }
    }
}

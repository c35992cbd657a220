using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Web.Script.Serialization;
using ESRI.ArcGISExplorer.Geometry;

namespace WebServices
{
    /// <summary>
    /// CLASS:          ArcGISOnlineRESTRouteFinder
    /// 
    /// DESCRIPTION:    This class gets directions from between points 
    ///                 defined by the client. These directions can be 
    ///                 either driving or walking.
    /// </summary>
    /// <seealso cref="ESRI.ArcGISExplorer.Geometry.Point"/>
    /// <seealso cref="ESRI.ArcGISExplorer.Geometry.Geometry"/>
    /// <seealso cref="ESRI.ArcGISExplorer.Geometry.Polyline"/>
    public class ArcGISOnlineRESTRouteFinder
    {
        /// <summary>
        /// The asynchronous path submits a job to the geoprocessing service and polls it. The
        /// synchronous path calls the network analysis solve operation directly. The two take
        /// different query parameter names, so a parameter cannot be moved from one URL to the
        /// other as it is.
        /// </summary>
        private static string urlAsync = "https://logistics.arcgis.com/arcgis/rest/services/World/Route/GPServer/FindRoutes/";
        private static string urlSync = "https://route.arcgis.com/arcgis/rest/services/World/Route/NAServer/Route_World/";

        /// <summary>
        /// The asynchronous callbacks fill this in stage by stage and hand it to RouteCompleted
        /// only once stops, routes and directions have all arrived. Together with _jobID it allows
        /// one route at a time per instance: a second call replaces both while the first chain is
        /// still running.
        /// </summary>
        private RouteEventArgs eventArg;

        #region Public Properties
        /// <summary>
        /// PROPERTY: Token
        /// 
        /// The authentication token.
        /// </summary>
        public string Token { get; set; }

        /// <summary>
        /// PROPERTY: RouteType
        /// 
        /// The type of route (drive or walk).
        /// </summary>
        public string RouteType { get; set; }

        /// <summary>
        /// PROPERTY: DistanceUnit
        /// 
        /// The type of units of distance (miles or kilometers).
        /// </summary>
        public string DistanceUnit { get; set; }

        /// <summary>
        /// PROPERTY: Language
        /// 
        /// The language (English, etc)
        /// </summary>
        public string Language { get; set; }

        /// <summary>
        /// PROPERTY: ReturnToStart
        /// 
        /// True if the route should return to the start at the end.
        /// </summary>
        public string ReturnToStart { get; set; }

        /// <summary>
        /// PROPERTY: OptimizeStops
        /// 
        /// True if the order of the stops should be optimized for the fastest route.
        /// </summary>
        public string OptimizeStops { get; set; }

        /// <summary>
        /// PROPERTY: PortalRoutingURL
        /// 
        /// Used if a route service in portal should be used for routing.
        /// </summary>
        public string PortalRoutingURL { get; set; }
	
        /// <summary>
        /// Set from the job submission response and reused by every status and result URL that
        /// follows.
        /// </summary>
        private string _jobID = "";

        #endregion

        #region Events
        /// <summary>
        /// EVENT: RouteCompleted
        /// 
        /// This event gets called after a route is completed.
        /// </summary>
        public event EventHandler<RouteEventArgs> RouteCompleted;

        /// <summary>
        /// EVENT: RouteCompletedSync
        /// 
        /// This event gets called when a route is completed in a synchronous fasion.
        /// </summary>
        public event EventHandler<SimplifiedDirections> RouteCompletedSync;

        /// <summary>
        /// EVENT: RouteCompletedError
        /// 
        /// This event gets called when a synchronous route fails.
        /// </summary>
        public event EventHandler<Error> RouteCompletedError;
        #endregion

        #region Constructor
        /// <summary>
        /// METHOD: ArcGISOnlineRESTRouteFinder
        /// 
        /// This gets called when the class is created.
        /// </summary>
        public ArcGISOnlineRESTRouteFinder()
        {
            // These are written into the query as text, so they default to "false" rather than
            // null. The other string properties have no default, and an unset one adds an empty
            // value to the query.
            ReturnToStart = "false";
            OptimizeStops = "false";
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// METHOD: FindRouteAsync
        /// 
        /// This method finds a route between the stops provided and gives the driving/walking directions.
        /// </summary>
        /// <param name="stops">Stops along route.</param>
        /// <param name="addresses">Stops addresses are placed here.</param>
        public void FindRouteAsync(List<Point> stops, List<string> addresses)
        {
            //Initialize event arg
            eventArg = new RouteEventArgs();
            // eventArg is replaced before the request is built, so no result from an earlier route
            // is carried into this one.
            FindRouteAsyncInternal(stops, addresses);
        }
        #endregion

        #region Protected Methods
        /// <summary>
        /// METHOD: FindRouteAsyncInternal
        /// 
        /// Does the actual async request
        /// </summary>
        /// <param name="stops"></param>
        /// <param name="addresses"></param>
        internal void FindRouteAsyncInternal(List<Point> stops, List<string> addresses)
        {
            //Build URL
            string url = urlAsync + "submitJob?";
            // The token and the other property values are appended as they stand; only the stops
            // JSON is escaped.
            url += "token=" + Token;

            //Get all stops in X,Y format
            string szPoints = "{\"features\":[";
            for (int i = 0; i < stops.Count; i++)
            {
                // Names longer than 50 characters are cut to 50, and the cut name is written back
                // into the caller's list. addresses must have at least as many entries as stops.
                if(addresses[i].Length > 50)
                {
                    addresses[i] = addresses[i].Substring(0,50);
                }

                szPoints = szPoints + "{\"attributes\":{\"Name\":\"" + addresses[i] + "\"},\"geometry\":{\"x\":";
                // The fixed en-US culture keeps '.' as the decimal separator. Under a culture that
                // uses ',' a value like 12.5 would print as 12,5 and break the JSON.
                szPoints += stops[i].X.ToString(CultureInfo.CreateSpecificCulture("en-US"));
                szPoints += ",\"y\":";
                szPoints += stops[i].Y.ToString(CultureInfo.CreateSpecificCulture("en-US")) + "}}";
                // The comma goes only between features, so an empty stops list gives
                // {"features":[]}.
                if (i < stops.Count - 1)
                {
                    szPoints += ",";
                }
            }
            szPoints += "]}";

            // The stops JSON holds quotes, braces and commas, so it is escaped before it goes into
            // the query string.
            url += "&stops=" + Uri.EscapeDataString(szPoints);
            url += "&populate_directions=true&directions_distance_units=" + DistanceUnit + "&directions_language=" + Language;
            url += "&reorder_stops_to_find_optimal_routes=" + OptimizeStops;
            url += "&return_to_start=" + ReturnToStart;
            url += "&f=json";

            HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(url);
            request.Method = "GET";

            try
            {
                // Only a failure to start the request lands in this catch; network and service
                // failures surface later in FinishWebRequest.
                request.BeginGetResponse(new AsyncCallback(FinishWebRequest), request);
            }
            catch
            {
                // Every failure in the asynchronous chain is reported as RouteCompleted with null
                // arguments, so handlers must accept a null RouteEventArgs.
                RouteCompleted(null, null);
            }
        }

        /// <summary>
        /// METHOD: FinishWebRequest
        /// 
        /// This gets called when the webclient has to check the job status
        /// </summary>
        /// <param name="httpResult">The JSON results from the RouteFinder service</param>
        internal void FinishWebRequest(IAsyncResult httpResult)
        {
            //If the response is good then send elements to the page
            try
            {
                // This handles both the submitJob response and every status poll, since both carry
                // jobId and jobStatus.
                HttpWebResponse response = (((httpResult.AsyncState as HttpWebRequest)).EndGetResponse(httpResult)) as HttpWebResponse;
                Stream stream = response.GetResponseStream();
                JavaScriptSerializer serializer = new JavaScriptSerializer();
                String contents;
                using (StreamReader reader = new StreamReader(stream))
                {
                    contents = reader.ReadToEnd();
                }

                ArcGISOnlineRESTRouteJSONJobID result = serializer.Deserialize<ArcGISOnlineRESTRouteJSONJobID>(contents);
                if(result != null)
                {
                    _jobID = result.jobId;
                    // While the job is queued or running, the status is requested again at once
                    // and the answer comes back to this same method. The loop ends only when the
                    // status leaves these three values.
                    if(result.jobStatus == "esriJobSubmitted" || result.jobStatus == "esriJobExecuting" || result.jobStatus == "esriJobWaiting")
                    {
                        //Prepare another HTTP request for status
                        string url = urlAsync + "jobs/" + _jobID + "/" + "?token=" + Token + "&returnMessages=true&f=json";
                        HttpWebRequest routeReq = (HttpWebRequest)HttpWebRequest.Create(url);
                        routeReq.Method = "GET";       
                        routeReq.BeginGetResponse(new AsyncCallback(FinishWebRequest), routeReq);
                    }
                    else if(result.jobStatus == "esriJobSucceeded")
                    {
                        //Download the stops
                        string url = urlAsync + "jobs/" + _jobID + "/" + "results/" + "output_stops" + "?token=" + Token + "&returnMessages=true&f=json";
                        // Results are fetched in a fixed order: output_stops, then output_routes,
                        // then Output_Directions. Each callback starts the next one.
                        HttpWebRequest stopsReq = (HttpWebRequest)HttpWebRequest.Create(url);
                        stopsReq.Method = "GET";       
                        stopsReq.BeginGetResponse(new AsyncCallback(FinishOutputStops), stopsReq);
                    }
                    else //From solve, we have a problem
                    {
                        // Any other status, such as a failed job, ends the chain.
                        RouteCompleted(null, null);
                    }
                }
                else //From solve, we have a problem
                {
                    RouteCompleted(null, null);
                }
            }
            catch
            {
                RouteCompleted(null, null);
            }
        }

        /// <summary>
        /// METHOD: FinishOutputStops
        /// 
        /// This gets called when the webclient has to check the output stops
        /// </summary>
        /// <param name="httpResult">The JSON results from the RouteFinder service</param>
        internal void FinishOutputStops(IAsyncResult httpResult)
        {
            //If the response is good then send elements to the page
            try
            {
                HttpWebResponse response = (((httpResult.AsyncState as HttpWebRequest)).EndGetResponse(httpResult)) as HttpWebResponse;
                Stream stream = response.GetResponseStream();
                JavaScriptSerializer serializer = new JavaScriptSerializer();
                string contents = "";
                using (StreamReader reader = new StreamReader(stream))
                {
                    contents = reader.ReadToEnd();
                }
                ArcGISOnlineRESTRouteJSONOutputStops result =
                   serializer.Deserialize<ArcGISOnlineRESTRouteJSONOutputStops>(contents);
                if (result != null)
                {
                    //Save results to event result
                    eventArg.OutputStops = result;

                    //Prepare another HTTP request for Output Routes
                    string url = urlAsync + "jobs/" + _jobID + "/" + "results/" + "output_routes" + "?token=" + Token + "&f=json";
                    HttpWebRequest routesReq = (HttpWebRequest)HttpWebRequest.Create(url);
                    routesReq.Method = "GET";
                    routesReq.BeginGetResponse(new AsyncCallback(FinishOutputRoutesWebRequest), routesReq);
                }
                else //From solve, we have a problem
                {
                    RouteCompleted(null, null);
                }
            }
            catch
            {
                RouteCompleted(null, null);
            }
        }

        /// <summary>
        /// METHOD: FinishOutputRoutesWebRequest
        /// 
        /// This gets called when the second webclient gets a response
        /// </summary>
        /// <param name="httpResult">Results from web request</param>
        internal void FinishOutputRoutesWebRequest(IAsyncResult httpResult)
        {
            //If the response is good then send elements to the page
            try
            {
                HttpWebResponse response = (((httpResult.AsyncState as HttpWebRequest)).EndGetResponse(httpResult)) as HttpWebResponse;
                Stream stream = response.GetResponseStream();
                JavaScriptSerializer serializer = new JavaScriptSerializer();
                string contents = "";
                using (StreamReader reader = new StreamReader(stream))
                {
                    contents = reader.ReadToEnd();
                }
                ArcGISOnlineRESTRouteJSONOutputRoutes result =
                   serializer.Deserialize<ArcGISOnlineRESTRouteJSONOutputRoutes>(contents);

                if (result != null)
                {
                    //Save results to event result
                    eventArg.OutputRoutes = result;

                    //Prepare another HTTP request for Output Directions
                    string url = urlAsync + "jobs/" + _jobID + "/" + "results/" + "Output_Directions" + "?token=" + Token + "&returnMessages=true&f=json";
                    HttpWebRequest directionsReq = (HttpWebRequest)HttpWebRequest.Create(url);
                    directionsReq.Method = "GET";
                    directionsReq.BeginGetResponse(new AsyncCallback(FinishRouteDirectionsWebRequest), directionsReq);
                }
                else //From solve, we have a problem
                {
                    RouteCompleted(null, null);
                }
            }
            catch
            {
                RouteCompleted(null, null);
            }
        }

        /// <summary>
        /// METHOD: FinishRouteDirectionsWebRequest
        /// 
        /// This gets called when the directions webclient gets a response
        /// </summary>
        /// <param name="httpResult">Results from web request</param>
        internal void FinishRouteDirectionsWebRequest(IAsyncResult httpResult)
        {
            //If the response is good then send elements to the page
            try
            {
                HttpWebResponse response = (((httpResult.AsyncState as HttpWebRequest)).EndGetResponse(httpResult)) as HttpWebResponse;
                Stream stream = response.GetResponseStream();
                JavaScriptSerializer serializer = new JavaScriptSerializer();
                string contents;
                using (StreamReader reader = new StreamReader(stream))
                {
                    contents = reader.ReadToEnd();
                }
                ArcGISOnlineRESTRouteDirectionsJSON result = serializer.Deserialize<ArcGISOnlineRESTRouteDirectionsJSON>(contents);
                if (result != null)
                {
                    //Save results to event result
                    eventArg.RouteDirections = result;
                    // Copied so that handlers can label the direction lengths with the unit that
                    // was requested.
                    eventArg.DistanceUnit = DistanceUnit;
                    //We got a result, so fire
                    RouteCompleted(null, eventArg);
                }
                else //From solve, we have a problem
                {
                    RouteCompleted(null, null);
                }
            }
            catch
            {
                RouteCompleted(null, null);
            }
        }

        /// <summary>
        /// METHOD: FindRouteSync
        /// 
        /// This method finds a route between the stops provided and gives the driving/walking directions.
        /// </summary>
        /// <param name="stops">Stops along route.</param>
        /// <param name="addresses">Stops addresses are placed here.</param>
        /// <param name="bPortal">If this service call is using portal service</param>
        public void FindRouteSync(List<Point> stops, List<string> addresses, bool bPortal)
        {
            //Initialize event arg
            eventArg = new RouteEventArgs();

            FindRouteSyncInternal(stops, addresses, bPortal);
        }

        /// <summary>
        /// Runs on the calling thread and raises its events there.
        /// </summary>
        public void FindRouteSyncInternal(List<Point> stops, List<string> addresses, bool bPortal)
        {
            //Build URL
            string url = String.Empty;
            if(bPortal)
            {
                url = PortalRoutingURL;
            }
            else
            {
                url = urlSync;
            }           
            // PortalRoutingURL is taken as the service root, and "/solve" is appended to it.
            url += "/solve?token=" + Token;

            //Get all stops in X,Y format
            string szPoints = "{\"features\":[";
            for (int i = 0; i < stops.Count; i++)
            {
                szPoints = szPoints + "{\"attributes\":{\"Name\":\"" + addresses[i] + "\"},\"geometry\":{\"x\":";
                szPoints += stops[i].X.ToString(CultureInfo.CreateSpecificCulture("en-US"));
                szPoints += ",\"y\":";
                szPoints += stops[i].Y.ToString(CultureInfo.CreateSpecificCulture("en-US")) + "}}";
                if (i < stops.Count - 1)
                {
                    szPoints += ",";
                }
            }
            // The solve operation has no return-to-start parameter: the first stop is given once more
            // as the last one.
            if (String.Equals(ReturnToStart, "true", StringComparison.OrdinalIgnoreCase) && stops.Count > 0)
            {
                szPoints += ",{\"attributes\":{\"Name\":\"" + addresses[0] + "\"},\"geometry\":{\"x\":" + stops[0].X.ToString(CultureInfo.CreateSpecificCulture("en-US")) + ",\"y\":" + stops[0].Y.ToString(CultureInfo.CreateSpecificCulture("en-US")) + "}}";
            }
            szPoints += "]}";

            url += "&stops=" + Uri.EscapeDataString(szPoints);
            url += "&returnDirections=true";
            // The solve operation takes the unit as esriNAU<unit>, e.g. esriNAUMiles for Miles.
            url += "&directionsLengthUnits=" + (String.IsNullOrEmpty(DistanceUnit) ? "" : "esriNAU" + DistanceUnit);
            url += "&directionsLanguage=" + Language;
            url += "&findBestSequence=" + OptimizeStops;
            url += "&returnStops=true";
            url += "&return_to_start=" + ReturnToStart;
            url += "&f=json";

            HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(url);
            request.Method = "GET"; 

            HttpWebResponse response = null;
            // Limit the total request time
            request.Timeout = 20000; // 20 seconds
            // The 20000 ms timeout makes GetResponse throw after 20 seconds, which ends in
            // RouteCompletedSync with null.
            try
            {
                response = (HttpWebResponse)request.GetResponse();
            }
            catch
            {
                RouteCompletedSync(null, null);
                return;
            }

            Stream stream = response.GetResponseStream();
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            string contents;
            using (StreamReader reader = new StreamReader(stream))
            {
                contents = reader.ReadToEnd();
            }

            //Deserialize the response into a result
            try
            {
                // Exceptions while converting, such as a reply with no route features, are also
                // caught here and reported as a null result.
                SyncRESTRouteDirectionsJSON result = serializer.Deserialize<SyncRESTRouteDirectionsJSON>(contents);
                //If the response is good then send elements to the page
                if (result != null)
                {
                    // The service can reply with an error object instead of a route. That reply
                    // goes to RouteCompletedError with its message, code and details.
                    if (result.error != null)
                    {
                        RouteCompletedError(null, CreateErrorMessage(result));
                        return;
                    }
                    SimplifiedDirections simpleResult = ConvertResultToSimplifiedDirections(result);
                    RouteCompletedSync(null, simpleResult);
                }
            }
            catch
            {
                RouteCompletedSync(null, null);
                return;
            }
        }

        internal Error CreateErrorMessage(SyncRESTRouteDirectionsJSON response)
        {
            Error errorMsg = new Error();
            errorMsg.message = response.error.message;
            errorMsg.code = response.error.code;
            errorMsg.details = response.error.details;
            return errorMsg;
        }

        /// <summary>
        /// Uses only the first route feature, its first path and the first set of directions; a
        /// reply without them throws.
        /// </summary>
        internal SimplifiedDirections ConvertResultToSimplifiedDirections(SyncRESTRouteDirectionsJSON response)
        {
            //Create simple result
            SimplifiedDirections simpleResult = new SimplifiedDirections();
            simpleResult.DirectionsName = response.routes.features[0].attributes.Name;
            // wkid 0 is the int default left when the reply has no spatial reference, so WGS 1984
            // is assumed.
            if (response.routes.spatialReference.wkid == 0)
            {
                simpleResult.SpatialReferenceWKID = CoordinateSystem.GeographicCoordinateSystems.World.WGS1984.Id;
            }
            else
            {
                simpleResult.SpatialReferenceWKID = response.routes.spatialReference.wkid;
            }

            //Create route Polyline
            Polyline routeGeometry = new Polyline(new CoordinateSystem(simpleResult.SpatialReferenceWKID));
            // Each path vertex is an [x, y] array, and any further values in it are ignored.
            for (int i = 0; i < response.routes.features[0].geometry.paths[0].Count; i++)
            {
                double x = response.routes.features[0].geometry.paths[0][i][0];
                double y = response.routes.features[0].geometry.paths[0][i][1];
                routeGeometry.AddPoint(new Point(x, y));
            }
            simpleResult.RouteGeometry = routeGeometry;

            //Extract TotalMiles
            simpleResult.TotalMilesTravelled = response.routes.features[0].attributes.Total_Miles;
            simpleResult.TotalKilometersTravelled = response.routes.features[0].attributes.Total_Kilometers;
            simpleResult.TotalMinutes = response.routes.features[0].attributes.Total_TravelTime;

            //Create stops
            List<SimplifiedDirections.StopRoute> stopRoutes = new List<SimplifiedDirections.StopRoute>();
            foreach (SyncRESTRouteDirectionsJSON.FeatureStop feat in response.stops.features)
            {
                SimplifiedDirections.StopRoute stopRoute = new SimplifiedDirections.StopRoute();
                stopRoute.StopName = (feat.attributes).Name;
                // Sequence comes from the service. With OptimizeStops set to "true" it can differ
                // from the order the stops were given.
                stopRoute.StopSequence = (feat.attributes).Sequence;
                stopRoute.StopGeometry = new Point((feat.geometry).x, (feat.geometry).y, new CoordinateSystem(simpleResult.SpatialReferenceWKID));
                stopRoutes.Add(stopRoute);
            }
            simpleResult.RouteStops = stopRoutes;

            //Create driving directions
            List<SimplifiedDirections.DrivingSegment> drivingSegments = new List<SimplifiedDirections.DrivingSegment>();
            foreach (SyncRESTRouteDirectionsJSON.FeatureDirections feat in response.directions[0].features)
            {
                SimplifiedDirections.DrivingSegment drivingSegment = new SimplifiedDirections.DrivingSegment();
                drivingSegment.Name = feat.attributes.text;
                drivingSegment.Distance = feat.attributes.length;
                drivingSegment.ElapsedTime = feat.attributes.time;

                // Each direction segment keeps a single point decoded from its compressed
                // geometry, not the whole segment line.
                drivingSegment.SegmentGeometry = ExtractPointFromCompressedGeometry(feat.compressedGeometry, simpleResult.SpatialReferenceWKID);
                drivingSegments.Add(drivingSegment);
            }
            simpleResult.DrivingDirections = drivingSegments;
            simpleResult.DistanceUnit = DistanceUnit;
            return simpleResult;
        }

        /// <summary>
        /// The compressed string is a run of signed base-32 integers. The first is the scale
        /// factor, and x, y pairs follow as offsets from the previous pair. Only the first pair is
        /// decoded, so the offsets start from zero and the point is absolute. Example: a scale of
        /// "+v8" is 1000 and an x of "+4s8" is 5000, so x is 5000 / 1000 = 5.0.
        /// </summary>
        private Point ExtractPointFromCompressedGeometry(string compressedGeometry, int spatialWKID)
        {
            int curPos = 0;
            double scaleFactor = ExtractInt(compressedGeometry, ref curPos);
            int lastInt1 = 0;
            int lastInt2 = 0;
            int lengthOfGeom = compressedGeometry.Length;
            while (curPos != lengthOfGeom)
            {
                int curInt1 = ExtractInt(compressedGeometry, ref curPos);
                int curInt2 = ExtractInt(compressedGeometry, ref curPos);
                int xPos = lastInt1 + curInt1;
                int yPos = lastInt2 + curInt2;
                double newX = xPos / scaleFactor;
                double newY = yPos / scaleFactor;
                return new Point(newX, newY, new CoordinateSystem(spatialWKID));
            }
            // Reached when the string holds the scale factor and no pair after it.
            return null;
        }

        /// <summary>
        /// Reads one signed number that starts at nStartPos and runs up to the next '+' or '-' or
        /// the end of the string, then moves nStartPos past it. The sign at the start position is
        /// kept as part of the number. For "+v8-a" starting at 0, it returns 1000 and leaves
        /// nStartPos at 3.
        /// </summary>
        private int ExtractInt(string src, ref int nStartPos)
        {
            bool bDone = false;
            StringBuilder builder = new StringBuilder();
            int pos = nStartPos;
            while (!bDone)
            {
                char curChar = src[pos];
                if (curChar == '+' || curChar == '-')
                {
                    // Move to a new number (break out of loop)
                    if (pos != nStartPos)
                    {
                        bDone = true;
                        continue;
                    }
                }
                builder.Append(curChar);
                ++pos;
                if (pos == src.Length)
                {
                    bDone = true;
                }
            }

            int nRV = int.MinValue;
            if (builder.Length != 0)
            {
                nRV = FromStringRadix32(builder.ToString());
                nStartPos = pos;
            }
            return nRV;
        }

        /// <summary>
        /// The first character must be the sign, '+' or '-'. The rest are digits 0-9 and a-v, worth
        /// 0 to 31, with the most significant digit first. For example, "-a" gives -10 and "+1v"
        /// gives 1*32+31 = 63. Any other character, including a capital letter, throws
        /// ArgumentOutOfRangeException, and so does a missing sign.
        /// </summary>
        private int FromStringRadix32(string s)
        {
            int num = 0;
            for (int i = 1; i < s.Length; i++)
            {
                char ch = s[i];
                if ((ch >= '0') && (ch <= '9'))
                {
                    // Each digit shifts the running total left five bits, which multiplies it by
                    // 32.
                    num = (num << 5) + (Convert.ToInt32(ch) - Convert.ToInt32('0'));
                }
                else if ((ch >= 'a') && (ch <= 'v'))
                {
                    num = (num << 5) + ((Convert.ToInt32(ch) - Convert.ToInt32('a')) + 10);
                }
                else
                {
                    throw new ArgumentOutOfRangeException();
                }
            }
            if (s[0] == '-')
            {
                return (num * -1);
            }
            if (s[0] != '+')
            {
                throw new ArgumentOutOfRangeException();
            }
            return num;
        }
        #endregion
    }
}

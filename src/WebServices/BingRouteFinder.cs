/*
 * Sends a list of map stops to the Bing route service and delivers the driving route as
 * RouteResultEventArgs through FindRouteCompleted. The constructor builds one RouteService with a
 * proxy and fixed desktop, driving and traffic options, and every request reuses them. Each
 * request carries a token from the static cache in BingService and is tagged with ProxyArgs, so a
 * proxy authentication failure can be resent. The completion handler then retries, reports an
 * error, or turns itinerary items and the route path into legs and one polyline. Results reach
 * subscribers only through RouteServiceCallback.
 */
using ESRI.ArcGISExplorer.Internal;
using ExplorerCore.Distance;
using ExplorerCore.DrivingDirections;
using System.Collections.Generic;
using System;
using System.Net;
using WebServices.VirtualEarth.RouteService;
using System.Text.RegularExpressions;

namespace WebServices
{
    /// <summary>
    /// Route finder supporting routing operations as per Bing guidelines.
    /// The Bing token is provided to the webservice with every request.
    /// </summary>
    public class BingRouteFinder : RouteFinderClass
    {
        
        /// <summary>
        /// The single service proxy; its completion handler is attached once in the constructor, so
        /// every request made through this instance ends in _routeService_CalculateRouteCompleted.
        /// </summary>
        RouteService _routeService;
        RouteOptions _routeOptions;
        string[] _cultures;
        /// <summary>
        /// Shared by every request, and also read in the completion handler to build the units
        /// text, so changing ServiceDistanceUnits affects both later requests and how their results
        /// are labelled.
        /// </summary>
        UserProfile _userProfile;

         /// <summary>
        /// Occurs when the route service completes calculating a route.
        /// </summary>
        public override event RouteResultCompletedEventHandler FindRouteCompleted;
        
        /// <summary>
        /// The constructor initializes the RouteService and calls the 
        /// Initialize method.
        /// </summary>
        public BingRouteFinder()
        {
            _routeService = new RouteService();
            _routeService.Proxy = ProxyHelper.InitializeWebProxy(_routeService.Url);
            _routeService.CalculateRouteCompleted += new CalculateRouteCompletedEventHandler(_routeService_CalculateRouteCompleted);
            // Only exposed through Cultures; nothing in this class checks ReturnLanguage against
            // this list.
            _cultures = new string[] { "cs-CZ", "da-DK", "nl-NL", "en-AU", "en-CA", "en-IN", "en-GB", 
                                        "en-US", "fi-FI", "fr-CA", "fr-FR", "de-DE", "it-IT", "ja-JP", "nb-NO",
                                        "Pt-BR", "pt-PT", "es-MX", "es-ES", "es-US", "sv-SE" };

            // Must run before any request, since FindRouteAsync attaches _routeOptions and
            // _userProfile to the request.
            Initialize();
        }


        #region Private Methods
        private void Initialize()
        {
            // set the user profile options
            _userProfile = new UserProfile();
            _userProfile.DeviceType = DeviceType.Desktop;
            _userProfile.DeviceTypeSpecified = true;

            _routeOptions = new RouteOptions();
            _routeOptions.Mode = TravelMode.Driving;
            _routeOptions.ModeSpecified = true;
            // Points asks the service to return the route's point list, which the completion
            // handler turns into the polyline; without it RoutePath comes back null and the
            // handler reports "RoutePath is null".
            _routeOptions.RoutePathType = RoutePathType.Points;
            _routeOptions.RoutePathTypeSpecified = true;
            _routeOptions.TrafficUsage = TrafficUsage.TrafficBasedRouteAndTime;
            _routeOptions.TrafficUsageSpecified = true;
        }

        #endregion Private Methods

        
        #region Public Methods


        /// <summary>
        /// Creates a request and asynchronously starts route calculation.
        /// </summary>
        /// <param name="stops"></param>
        /// <param name="addresses"></param>
        public override void FindRouteAsync(List<ESRI.ArcGISExplorer.Geometry.Point> stops, List<string> addresses)
        {
            // set the waypoints
            Waypoint[] waypoints = new Waypoint[stops.Count];
            // Stop X becomes longitude and Y becomes latitude, so stops are expected in geographic
            // coordinates; the Specified flags are set so both values are actually sent.
            for(int counter = 0; counter < stops.Count; counter++)
            {
                waypoints[counter]  = new Waypoint();
                waypoints[counter].Location = new Location();
                waypoints[counter].Location.Latitude = stops[counter].Y;
                waypoints[counter].Location.Longitude = stops[counter].X;
                waypoints[counter].Location.LatitudeSpecified = true;
                waypoints[counter].Location.LongitudeSpecified = true;
            }
            // create a request
            GetToken();
            RouteRequest routeRequest = new RouteRequest();
            routeRequest.Credentials = new Credentials();
            // Token goes through this class's GetToken override, which reads the token cached in
            // BingService, fetching a new one when none is held or the cached one is past its age
            // limit.
            routeRequest.Credentials.ApplicationId = Token;
            routeRequest.Waypoints = waypoints;
            routeRequest.Culture = ReturnLanguage;
            routeRequest.Options = _routeOptions;
            routeRequest.UserProfile = _userProfile;

            // beginning of VirtualEarth
            FindRouteAsync(routeRequest, null);
        }

        /// <summary>
        /// The request itself is stored in ProxyArgs so a proxy retry can resend it unchanged; the
        /// attempt count starts at 1.
        /// </summary>
        internal void FindRouteAsync(RouteRequest routeRequest, ProxyArgs proxyArgs)
        {
            if (proxyArgs == null)
            {
                proxyArgs = new ProxyArgs(1, routeRequest);
            }
            _routeService.CalculateRouteAsync(routeRequest, proxyArgs);
            // end of VirtualEarth.
        }
        #endregion Public Methods

        #region EventHandlers

        /// <summary>
        /// Event handler for the _routeService_CalculateRouteCompleted.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _routeService_CalculateRouteCompleted(object sender, CalculateRouteCompletedEventArgs e)
        {

            RouteResultEventArgs resultEventArgs = new RouteResultEventArgs();
            if (e.Error != null)
            {
                WebException exception = e.Error as WebException;
                if (exception != null)
                {
                    HttpWebResponse errorResponse = exception.Response as HttpWebResponse;
                    if (errorResponse != null)
                    {
                        if (errorResponse.StatusCode == HttpStatusCode.ProxyAuthenticationRequired)
                        {
                            // Attempt counting: the first 407 arrives with 1, so the request is
                            // resent as is and the count becomes 2; the second 407 reconfigures
                            // the proxy first and the count becomes 3; a third 407 fails the check
                            // and falls through to the error report.
                            ProxyArgs proxyArgs = e.UserState as ProxyArgs;
                            if (proxyArgs != null && proxyArgs.ProxyAttempts <= 2)
                            {
                                if (_routeService.Proxy == null)
                                {
                                    _routeService.Proxy = ProxyHelper.InitializeWebProxy(_routeService.Url);
                                }
                                // On the second retry the proxy is reconfigured; the route path
                                // uses the overload without the https flag. A third 407 is
                                // reported as a failure below.
                                if (proxyArgs.ProxyAttempts > 1)
                                {
                                    ESRI.ArcGISExplorer.Internal.Environment.ConfigureProxy((WebProxy)_routeService.Proxy);
                                }
                                proxyArgs.ProxyAttempts++;
                                RouteRequest request = proxyArgs.Args as RouteRequest;
                                // The stored request is resent directly with its original token
                                // rather than going through FindRouteAsync again.
                                _routeService.CalculateRouteAsync(request, proxyArgs);
                                return;
                            }
                        }
                    }
                }
                // Any other failure, including a non-HTTP error, is reported with an empty error
                // string and no route data.
                resultEventArgs.Error = "";
                RouteServiceCallback(resultEventArgs);
                return;
            }
            // check for route path
            if (e.Result.Result.RoutePath == null)
            {
                resultEventArgs.Error = "RoutePath is null";
                RouteServiceCallback(resultEventArgs);
                return;
            }

            #region Route Results
            resultEventArgs.Distance = e.Result.Result.Summary.Distance;
            resultEventArgs.RouteGeometry = new Polyline();
            resultEventArgs.RouteGeometry.CoordSys = 4326;
            resultEventArgs.TotalTimeInSeconds = e.Result.Result.Summary.TimeInSeconds;
            // The unit label is the enum value's name plus "s", so a unit named Mile would be
            // reported as "Miles".
            resultEventArgs.Units = _userProfile.DistanceUnit + "s";

            int legs_number = e.Result.Result.Legs.Length;
            #region Get Route Itinerary
            // Each itinerary item, not each service leg, becomes one RouteLeg, so RouteLegs holds
            // one entry per maneuver across all legs in order.
            for (int counter = 0; counter < legs_number; counter++)
            {
                for (int itineraryIndex = 0; itineraryIndex < e.Result.Result.Legs[counter].Itinerary.Length; itineraryIndex++)
                {
                    ItineraryItem item = e.Result.Result.Legs[counter].Itinerary[itineraryIndex];
                    // Markup is stripped and every piece ends with ". ", so an item "Turn
                    // <b>left</b>" with hint "Road name changes" yields "Turn left. Road name
                    // changes. ".
                    string turnToTravelInstructions = VirtualEarthRouteDirectionsParser(item.Text) + @". ";
                    for (int index = 0; index < item.Hints.Length; index++)
                    {
                        turnToTravelInstructions = turnToTravelInstructions + VirtualEarthRouteDirectionsParser(item.Hints[index].Text) + @". ";
                    }

                    RouteResultEventArgs.RouteLeg leg = new RouteResultEventArgs.RouteLeg();
                    leg.LegLength = item.Summary.Distance;
                    leg.LegInstruction = turnToTravelInstructions;
                    leg.LegTravelTime = item.Summary.TimeInSeconds;
                    // Start, centroid and stop are all the maneuver's own location, so each leg is
                    // a single point.
                    leg.LegStartPoint = new Point() { X = item.Location.Longitude, Y = item.Location.Latitude };
                    leg.Centroid = new Point() { X = item.Location.Longitude, Y = item.Location.Latitude };
                    leg.LegStopPoint = new Point() { X = item.Location.Longitude, Y = item.Location.Latitude };

                    resultEventArgs.RouteLegs.Add(leg);
                }
            }
            #endregion Get Route Path
            // The whole route is one path in the polyline, built from the returned longitude and
            // latitude points in service order.
            Point[][] routePoints = new Point[1][];
            Point[] points = new Point[e.Result.Result.RoutePath.Points.Length];
            try
            {
                int counter = 0;
                foreach (Location location in e.Result.Result.RoutePath.Points)
                {
                    points[counter] = new Point()
                    {
                        X = location.Longitude,
                        Y = location.Latitude
                    };
                    counter++;
                }
                routePoints[0] = points;
            }
            catch (Exception) { }
            resultEventArgs.RouteGeometry.Paths = routePoints;


            #endregion Route Results

            // report to teh service.
            RouteServiceCallback(resultEventArgs);
        }

        private string VirtualEarthRouteDirectionsParser(string directionText)
        {
            // The non-greedy pattern removes each tag from "<" to the nearest ">", newlines
            // included, while text between tags is kept.
            return Regex.Replace(directionText, "<(.|\\n)*?>", string.Empty);
        }


        /// <summary>
        /// Informs the implementing class that the service is complete and
        /// returns an object of type RouteResultEventArgs containing results
        /// </summary>
        /// <param name="args"></param>
        public override void RouteServiceCallback(RouteResultEventArgs args)
        {
            // With no subscribers the results are dropped, including error results.
            if (FindRouteCompleted == null)
            {
                return;
            }
            FindRouteCompleted(this, args);
        }

        /// <summary>
        /// Populates the token field with content
        /// </summary>
        public override void GetToken()
        {
            // A temporary BingService is enough because the token and its timestamp are static, so
            // this reuses the token that BingPlaceFinder and other instances hold.
            BingService bingService = new BingService();
            Token = bingService.Token;
        }

        /// <summary>
        /// User decided route options
        /// </summary>
        public RouteOptions RouteOptions
        {
            get { return _routeOptions; }
            set { _routeOptions = value; }
        }
        /// <summary>
        /// User decided service distance units
        /// </summary>
        public WebServices.VirtualEarth.RouteService.DistanceUnit ServiceDistanceUnits
        {
            get { return _userProfile.DistanceUnit; }
            set
            {
                _userProfile.DistanceUnit = value;
                // Setting the Specified flag makes the chosen unit part of later requests; until
                // then the service picks its default while the label still uses the unset enum
                // value.
                _userProfile.DistanceUnitSpecified = true;
            }
        }
        /// <summary>
        /// List of supported cultures
        /// </summary>
        public string[] Cultures
        {
            get { return _cultures; }
        }
        #endregion End of Public Methods
    }
}

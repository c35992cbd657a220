using ESRI.ArcGISExplorer.Geometry;
using ESRI.ArcGISExplorer.Internal;
using ExplorerCore.Geocode;
using System;
using System.Net;
using WebServices.VirtualEarth.GeocodeService2;
using Environment = ESRI.ArcGISExplorer.Internal.Environment;

namespace WebServices
{
    /// <summary>
    /// Represents a geocode service proxy for Virtual Earth.
    /// </summary>
    public class BingPlaceFinder : BingService
    {
        #region Events
        /// <summary>
        /// Occurs when a geocode request completes.
        /// </summary>
        public event EventHandler<FindPlaceEventArgs> GeoCodeCompleted;
        /// <summary>
        /// Occurs when a reverse geocoding request completes.
        /// </summary>
        public event EventHandler<FindPlaceEventArgs> ReverseGeoCodeCompleted;
        #endregion
        #region Members
        private GeocodeService _geocodeService;
        private string _bingCulture = "en-US"; //default culture
        #endregion Members
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the BingPlaceFinder class.
        /// </summary>
        public BingPlaceFinder()
        {
            Initialize();
        }
        #endregion Constructors
        #region Methods

        void Initialize()
        {
            _geocodeService = new GeocodeService();
            // The proxy is set up before any request is sent.
            _geocodeService.Proxy = ProxyHelper.InitializeWebProxy(_geocodeService.Url);
            _geocodeService.GeocodeCompleted += new GeocodeCompletedEventHandler(_geocodeService_GeocodeCompleted);
            _geocodeService.ReverseGeocodeCompleted += new ReverseGeocodeCompletedEventHandler(_geocodeService_ReverseGeocodeCompleted);

        }
               
        /// <summary>
        /// Reverse geocodes the location of the specified point asynchronously.
        /// </summary>
        /// <param name="point">The point to reverse geocode.</param>
        public void ReverseGeocodeAsync(Point point)
        {
            ReverseGeocodeAsync(point, null);
        }

        internal void ReverseGeocodeAsync(Point point, ProxyArgs proxyArgs)
        {
        
            // A failed fetch stores "ERROR: ..." text rather than null, so both are tested.
            GetToken();
            if (_bingToken == null || _bingToken.Contains("ERROR"))
            {
                // As with a failed request, subscribers, if any, get an empty result set.
                if (ReverseGeoCodeCompleted != null)
                    ReverseGeoCodeCompleted(this, new FindPlaceEventArgs());
                return;
            }
            ReverseGeocodeRequest reverseGeocodeRequest = new ReverseGeocodeRequest();
            
            // Set the credentials using a valid Bing Maps key
            reverseGeocodeRequest.Credentials = new Credentials();
            reverseGeocodeRequest.Credentials.ApplicationId = Token;

            // Set the point to use to find a matching address
            reverseGeocodeRequest.Location = new Location()
            {
                Longitude = point.X,
                Latitude = point.Y,
                LatitudeSpecified = true,
                LongitudeSpecified = true
            };
            if (proxyArgs == null)
            {
                // The first attempt starts at 1 and carries the point, so a proxy-authentication
                // retry can resend the same request.
                proxyArgs = new ProxyArgs(1, point);
            }
            _geocodeService.ReverseGeocodeAsync( reverseGeocodeRequest,proxyArgs);
        }
        

        /// <summary>
        /// Geocodes the specified address asynchronously.
        /// </summary>
        /// <param name="address">The address to geocode.</param>
        public void GeocodeAsync(string address)
        {
            GeocodeAsync(address, null);
        }

        internal void GeocodeAsync(string address, ProxyArgs proxyArgs)
        {
            GetToken();
            // A failed token fetch leaves "ERROR: ..." in the token, which is what this detects.
            if (_bingToken == null || _bingToken.Contains("ERROR"))
            {
                // As with a failed request, subscribers, if any, get an empty result set.
                if (GeoCodeCompleted != null)
                    GeoCodeCompleted(this, new FindPlaceEventArgs());
                return;
            }
            GeocodeRequest geocodeRequest = new GeocodeRequest();

            // Set the credentials using a valid Bing Maps key
            geocodeRequest.Credentials = new Credentials();
            geocodeRequest.Credentials.ApplicationId = Token;

            // Set the options to return results of any confidence
            ConfidenceFilter[] filters = new ConfidenceFilter[1];
            filters[0] = new ConfidenceFilter();
            // Low confidence is the minimum, so the asynchronous search returns candidates of
            // every confidence.
            filters[0].MinimumConfidence = Confidence.Low;

            // Add the filters to the options
            GeocodeOptions options = new GeocodeOptions();
            options.Filters = filters;
            geocodeRequest.Options = options;
            geocodeRequest.Culture = _bingCulture;

            if (proxyArgs == null)
            {
                proxyArgs = new ProxyArgs(1, address);
            }
            // ProxyArgs keeps the raw address, so a retry rebuilds the whole request from it.
            geocodeRequest.Query = address;
            _geocodeService.GeocodeAsync(geocodeRequest, proxyArgs);
        }
        
        /// <summary>
        /// Gets the culture the Bing service is using
        /// </summary>
        public string BingCulture
        {
            get { return _bingCulture; }
            set { _bingCulture = value; }
        }

        /// <summary>
        /// Synchronously geocodes an address
        /// </summary>
        /// <param name="address">address to geocode</param>
        /// <returns>The found places, or null if no token
        /// could be obtained or no response was received.</returns>
        public FindPlaceEventArgs GeocodeSync(string address)
        {
            GetToken();
            if (_bingToken == null || _bingToken.Contains("ERROR"))
            {

                return null;
            }
            GeocodeRequest geocodeRequest = new GeocodeRequest();

            // Set the credentials using a valid Bing Maps key
            geocodeRequest.Credentials = new Credentials();
            geocodeRequest.Credentials.ApplicationId = Token;

            // Set the options to only return high confidence results 
            ConfidenceFilter[] filters = new ConfidenceFilter[1];
            filters[0] = new ConfidenceFilter();
            // Unlike the asynchronous search, only high-confidence matches are returned.
            filters[0].MinimumConfidence = Confidence.High;

            // Add the filters to the options
            GeocodeOptions options = new GeocodeOptions();
            options.Filters = filters;
            geocodeRequest.Options = options;

            // Set the full address query
            geocodeRequest.Query = address;
            geocodeRequest.Culture = _bingCulture;

            // Make the geocode request
            GeocodeResponse geocodeResponse = _geocodeService.Geocode(geocodeRequest);
            if (geocodeResponse == null)
            {
                return null;
            }

            // Set the GeocodeLocation object we implemented to nice class.
            FindPlaceEventArgs foundPlaces = new FindPlaceEventArgs();
            foreach (WebServices.VirtualEarth.GeocodeService2.GeocodeResult result in geocodeResponse.Results)
            {
                foundPlaces.Results.Add(new WebServices.GeocodeResult(result));
            }
            return foundPlaces;
        }
        #endregion Methods
        #region Geocode Service Completed EventHandlers

        private void _geocodeService_ReverseGeocodeCompleted(object sender, WebServices.VirtualEarth.GeocodeService2.ReverseGeocodeCompletedEventArgs e)
        {
            // When there are no subscribers, the result is dropped before any retry, so no proxy
            // retry is attempted.
            if (ReverseGeoCodeCompleted == null)
            {
                return;
            }
            FindPlaceEventArgs foundPlaces = new FindPlaceEventArgs();
            if (e.Error != null)
            {
                WebException exception = e.Error as WebException;
                if (exception != null)
                {
                    HttpWebResponse errorResponse = exception.Response as HttpWebResponse;
                    if (errorResponse != null)
                    {
                        // Only a 407 from the proxy is retried, twice; every other error ends with
                        // an empty result set.
                        if (errorResponse.StatusCode == HttpStatusCode.ProxyAuthenticationRequired )
                        {
                            ProxyArgs proxyArgs = e.UserState as ProxyArgs;
                            if (proxyArgs != null && proxyArgs.ProxyAttempts <= 2)
                            {
                                if (_geocodeService.Proxy == null)
                                {
                                    _geocodeService.Proxy = ProxyHelper.InitializeWebProxy(_geocodeService.Url);
                                }
                                // The first retry reuses the existing proxy settings; the second
                                // retry has the environment reconfigure the proxy. A third 407
                                // ends with an empty result set.
                                if (proxyArgs.ProxyAttempts > 1)
                                {
                                    ESRI.ArcGISExplorer.Internal.Environment.ConfigureProxy((WebProxy)_geocodeService.Proxy, _geocodeService.Url.ToLower().StartsWith("https"), true);
                                }
                                proxyArgs.ProxyAttempts++;
                                
                                Point point = proxyArgs.Args as Point;
                                // A retry fetches the token again, so a token that expired while
                                // waiting is renewed.
                                ReverseGeocodeAsync(point,proxyArgs);
                                return;
                            }
                        }
                    }
                }
                // Errors are reported as an empty result set, not a null argument.
                ReverseGeoCodeCompleted(sender, foundPlaces);
                return;
            }
            
            //reverse geocode successfiul
            foreach (WebServices.VirtualEarth.GeocodeService2.GeocodeResult result in e.Result.Results)
            {
                WebServices.GeocodeResult geocodeLocation = new GeocodeResult(result);
                // Results carry WGS 84 coordinates, and this marks them so the map can project
                // them.
                geocodeLocation.CoordinateSystemID = 4326; //WGS 84 since this point has no knowledge of the map's coordinate system
                foundPlaces.Results.Add(geocodeLocation);
            }
            ReverseGeoCodeCompleted(sender, foundPlaces);
        }

        void _geocodeService_GeocodeCompleted(object sender, WebServices.VirtualEarth.GeocodeService2.GeocodeCompletedEventArgs e)
        {
            FindPlaceEventArgs foundPlaces = new FindPlaceEventArgs();
            // Without subscribers the completion is ignored, including any proxy retry.
            if (GeoCodeCompleted == null)
            {
                return;
            }
            if (e.Error != null)
            {
                WebException exception = e.Error as WebException;
                if (exception != null)
                {
                    HttpWebResponse errorResponse = exception.Response as HttpWebResponse;
                    if (errorResponse != null)
                    {
                        if (errorResponse.StatusCode == HttpStatusCode.ProxyAuthenticationRequired || errorResponse.StatusCode == HttpStatusCode.ProxyAuthenticationRequired)
                        {
                            ProxyArgs proxyArgs = e.UserState as ProxyArgs;
                            if (proxyArgs != null && proxyArgs.ProxyAttempts <= 2)
                            {
                                if (_geocodeService.Proxy == null)
                                {
                                    _geocodeService.Proxy = ProxyHelper.InitializeWebProxy(_geocodeService.Url);
                                }
                                // Same escalation as the reverse lookup: reconfigure on the
                                // second retry, and give up at the third 407.
                                if (proxyArgs.ProxyAttempts > 1)
                                {
                                    ESRI.ArcGISExplorer.Internal.Environment.ConfigureProxy((WebProxy)_geocodeService.Proxy, _geocodeService.Url.ToLower().StartsWith("https"), true);
                                }
                                proxyArgs.ProxyAttempts++;
                                // The original address travels in the user state and is resent
                                // with the same attempt counter.
                                GeocodeAsync(proxyArgs.Args as string, proxyArgs);
                                return;
                            }
                        }
                    }
                }
                GeoCodeCompleted(sender, foundPlaces);
                return;
            }
            foreach (WebServices.VirtualEarth.GeocodeService2.GeocodeResult result in e.Result.Results)
            {
                foundPlaces.Results.Add(new WebServices.GeocodeResult(result));
            }
            GeoCodeCompleted(sender, foundPlaces);
        }    
        #endregion Geocode Service Completed EventHandlers
    }
}

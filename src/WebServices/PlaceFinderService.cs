/*
 * Routes geocoding requests to one of two backends: a REST geocoder aimed at the fixed world
 * GeocodeServer address, or a proxy whose URL is looked up through WebServiceParametersHelper from
 * a custom service URL. AddressServiceProvider picks the backend for address and reverse-geocode
 * calls, and PlaceFinderServiceProvider picks it for FindAsync and FindPlaceAsync. Each backend is
 * created lazily on first use, and its completion events are wired to handlers that re-raise them
 * as FindPlaceCompleted or ReverseGeocodeCompleted with this service as sender. The synchronous
 * methods return results directly instead of raising events. The credential properties read and
 * write the stored parameters keyed by whatever URL the proxy currently holds.
 */
using System;
using System.Collections.Generic;
using ESRI.ArcGISExplorer.Geometry;
using ESRI.ArcGISExplorer.Internal;
using ESRI.ArcGISExplorer.Mapping;

namespace WebServices
{
    /// <summary>
    /// Geocoding calls to ArcGIS Online Geocoding Services made through use of Web Service.
    /// </summary>
    public class PlaceFinderService
    {
        #region Public Methods

        /// <summary>
        /// Initalizes the Geocoding facility
        /// </summary>
        public void PlaceFinder()
        {
            // This is an ordinary method, not a constructor, so both provider properties keep
            // default(ServiceProvider) until a caller invokes it explicitly.
            PlaceFinderServiceProvider = ServiceProvider.ArcGISOnlineREST;
            AddressServiceProvider = ServiceProvider.ArcGISOnlineREST;
        }

        /// <summary>
        /// Gets or sets the username to find ArcGIS Online account information for services.
        /// </summary>
        public string Username
        {
            // Creating the proxy first gives the lookup a URL to read. That URL is whatever the
            // last Custom-provider call assigned, so the user name returned depends on which
            // custom service was used most recently.
            get
            {
                if (_arcGISOnlineProxy == null)
                {
                    InitializeArcGISOnlineProxy();
                }
                return WebServiceParametersHelper.FindUserName(_arcGISOnlineProxy.URL);
            }
            set
            {
                if (_arcGISOnlineProxy == null)
                {
                    InitializeArcGISOnlineProxy();
                }
                if (_arcGISOnlineProxy != null)
                {
                    WebServiceParametersHelper.UpdateUserName(_arcGISOnlineProxy.URL, value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the password to ArcGIS Online account information for services.
        /// </summary>
        public string Password
        {
            get
            {
                if (_arcGISOnlineProxy == null)
                {
                    InitializeArcGISOnlineProxy();
                }
                // Passwords are stored encrypted. The getter decrypts the stored value for the
                // proxy's current URL, so callers see plain text while the stored parameter holds
                // only the encrypted form.
                return EncryptionHelper.Decrypt(WebServiceParametersHelper.FindPassword(_arcGISOnlineProxy.URL));
            }
            set
            {
                if (_arcGISOnlineProxy == null)
                {
                    InitializeArcGISOnlineProxy();
                }
                if (_arcGISOnlineProxy != null)
                {
                    // The value is encrypted before it is stored, which mirrors the decryption in
                    // the getter.
                    WebServiceParametersHelper.UpdatePassword(_arcGISOnlineProxy.URL, EncryptionHelper.Encrypt(value));
                }
            }
        }

        /// <summary>
        /// Gets or sets if the account information should be saved.
        /// </summary>
        public bool SaveCredentials
        {
            get
            {
                if (_arcGISOnlineProxy == null)
                {
                    InitializeArcGISOnlineProxy();
                }
                // Unlike the user name and password, this flag lives on the proxy instance rather
                // than in the stored web service parameters. The proxy is created once and never
                // replaced, so the flag lasts for the lifetime of this object.
                return _arcGISOnlineProxy.SaveCredentials;
            }
            set
            {
                if (_arcGISOnlineProxy == null)
                {
                    InitializeArcGISOnlineProxy();
                }
                _arcGISOnlineProxy.SaveCredentials = value;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// This runs only when the field is null, so one proxy and one set of event subscriptions
        /// exist per service. Both proxy completions are relayed through the handlers below to this
        /// class's public events.
        /// </summary>
        private void InitializeArcGISOnlineProxy()
        {
            _arcGISOnlineProxy = new ArcGISOnlineProxy();
            _arcGISOnlineProxy.GeocodeCompleted += new EventHandler<FindPlaceEventArgs>(_arcGISOnlineProxy_GeocodeCompleted);
            _arcGISOnlineProxy.ReverseGeocodeCompleted += new EventHandler<FindPlaceEventArgs>(_arcGISOnlineProxy_ReverseGeocodeCompleted);
        }

        /// <summary>
        /// This works the same way as the proxy setup. It runs once per service, and the geocoder's
        /// geocode and reverse-geocode completions are re-raised as FindPlaceCompleted and
        /// ReverseGeocodeCompleted.
        /// </summary>
        private void InitializeArcGISOnlineRESTGeocoder()
        {
            _arcGISOnlineRESTGeocoder = new ArcGISOnlineRESTGeocoder();
            _arcGISOnlineRESTGeocoder.GeocodeCompleted += new EventHandler<FindPlaceEventArgs>(_arcGISOnlineRESTGeocoder_GeocodeCompleted);
            _arcGISOnlineRESTGeocoder.ReverseGeocodeCompleted += new EventHandler<FindPlaceEventArgs>(_arcGISOnlineRESTGeocoder_ReverseGeocodeCompleted);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Find all places that match the address.
        /// </summary>
        /// <param name="address">Address fields to search for</param>
        public void FindAddressAsync(Dictionary<string, string> address)
        {
            // This overload ignores AddressServiceProvider and always uses the proxy with
            // CustomAddressServiceURL.
            if (_arcGISOnlineProxy == null)
            {
                InitializeArcGISOnlineProxy();
            }
            // The custom URL is registered before FindUrl resolves it, and the proxy URL is
            // assigned before the request is issued, so the request goes to the resolved address.
            WebServiceParametersHelper.AddWebServiceParameters(CustomAddressServiceURL);
            _arcGISOnlineProxy.URL = WebServiceParametersHelper.FindUrl(CustomAddressServiceURL);
            if (!_arcGISOnlineProxy.GeocodeAddressAsync(address))
            {
                // When the proxy reports that it could not start the request, FindPlaceCompleted
                // is raised at once with a null sender and null event args, so subscribers still
                // receive a completion.
                this.FindPlaceCompleted(null, null);
            }
        }

        /// <summary> 
        /// Find the place or places that match the address.
        /// </summary>
        /// <param name="address">Address containing the search fields</param>
        public void FindAddressAsync(Address address)
        {
            // Any provider value other than the two cases does nothing, and no completion event is
            // raised.
            switch (AddressServiceProvider)
            {
                case ServiceProvider.ArcGISOnlineREST:
                    if (_arcGISOnlineRESTGeocoder == null)
                    {
                        InitializeArcGISOnlineRESTGeocoder();
                    }
                    // The URL is reassigned on every call because the same geocoder instance
                    // serves every REST method in this class.
                    _arcGISOnlineRESTGeocoder.URL = "http://geocode.arcgis.com/arcgis/rest/services/World/GeocodeServer/";
                    _arcGISOnlineRESTGeocoder.GeocodeAddressAsync(address);
                    break;

                case ServiceProvider.Custom:
                    if (_arcGISOnlineProxy == null)
                    {
                        InitializeArcGISOnlineProxy();
                    }
                    WebServiceParametersHelper.AddWebServiceParameters(CustomAddressServiceURL);
                    _arcGISOnlineProxy.URL = WebServiceParametersHelper.FindUrl(CustomAddressServiceURL);
                    // This uses the same fallback as the dictionary overload: a false return
                    // raises FindPlaceCompleted with null arguments.
                    if (!_arcGISOnlineProxy.GeocodeAddressAsync(address))
                    {
                        this.FindPlaceCompleted(null, null);
                    }
                    break;
            }
        }

        /// <summary>
        /// Find an address using a single-line address string.
        /// </summary>
        /// <param name="address">Represent an entire unparsed street address as a single string.</param>
        public void FindAddressAsync(string address)
        {
            // Only the REST provider is handled. With Custom selected, the call returns without
            // issuing a request or raising an event.
            switch (AddressServiceProvider)
            {
                case ServiceProvider.ArcGISOnlineREST:
                    if (_arcGISOnlineRESTGeocoder == null)
                    {
                        InitializeArcGISOnlineRESTGeocoder();
                    }
                    _arcGISOnlineRESTGeocoder.URL = "http://geocode.arcgis.com/arcgis/rest/services/World/GeocodeServer/";
                    _arcGISOnlineRESTGeocoder.GeocodeAddressAsync(address);
                    break;
            }
        }

        /// <summary>
        /// Completes a Find Address synchronously.
        /// </summary>
        /// <param name="address">Address to be found</param>
        /// <returns>List of Locations that match the Address fields.</returns>
        public FindPlaceEventArgs FindAddressSync(Address address)
        {
            // This returns the backend's result directly, and no completion event is involved.
            switch (AddressServiceProvider)
            {
                case ServiceProvider.ArcGISOnlineREST:
                    if (_arcGISOnlineRESTGeocoder == null)
                    {
                        InitializeArcGISOnlineRESTGeocoder();
                        // The URL is set only when the geocoder is created here. Every method in
                        // this class assigns this same URL, so an existing instance already holds
                        // it.
                        _arcGISOnlineRESTGeocoder.URL = "http://geocode.arcgis.com/arcgis/rest/services/World/GeocodeServer/";
                    }
                    return _arcGISOnlineRESTGeocoder.GeocodeAddressSync(address);

                case ServiceProvider.Custom:
                    if (_arcGISOnlineProxy == null)
                    {
                        InitializeArcGISOnlineProxy();
                    }
                    WebServiceParametersHelper.AddWebServiceParameters(CustomAddressServiceURL);
                    _arcGISOnlineProxy.URL = WebServiceParametersHelper.FindUrl(CustomAddressServiceURL);
                    return _arcGISOnlineProxy.GeocodeAddressSync(address);
            }
            // This is reached only for a provider value that neither case handles.
            return null;
        }

        /// <summary>
        /// Completes a Find Address synchronously.
        /// </summary>
        /// <param name="address">Address to be found</param>
        /// <returns>List of Locations that match the Address fields.</returns>
        public FindPlaceEventArgs FindAddressSync(string address, bool bSingleLine)
        {
            // This overload ignores AddressServiceProvider and always uses the REST geocoder.
            if (_arcGISOnlineRESTGeocoder == null)
            {
                InitializeArcGISOnlineRESTGeocoder();
            }
            _arcGISOnlineRESTGeocoder.URL = "http://geocode.arcgis.com/arcgis/rest/services/World/GeocodeServer/";
            // The flag is passed straight through as the geocoder's single-line mode.
            if(bSingleLine)
                return _arcGISOnlineRESTGeocoder.GeocodeAddressSync(address, true);
            else
                return _arcGISOnlineRESTGeocoder.GeocodeAddressSync(address, false);
        }

        /// <summary>
        /// Find the place based on a search string.
        /// </summary>
        /// <param name="text">Search string</param>
        public void FindAsync(string text)
        {
            // The Address built here, with the whole search text as City, is used only in the
            // Custom branch. For example, the text "Paris" goes to the REST geocoder's FindAsync
            // as "Paris", but under Custom it is geocoded as an address whose City is "Paris".
            Address address = new Address();
            address.City = text;
            switch (PlaceFinderServiceProvider)
            {                
                case ServiceProvider.ArcGISOnlineREST:
                    if (_arcGISOnlineRESTGeocoder == null)
                    {
                        InitializeArcGISOnlineRESTGeocoder();
                    }
                    _arcGISOnlineRESTGeocoder.URL = "http://geocode.arcgis.com/arcgis/rest/services/World/GeocodeServer/";
                    _arcGISOnlineRESTGeocoder.FindAsync(text);
                    break;

                case ServiceProvider.Custom:
                    if (_arcGISOnlineProxy == null)
                    {
                        InitializeArcGISOnlineProxy();
                    }
                    // This uses CustomPlaceFinderServiceURL rather than the address URL. The proxy
                    // is shared, so its URL now points at the place-finder service, and the
                    // credential properties key off that URL until another custom call changes it.
                    WebServiceParametersHelper.AddWebServiceParameters(CustomPlaceFinderServiceURL);
                    _arcGISOnlineProxy.URL = WebServiceParametersHelper.FindUrl(CustomPlaceFinderServiceURL);
                    // On a false return, FindPlaceCompleted is raised with null sender and null
                    // args, as the address methods do.
                    if (!_arcGISOnlineProxy.GeocodeAddressAsync(address))
                    {
                        this.FindPlaceCompleted(null, null);
                    }                    
                    break;
            }

           
        }

        /// <summary>
        /// Geocode the address of a place.
        /// </summary>
        /// <param name="address">Address of the place to be found</param>
        public void FindPlaceAsync(Address address)
        {
            // This is governed by PlaceFinderServiceProvider, not AddressServiceProvider, even
            // though it geocodes an Address.
            switch (PlaceFinderServiceProvider)
            {
                case ServiceProvider.ArcGISOnlineREST:
                    if (_arcGISOnlineRESTGeocoder == null)
                    {
                        InitializeArcGISOnlineRESTGeocoder();
                    }
                    _arcGISOnlineRESTGeocoder.URL = "http://geocode.arcgis.com/arcgis/rest/services/World/GeocodeServer/";
                    _arcGISOnlineRESTGeocoder.GeocodeAddressAsync(address);
                    break;

                case ServiceProvider.Custom:
                    if (_arcGISOnlineProxy == null)
                    {
                        InitializeArcGISOnlineProxy();
                    }
                    WebServiceParametersHelper.AddWebServiceParameters(CustomPlaceFinderServiceURL);
                    _arcGISOnlineProxy.URL = WebServiceParametersHelper.FindUrl(CustomPlaceFinderServiceURL);
                    // The boolean result is not checked here, so unlike FindAsync no fallback
                    // completion is raised when the request does not start.
                    _arcGISOnlineProxy.GeocodeAddressAsync(address);
                    break;
            }
        }

        /// <summary>
        /// Find the address based on a point.
        /// </summary>
        /// <param name="point">Point containing the search points</param>
        public void ReverseGeocodeAsync(Point point)
        {
            // The results arrive through ReverseGeocodeCompleted, relayed from whichever backend
            // handled the point.
            switch(AddressServiceProvider)
            {
                case ServiceProvider.ArcGISOnlineREST:
                    if (_arcGISOnlineRESTGeocoder == null)
                    {
                        InitializeArcGISOnlineRESTGeocoder();
                    }
                    _arcGISOnlineRESTGeocoder.URL = "http://geocode.arcgis.com/arcgis/rest/services/World/GeocodeServer/";
                    _arcGISOnlineRESTGeocoder.ReverseGeocodeAsync(point);
                    break;

                case ServiceProvider.Custom:
                    if (_arcGISOnlineProxy == null)
                    {
                        InitializeArcGISOnlineProxy();
                    }
                    // This custom path uses the address service URL, the same one the address
                    // methods use.
                    WebServiceParametersHelper.AddWebServiceParameters(CustomAddressServiceURL);
                    _arcGISOnlineProxy.URL = WebServiceParametersHelper.FindUrl(CustomAddressServiceURL);
                    _arcGISOnlineProxy.ReverseGeocodeAsync(point);
                    break;
            }
           
        }

        /// <summary>
        /// Retrieve the fields on a custom address locator.
        /// </summary>
        public ArcGISServerRedirect.Fields AddressFieldsCustomLocator 
        {
            // Outside the Custom provider there is no custom locator, so null is returned.
            get
            {
                if (AddressServiceProvider != ServiceProvider.Custom)
                {
                    return null;
                }
                else
                {
                    if (_arcGISOnlineProxy == null)
                    {
                        InitializeArcGISOnlineProxy();
                    }
                    // Reading this property has a side effect: it re-registers the custom address
                    // URL and points the shared proxy at it before the field list is read.
                    WebServiceParametersHelper.AddWebServiceParameters(CustomAddressServiceURL);
                    _arcGISOnlineProxy.URL = WebServiceParametersHelper.FindUrl(CustomAddressServiceURL);
                    return _arcGISOnlineProxy.AddressFields;
                }
            }
            
        }

        #endregion

        #region Events

        /// <summary>
        /// Ocurrs when one or more place are found.
        /// </summary>
        public event EventHandler<FindPlaceEventArgs> FindPlaceCompleted;

        /// <summary>
        /// Occurs when an Address is found based on a reverse address search using a point.
        /// </summary>
        public event EventHandler<FindPlaceEventArgs> ReverseGeocodeCompleted;

        #endregion

        #region Event Handling

        private void _placeFinder_FindCompleted(object sender, FindPlaceEventArgs e)
        {
            this.FindPlaceCompleted(this, e);
        }

        private void _addressFinder_FindCompleted(object sender, FindPlaceEventArgs e)
        {
            this.FindPlaceCompleted(this, e);
        }

        private void _addressFinder_FindAddressFromPointCompleted(object sender, FindPlaceEventArgs e)
        {
            this.ReverseGeocodeCompleted(this, e);
        }

        /// <summary>
        /// Each relay replaces the backend sender with this service. These events are invoked
        /// directly, so a handler must be attached before any request completes; an event with no
        /// subscribers is null.
        /// </summary>
        private void _arcGISOnlineProxy_ReverseGeocodeCompleted(object sender, FindPlaceEventArgs e)
        {
            this.ReverseGeocodeCompleted(this, e);
        }

        /// <summary>
        /// Proxy geocode results, from both the address and place-finder custom paths, arrive here.
        /// </summary>
        private void _arcGISOnlineProxy_GeocodeCompleted(object sender, FindPlaceEventArgs e)
        {
            this.FindPlaceCompleted(this, e);
        }

        /// <summary>
        /// REST reverse-geocode results are surfaced through the same public event as the proxy
        /// results.
        /// </summary>
        private void _arcGISOnlineRESTGeocoder_ReverseGeocodeCompleted(object sender, FindPlaceEventArgs e)
        {
            this.ReverseGeocodeCompleted(this, e);
        }

        /// <summary>
        /// REST results from FindAsync, FindPlaceAsync and the async address methods all arrive
        /// here, so subscribers cannot tell from the event which method started the request.
        /// </summary>
        private void _arcGISOnlineRESTGeocoder_GeocodeCompleted(object sender, FindPlaceEventArgs e)
        {
            this.FindPlaceCompleted(this, e);
        }

        #endregion

        #region Properties

        /// <summary>
        /// The Geocoder to be used for address geocoding operations like GeocodeAddressAsync and ReverseGeocodeAsync.
        /// </summary>
        public ServiceProvider AddressServiceProvider { get; set; }

        /// <summary>
        /// The Geocoder to be used for proximity search operatiosn like Find .
        /// </summary>
        public ServiceProvider PlaceFinderServiceProvider { get; set; }

        /// <summary>
        /// Custom Address Service URL
        /// </summary>
        public string CustomAddressServiceURL { get; set; }

        /// <summary>
        /// Custom Place Finder Service URL
        /// </summary>
        public string CustomPlaceFinderServiceURL { get; set; }

        #endregion

        #region Private Fields

        /// <summary>
        /// This proxy is shared by every custom path and by the credential properties. Its URL is
        /// whichever of the two custom service URLs was assigned last.
        /// </summary>
        private ArcGISOnlineProxy _arcGISOnlineProxy;

        /// <summary>
        /// This geocoder is shared by every REST path, and every method that uses it sets the same
        /// fixed URL.
        /// </summary>
        private ArcGISOnlineRESTGeocoder _arcGISOnlineRESTGeocoder;

        #endregion
    }
}

/*
 * Declares data holders used around routing: an internal bundle of request inputs and credentials,
 * event-argument types that carry either raw route output or a flattened route summary, and an
 * error payload. None of them has behavior; callers set and read every value. Geometry members use
 * the ArcGIS Explorer Point and Polyline types.
 */
using System;
using System.Collections.Generic;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;
using System.Web.Script.Serialization;
using ESRI.ArcGISExplorer.Geometry;

using System.Net.Cache;

namespace WebServices
{ 
    /// <summary>
    /// Bundles what a solver request needs in one object: solver parameters, layer names, fields, a
    /// URL that already carries its token, and credentials. Being internal, it can be built only
    /// inside this assembly.
    /// </summary>
    internal class WebServiceParameters
    {
        private ArcGISServerRedirect.NAServerSolverParams _NAServerSolverParams; 
        private string[] _layerNames;
        private ArcGISServerRedirect.Fields _fields;
        private string _urlwithToken;
        private string _username;
        /// <summary>
        /// The password is held as bytes, not a string. The property hands out this same array, so
        /// a caller that changes or clears it changes it here too.
        /// </summary>
        private byte[] _password;

        public ArcGISServerRedirect.NAServerSolverParams ServerSolverParams
        {
            get { return _NAServerSolverParams; }
            set { _NAServerSolverParams = value; }
        }

        public string[] LayerNames
        {
            get { return _layerNames; }
            set { _layerNames = value; }
        }

        public ArcGISServerRedirect.Fields Fields
        {
            get { return _fields; }
            set { _fields = value; }
        }

        public string URLWithToken
        {
            get { return _urlwithToken; }
            set { _urlwithToken = value; }
        }

        public string UserName
        {
            get { return _username; }
            set { _username = value; }
        }

        public byte[] Password
        {
            get { return _password; }
            set { _password = value; }
        }
   }

    /// <summary>
    /// Carries the stops, routes and directions output as public fields, which callers read and
    /// write directly. The distance unit travels alongside them as plain text.
    /// </summary>
    public class RouteEventArgs : EventArgs
    {
        public ArcGISOnlineRESTRouteJSONOutputStops OutputStops;
        public ArcGISOnlineRESTRouteJSONOutputRoutes OutputRoutes;
        public ArcGISOnlineRESTRouteDirectionsJSON RouteDirections;
        public string DistanceUnit;
    }

    public class SimplifiedDirections : EventArgs
    {
        public string DirectionsName { get; set; }
        public int SpatialReferenceWKID { get; set; }
        public Polyline RouteGeometry { get; set; }
        /// <summary>
        /// Miles and kilometres are separate settable values; assigning one does not update the
        /// other.
        /// </summary>
        public double TotalMilesTravelled { get; set; }
        public double TotalKilometersTravelled { get; set; }
        public double TotalMinutes { get; set; }
        /// <summary>
        /// Both lists are auto-properties that stay null until a caller assigns them, so readers
        /// must handle null as well as empty.
        /// </summary>
        public List<StopRoute> RouteStops { get; set; }
        public List<DrivingSegment> DrivingDirections { get; set; }
        public string DistanceUnit { get; set; }

        public class StopRoute
        {
            public string StopName { get; set; }
            public int StopSequence { get; set; }
            public Point StopGeometry { get; set; }
        }

        public class DrivingSegment
        {
            public string Name { get; set; }
            public double Distance { get; set; }
            public double ElapsedTime { get; set; }
            public Point SegmentGeometry { get; set; }        
        }
    }

    /// <summary>
    /// Derives from EventArgs so an error can be raised as event data; details stays null unless
    /// set.
    /// </summary>
    public class Error : EventArgs
    {
        public int code { get; set; }
        public string message { get; set; }
        public List<String> details { get; set; }
    }
}

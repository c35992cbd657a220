using System;
using System.Collections.ObjectModel;

namespace WebServices
{
    /// <summary>
    /// CLASS:          RouteResultEventArgs This class handles the event arguments
    /// 
    /// DESCRIPTION:    This class handles the event arguments that are received when the 
    ///                 web service returns results
    /// </summary>
    public class RouteResultEventArgs : EventArgs
    {
        /// <summary>
        /// Constructor for class
        /// </summary>
        public RouteResultEventArgs()
        {
            // Every field starts empty, and RouteLegs starts as an empty collection, so handlers
            // can enumerate the legs without a null test.
            RouteGeometry = null;
            Distance = 0;
            TotalTimeInSeconds = 0;
            RouteLegs = new Collection<RouteLeg>();
            Units = null;
            Error = null;
        }

        /// <summary>
        /// Struct to hold one leg of the route
        /// </summary>
        public struct RouteLeg
        {
            /// <summary>
            /// RouteLeg is a struct. Reading one from RouteLegs gives a copy, so changing that
            /// copy's fields leaves the stored leg unchanged.
            /// </summary>
            public ExplorerCore.DrivingDirections.Point LegStartPoint;
            public ExplorerCore.DrivingDirections.Point LegStopPoint;
            public ExplorerCore.DrivingDirections.Point Centroid;
            public string LegInstruction;
            public double LegLength;
            public long LegTravelTime;
        }

        public ExplorerCore.DrivingDirections.Polyline RouteGeometry;
        public Collection<RouteLeg> RouteLegs;
        public double Distance;
        public long TotalTimeInSeconds;
        public string Units; 

        public string Error;
    }
}

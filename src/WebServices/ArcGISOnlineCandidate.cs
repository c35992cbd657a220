/*
 * Holds one candidate result as a plain mutable data object: a Point and an Envelope from the
 * ArcGIS Explorer geometry library, the address text, an integer score and coordinate system ID,
 * and four separate bounding values. Extent and the xMin to yMax values are stored independently,
 * so setting one does not update the other.
 */
using ESRI.ArcGISExplorer.Geometry;

namespace WebServices
{
    public class ArcGISOnlineCandidate
    {
        private Point _point;
        private string _address;
        private int _score;
        private int _coordinateSystemID;
        private double _xmin;
        private double _xmax;
        private double _ymin;
        private double _ymax;

        public Point Point
        {
            get { return _point; }
            set { _point = value; }
        }

        public string Address
        {
            get { return _address; }
            set { _address = value; }
        }

        public int Score
        {
            get { return _score; }
            set { _score = value; }
        }

        public int CoordinateSystemID
        {
            get { return _coordinateSystemID; }
            set { _coordinateSystemID = value; }
        }

        /// <summary>
        /// This is an auto-property, so it stays null until assigned, while the four double bounds
        /// start at 0.
        /// </summary>
        public Envelope Extent { get; set; }
        
        public double xMin
        {
            get { return _xmin; }
            set { _xmin = value; }
        }

        public double xMax
        {
            get { return _xmax; }
            set { _xmax = value; }
        }

        public double yMin
        {
            get { return _ymin; }
            set { _ymin = value; }
        }

        public double yMax
        {
            get { return _ymax; }
            set { _ymax = value; }
        }
    }

}

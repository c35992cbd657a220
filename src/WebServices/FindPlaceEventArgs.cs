/*
 * Carries geocoding results or an error for a find-place request; the constructor starts Results
 * empty, so handlers can enumerate it without a null check.
 */
using System;
using System.Collections.ObjectModel;
using ESRI.ArcGISExplorer.Geometry;

namespace WebServices
{
    public class FindPlaceEventArgs : System.EventArgs
    {
      
        public System.Collections.ObjectModel.Collection<GeocodeResult> Results;
        public string ErrorString;
        public Exception Error;
        public FindPlaceEventArgs()
        {
          
            this.Results = new System.Collections.ObjectModel.Collection<GeocodeResult>();
         
        }
    }
}

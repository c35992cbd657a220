/*
 * Wraps an ArcGIS Online REST locator whose base address is held in URL. Each call builds a GET
 * query for the findAddressCandidates, reverseGeocode or find endpoint and sends it with
 * HttpWebRequest. The JSON reply is read with JavaScriptSerializer, and each match becomes an
 * ArcGISOnlineCandidate wrapped in a GeocodeResult and added to a FindPlaceEventArgs. The Sync
 * methods return that object. The Async methods hand it to GeocodeCompleted or
 * ReverseGeocodeCompleted, but only the string overload and FindAsync actually use
 * BeginGetResponse; the others block. Endpoint names are appended straight onto URL, so URL must
 * be set first and must end with '/'.
 */
using System;
using System.Web;
using System.Net;
using System.IO;
using ESRI.ArcGISExplorer.Mapping;
using ESRI.ArcGISExplorer.Geometry;

namespace WebServices
{
	/// <summary>
	/// Apart from URL, the class keeps only the two handler fields. Every call reports through the
	/// same events with no request identifier, so results of overlapping calls can't be told apart
	/// by their arguments.
	/// </summary>
	public class ArcGISOnlineRESTGeocoder
	{
		/// <summary>
		/// Triggered when the geocoding has completed.
		/// </summary>
		public event EventHandler<FindPlaceEventArgs> GeocodeCompleted
		{
			// The explicit accessors keep subscribers in a private delegate field, so the class
			// methods can invoke that field directly to raise the event.
			add { geocodeCompletedHandler += value; }
			remove { geocodeCompletedHandler -= value; }
		}

		/// <summary>
		/// Gets or sets the URL for the ArcGIS Online.
		/// </summary>
		public string URL { get; set; }

		/// <summary>
		/// Raised by both address geocoding and FindAsync, so one subscriber receives both kinds of
		/// result.
		/// </summary>
		private EventHandler<FindPlaceEventArgs> geocodeCompletedHandler;

		  
		public event EventHandler<FindPlaceEventArgs> ReverseGeocodeCompleted
		{
			add { reverseGeocodeCompletedHandler += value; }
			remove { reverseGeocodeCompletedHandler -= value; }
		}

		/// <summary>
		/// Raised only by ReverseGeocodeAsync.
		/// </summary>
		private EventHandler<FindPlaceEventArgs> reverseGeocodeCompletedHandler;
		/// <summary>
		/// Geocodes the given address.
		/// </summary>
		/// <param name="address">The address to geocode.</param>
		public void GeocodeAddressAsync(Address address)
		{
			GeocodeAddressAsync(address, null);
		}

		/// <summary>
		/// Geocodes the given address.
		/// </summary>
		/// <param name="address">The address to geocode.</param>
		public void GeocodeAddressAsync(string address)
		{
			GeocodeAddressAsync(address, null);
		}

		/// <summary>
		/// Geocodes the given address.
		/// </summary>
		/// <param name="address">The address to geocode.</param>
		/// <param name="proxyArgs">Optional parameter. Internal use only.</param>
		internal void GeocodeAddressAsync(Address address, ProxyArgs proxyArgs)
		{
			// Created before the request so the WebException path below can still raise the event
			// with an empty result list.
			FindPlaceEventArgs args = new FindPlaceEventArgs();
	
			string address_ = "";
			// A null or empty Street sends an empty Street parameter. Trimming writes back into
			// the caller's Address object.
			if (!String.IsNullOrEmpty(address.Street))
			{
				address.Street = address.Street.Trim();
				// Each field is escaped for the query string, so '&', '#' or '+' in it stay part of the value.
				address_ = Uri.EscapeDataString(address.Street);
			}
			// Null fields become empty values. EscapeDataString turns a City of "St. Paul" into
			// "St.%20Paul". Zip4 and SingleLine are sent empty, and outSR=4326 asks for WGS 84
			// longitude/latitude coordinates.
			string GeocodeURL = URL + "findAddressCandidates?Street=" + address_ + "&City=" + Uri.EscapeDataString(address.City ?? "") + "&State=" + Uri.EscapeDataString(address.StateProvince ?? "") + "&ZIP=" + Uri.EscapeDataString(address.PostalCode ?? "") + "&Zip4=" + "&Country=" + Uri.EscapeDataString(address.Country ?? "") +
				"&SingleLine=" + "&outFields=*" + "&outSR=4326" +  "&f=pjson";

			// Create the web request
			HttpWebRequest request = (HttpWebRequest)WebRequest.Create(GeocodeURL);
			request.Method = "GET";
			HttpWebResponse response = null;
			try
			{
				// This is a blocking call, so this overload raises GeocodeCompleted on the
				// caller's thread before it returns.
				response = (HttpWebResponse)request.GetResponse();
			}
			catch (WebException )
			{
				// A network or HTTP failure raises the event with args that have no results and no
				// ErrorString set here.
				geocodeCompletedHandler(this, args);
				return;
			}

			// Read the response into a Stream object
			System.IO.Stream responseStream = response.GetResponseStream();

			try
			{
				// Deserialize to our result object
				var serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
				using (StreamReader sr = new StreamReader(responseStream))
				{
					String json = sr.ReadToEnd();

					var result = serializer.Deserialize<ArgGISOnlineRestJSONResponse>(json);
					// The service can reply with an error object instead of candidates. Its code,
					// message and first detail are joined into ErrorString, and no results are
					// added.
					if (result.error != null)
					{
						args.ErrorString = "Code: " + result.error.code + ". Message: " + result.error.message + ". Details: " +
							((result.error.details.Length > 0) ? result.error.details[0] : "");
						geocodeCompletedHandler(this, args);
						return;
					}

					ArgGISOnlineRestJSONResponse.Candidates[] candidates = result.candidates;
					for (int i = 0; i < candidates.Length; i++)
					{
						ArcGISOnlineCandidate candidate = new ArcGISOnlineCandidate();
						candidate.Address = candidates[i].address;
						// The wkid comes from the response-level spatialReference, so every
						// candidate in one reply shares it.
						candidate.CoordinateSystemID = (int)result.spatialReference.wkid;
						// The int cast drops any fraction, so a score of 87.6 is stored as 87.
						candidate.Score = (int)candidates[i].score;
						candidate.Point = new ESRI.ArcGISExplorer.Geometry.Point(candidates[i].location.x, candidates[i].location.y);
						// The bounds come from the candidate attributes that outFields=* asks for.
						candidate.Extent = new Envelope(candidates[i].attributes.xmin, candidates[i].attributes.ymin, candidates[i].attributes.xmax, candidates[i].attributes.ymax);
						GeocodeResult gr = new GeocodeResult(candidate);
						args.Results.Add(gr);
					}
					geocodeCompletedHandler(this, args);
				}
		}
			catch (Exception )
			{
				// A failure while parsing or converting raises the event with null args instead of
				// empty args, so subscribers have to check for null.
				geocodeCompletedHandler(this, null);
			}
		}

		/// <summary>
		/// This overload sends the address under different parameter names. City goes as Admin1,
		/// StateProvince as Admin2 and PostalCode as Postal, and Country is not sent. It returns
		/// null on a network or parsing failure.
		/// </summary>
		public FindPlaceEventArgs GeocodeAddressSync(Address address)
		{
			FindPlaceEventArgs args = new FindPlaceEventArgs();
			string s = URL + "findAddressCandidates?Address=" + Uri.EscapeDataString(address.Street ?? "") + "&Admin1=" +Uri.EscapeDataString(address.City ?? "") + "&Admin2=" + Uri.EscapeDataString(address.StateProvince ?? "") + "&Postal=" + Uri.EscapeDataString(address.PostalCode ?? "") +
				  "&SingleLine=" + "&outFields=xmin,xmax,ymin,ymax" + "&outSR=" + "&searchExtent=" + "&f=json";

			HttpWebRequest request = (HttpWebRequest)WebRequest.Create(s);
			request.Method = "GET";
			HttpWebResponse response = null;
			// 10000 ms, so the request waits up to 10 seconds. A timeout surfaces as a
			// WebException and the method returns null. No other request in the class sets a
			// timeout.
			request.Timeout = 10000;
			try
			{
				response = (HttpWebResponse)request.GetResponse();
			}
			catch (WebException)
			{
				return null;
			}
			// Read the response into a Stream object
			System.IO.Stream responseStream = response.GetResponseStream();

			try
			{
				// Deserialize to our result object
				var serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
				using (StreamReader sr = new StreamReader(responseStream))
				{
					String json = sr.ReadToEnd();
					var result = serializer.Deserialize<ArgGISOnlineRestJSONResponse>(json);
					if (result.error != null)
					{
						args.ErrorString = "Code: " + result.error.code + ". Message: " + result.error.message + ". Details: " +
							((result.error.details.Length > 0) ? result.error.details[0] : "");
						return args;
					}

					ArgGISOnlineRestJSONResponse.Candidates[] candidates = result.candidates;
					for (int i = 0; i < candidates.Length; i++)
					{
						ArcGISOnlineCandidate candidate = new ArcGISOnlineCandidate();
						candidate.Address = candidates[i].address;
						candidate.CoordinateSystemID = (int)result.spatialReference.wkid;
						candidate.Score = (int)candidates[i].score;
						candidate.Point = new ESRI.ArcGISExplorer.Geometry.Point(candidates[i].location.x, candidates[i].location.y);
						// Here the bounds are copied as four numbers instead of being built into
						// an Envelope.
						candidate.xMin = candidates[i].attributes.xmin;
						candidate.xMax = candidates[i].attributes.xmax;
						candidate.yMin = candidates[i].attributes.ymin;
						candidate.yMax = candidates[i].attributes.ymax;
						GeocodeResult gr = new GeocodeResult(candidate);
						args.Results.Add(gr);
					}
				}
			}
			catch
			{
				return null;
			}

			return args;		
		}

		/// <summary>
		/// With bSingleLine true, address is escaped and sent as one SingleLine value. Otherwise it
		/// is spliced in unescaped as raw query parameters.
		/// </summary>
		public FindPlaceEventArgs GeocodeAddressSync(string address, bool bSingleLine)
		{
			FindPlaceEventArgs args = new FindPlaceEventArgs();
			string s = "";
			if (bSingleLine)
			{
				s = URL + "findAddressCandidates?SingleLine=" + Uri.EscapeDataString(address ?? "") +
					"&outFields=xmin,xmax,ymin,ymax" + "&outSR=" + "&searchExtent=" + "&f=json";
			}
			else
			{
				// The caller must supply an already escaped query fragment of name=value pairs
				// joined by '&', such as one starting "Address=". Otherwise the request URL is
				// malformed.
				s = URL + "findAddressCandidates?" + address +
					"&outFields=xmin,xmax,ymin,ymax" + "&outSR=" + "&searchExtent=" + "&f=json";
			}
			HttpWebRequest request = (HttpWebRequest)WebRequest.Create(s);
			request.Method = "GET";
			HttpWebResponse response = null;
			try
			{
				response = (HttpWebResponse)request.GetResponse();
			}
			catch (WebException)
			{
				// Failures return null, while a service error returns args with ErrorString set.
				return null;
			}
			// Read the response into a Stream object
			System.IO.Stream responseStream = response.GetResponseStream();

			try
			{
				// Deserialize to our result object
				var serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
				using (StreamReader sr = new StreamReader(responseStream))
				{
					String json = sr.ReadToEnd();
					var result = serializer.Deserialize<ArgGISOnlineRestJSONResponse>(json);
					if (result.error != null)
					{
						args.ErrorString = "Code: " + result.error.code + ". Message: " + result.error.message + ". Details: " +
							((result.error.details.Length > 0) ? result.error.details[0] : "");
						return args;
					}
					ArgGISOnlineRestJSONResponse.Candidates[] candidates = result.candidates;
					for (int i = 0; i < candidates.Length; i++)
					{
						ArcGISOnlineCandidate candidate = new ArcGISOnlineCandidate();
						candidate.Address = candidates[i].address;
						candidate.CoordinateSystemID = (int)result.spatialReference.wkid;
						candidate.Score = (int)candidates[i].score;
						candidate.Point = new ESRI.ArcGISExplorer.Geometry.Point(candidates[i].location.x, candidates[i].location.y);
						candidate.xMin = candidates[i].attributes.xmin;
						candidate.xMax = candidates[i].attributes.xmax;
						candidate.yMin = candidates[i].attributes.ymin;
						candidate.yMax = candidates[i].attributes.ymax;
						GeocodeResult gr = new GeocodeResult(candidate);
						args.Results.Add(gr);
					}
				}
			}
			catch
			{
				return null;
			}

			return args;
		}

		/// <summary>
		/// Geocodes the given address.
		/// </summary>
		/// <param name="address">The address to geocode.</param>
		/// <param name="proxyArgs">Optional parameter. Internal use only.</param>
		internal void GeocodeAddressAsync(string address, ProxyArgs proxyArgs)
		{
			// Unlike the Address overload, this one returns as soon as the request starts. Only
			// outFields for the extent are requested, and outSR is left empty.
			string s = URL + "findAddressCandidates?SingleLine=" + Uri.EscapeDataString(address ?? "")  +
				"&outFields=xmin,xmax,ymin,ymax" + "&outSR=" + "&searchExtent=" + "&f=json";
			HttpWebRequest request = (HttpWebRequest)WebRequest.Create(s);
			request.Method = "GET";
			try
			{
				// The request object is passed as the async state so FinishWebRequest can call
				// EndGetResponse on it. The callback may run on another thread, so handlers may
				// run off the caller's thread.
				request.BeginGetResponse(new AsyncCallback(FinishWebRequest), request);
			}
			catch (WebException)
			{
				// This catches only errors thrown while starting the request. Failures after that
				// are reported by FinishWebRequest.
				geocodeCompletedHandler(this, null);
			}
		}
	
		/// <summary>
		/// Completion callback for the string geocode. It converts candidates the same way as
		/// GeocodeAddressSync and raises GeocodeCompleted with the results, with ErrorString set,
		/// or with null if anything throws.
		/// </summary>
		private void FinishWebRequest(IAsyncResult httpResult)
		{
			try
			{
				// The request was passed as the async state so the callback can finish it here. A
				// network failure or an HTTP error status throws here and ends in the catch below.
				HttpWebResponse wr = (httpResult.AsyncState as HttpWebRequest).EndGetResponse(httpResult) as HttpWebResponse;			
				System.IO.Stream responseStream = wr.GetResponseStream();
				FindPlaceEventArgs args = new FindPlaceEventArgs();
				var serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
				string json;
				using (StreamReader sr = new StreamReader(responseStream))
				{
					json = sr.ReadToEnd();			
				}
				// The reader is closed before parsing; the whole body is already held in json.
				var result = serializer.Deserialize<ArgGISOnlineRestJSONResponse>(json);
				if (result.error!=null)
				{
					args.ErrorString = "Code: "+result.error.code+". Message: "+result.error.message+". Details: "+
						((result.error.details.Length>0)?result.error.details[0]:"");
					geocodeCompletedHandler(this, args);
					return;
				}
				ArgGISOnlineRestJSONResponse.Candidates[] candidates = result.candidates;
				for (int i = 0; i < candidates.Length; i++)
					{
						ArcGISOnlineCandidate candidate = new ArcGISOnlineCandidate();
						candidate.Address = candidates[i].address;
						candidate.CoordinateSystemID = (int)result.spatialReference.wkid;
						candidate.Score = (int)candidates[i].score;
						candidate.Point = new ESRI.ArcGISExplorer.Geometry.Point(candidates[i].location.x, candidates[i].location.y);
						candidate.xMin = candidates[i].attributes.xmin;
						candidate.xMax = candidates[i].attributes.xmax;
						candidate.yMin = candidates[i].attributes.ymin;
						candidate.yMax = candidates[i].attributes.ymax;
						GeocodeResult gr = new GeocodeResult(candidate);
						args.Results.Add(gr);
					}	
			// This raises the event even when candidates is empty, so zero matches arrive as an
			// empty result list, not as null.
			geocodeCompletedHandler(this, args);
		}
			catch (Exception )
			{
				geocodeCompletedHandler(this, null);
			}
		}


		/// <summary>
		/// Reverse geocodes the given point.
		/// </summary>
		/// <param name="point">The point to reverse geocode.</param>
		public void ReverseGeocodeAsync(Point point)
		{
			ReverseGeocodeAsync(point, null);
		}

		/// <summary>
		/// Reverse geocodes the given point.
		/// </summary>
		/// <param name="point">The point to reverse geocode.</param>
		/// <param name="proxyArgs">Optional parameter. Internal use only.</param>
		internal void ReverseGeocodeAsync(Point point, ProxyArgs proxyArgs)
		{
			FindPlaceEventArgs args = new FindPlaceEventArgs();
			string outSR = "4326";
			// Coordinates are formatted with the en-US culture so the decimal separator is always
			// '.'. X=-93.1 and Y=44.95 give "location=-93.1%2C+44.95", where %2C is an escaped
			// comma and '+' encodes a space. X comes first.
			string ReverseGeocodeURL = URL + "reverseGeocode?location=" + point.X.ToString(System.Globalization.CultureInfo.CreateSpecificCulture("en-US")) + "%2C+"
				+ point.Y.ToString(System.Globalization.CultureInfo.CreateSpecificCulture("en-US")) + "&distance=" + 100 + "&outSR=" + outSR + "&f=pjson";

			// Create the web request
			HttpWebRequest request = (HttpWebRequest)WebRequest.Create(ReverseGeocodeURL);
			request.Method = "GET";
			HttpWebResponse response = null;
			try
			{
				response = (HttpWebResponse)request.GetResponse();
			}
			catch (WebException)
			{
				// A failed request raises ReverseGeocodeCompleted with empty args; the
				// GeocodeCompleted event is not used here.
				reverseGeocodeCompletedHandler(this, args);
				return;
			}

			// Read the response into a Stream object
			System.IO.Stream responseStream = response.GetResponseStream();

			try
			{
				// Deserialize to our result object
				var serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
				using (StreamReader sr = new StreamReader(responseStream))
				{
					String json = sr.ReadToEnd();

					// A reverse-geocode reply has a different JSON shape: one address and one
					// location instead of a candidates array.
					var jsonResult = serializer.Deserialize<ArcGISOnlineJSONReversGeocode>(json);
					if (jsonResult.error != null)
					{
						args.ErrorString = "Code: " + jsonResult.error.code + ". Message: " + jsonResult.error.message + ". Details: " +
							((jsonResult.error.details.Length > 0) ? jsonResult.error.details[0] : "");
						reverseGeocodeCompletedHandler(this, args);
						return;
					}

					ArcGISOnlineCandidate candidate = new ArcGISOnlineCandidate();
					// Match_addr is used as the candidate's address text.
					candidate.Address = jsonResult.address.Match_addr;
					// No score is read from the reply, so the single result always scores 0.
					candidate.Score = 0;
					// This is hard-coded to match the outSR=4326 requested in the URL, not read
					// from the reply.
					candidate.CoordinateSystemID = 4326;		
					candidate.Point = new ESRI.ArcGISExplorer.Geometry.Point(jsonResult.location.x,jsonResult.location.y);
					// No extent is read, so the candidate gets a zero-size envelope at 0,0.
					candidate.Extent = new Envelope(0, 0, 0, 0);
					GeocodeResult gr = new GeocodeResult(candidate);
					args.Results.Add(gr);

					reverseGeocodeCompletedHandler(this, args);
				}
			}
			catch
			{
				// Parse failures report null args, matching the geocode paths.
				reverseGeocodeCompletedHandler(this, null);
			}

		}

		

		public void FindAsync(string text)
		{
			FindAsync(text, null);
		}

		internal void FindAsync(string text, ProxyArgs proxyArgs)
		{
			FindPlaceEventArgs args = new FindPlaceEventArgs();

			// Queries the free-text find endpoint. maxLocations=20 limits the reply to at most 20
			// places, and coordinates come back in WGS 84.
			string GeocodeURL = URL + "find?Text=" + Uri.EscapeDataString(text ?? "") + "&outFields=*" +  "&maxLocations=20" + "&outSR=4326" + "&f=pjson";
			HttpWebRequest request = (HttpWebRequest)WebRequest.Create(GeocodeURL);
			request.Method = "GET";
			try
			{
				request.BeginGetResponse(new AsyncCallback(FinishFindRequest), request);
			}
			catch (WebException)
			{
				// Find results, successful or not, are reported through GeocodeCompleted, the same
				// event used for address geocoding.
				geocodeCompletedHandler(this, args);
			}
		}
		/// <summary>
		/// Completion callback for FindAsync. It reads the find response and raises
		/// GeocodeCompleted with the converted locations, with ErrorString set, or with null on any
		/// exception.
		/// </summary>
		private void FinishFindRequest(IAsyncResult httpResult)
		{
			try
			{
				HttpWebResponse wr = (httpResult.AsyncState as HttpWebRequest).EndGetResponse(httpResult) as HttpWebResponse;

				System.IO.Stream responseStream = wr.GetResponseStream();
				FindPlaceEventArgs args = new FindPlaceEventArgs();
				var serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
				string json;
				using (StreamReader sr = new StreamReader(responseStream))
				{
					json = sr.ReadToEnd();
				}
				// Find replies hold locations, each with a name, a feature carrying geometry and a
				// Score attribute, and its own extent.
				var result = serializer.Deserialize<ArgGISOnlinePlaceJSONResponse>(json);
				if (result.error != null)
				{
					args.ErrorString = "Code: " + result.error.code + ". Message: " + result.error.message + ". Details: " +
						((result.error.details.Length > 0) ? result.error.details[0] : "");
					geocodeCompletedHandler(this, args);
					return;
				}
				ArgGISOnlinePlaceJSONResponse.Location[] locations = result.locations;
				for (int i = 0; i < locations.Length; i++)
				{
					ArcGISOnlineCandidate candidate = new ArcGISOnlineCandidate();
					candidate.Address = locations[i].name;
					candidate.CoordinateSystemID = (int)result.spatialReference.wkid;
					// The score is read from the feature attributes, and the int cast drops any
					// fraction.
					candidate.Score = (int)locations[i].feature.attributes.Score;
					candidate.Point = new ESRI.ArcGISExplorer.Geometry.Point(locations[i].feature.geometry.x, locations[i].feature.geometry.y);
					// The bounds come from each location's extent object, not from attributes as
					// in the candidate replies.
					candidate.xMin = locations[i].extent.xmin;
					candidate.xMax = locations[i].extent.xmax;
					candidate.yMin = locations[i].extent.ymin;
					candidate.yMax = locations[i].extent.ymax;
					GeocodeResult gr = new GeocodeResult(candidate);
					args.Results.Add(gr);
				}
				geocodeCompletedHandler(this, args);
			}
			catch (Exception )
			{
				// Here null args mean the request, reading or parsing failed after the request
				// started.
				geocodeCompletedHandler(this, null);
			}
		}


	}
}

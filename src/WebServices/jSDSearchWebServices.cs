/*
 * Client proxy and SOAP-encoded data types for an address-finding RPC service. findAddress sends a
 * query string, an AddressFinderOptionsJ and a third string, and it returns an AddressInfoJ whose
 * candidates are AddressJ values, each with a point, an extent and a score. The classes ending in
 * J map to the service's SOAP type names through SoapType, split between a common namespace and an
 * addressfinder namespace. SoapInclude on the proxy and on the base types lets the serializer read
 * the derived AddressJ and AddressInfoJ where a base type is declared.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace WebServices
{
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(LocationJ))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(LocationInfoJ))]
    [System.Web.Services.WebServiceBindingAttribute(Name = "addressfinderSoapBinding", Namespace = "http://gisondemand.jp/addressfinder")]
    public partial class JapanAddressFinderService : System.Web.Services.Protocols.SoapHttpClientProtocol
    {
        /// <summary>
        /// The constructor sets the endpoint; reassign Url before calling to use another one.
        /// </summary>
        public JapanAddressFinderService()
        {
            this.Url = "http://gisondemand.jp/godserver/services/addressfinder";
        }
        /// <summary>
        /// The return value is read from the findAddressReturn element, and the call sends an empty
        /// SOAPAction.
        /// </summary>
        [return: System.Xml.Serialization.SoapElementAttribute("findAddressReturn")]
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace = "http://gisondemand.jp/addressfinder", ResponseNamespace = "http://gisondemand.jp/addressfinder")]
        public AddressInfoJ findAddress(string in0, AddressFinderOptionsJ in1, string in2)
        {
            // The three arguments are serialized positionally, so their order must match the
            // parameters. The options object is written with SOAP encoding under the
            // AddressFinderOptions type name.
            object[] results = this.Invoke("findAddress", new object[] {
            in0,
            in1,
            in2});
            // Slot 0 holds the AddressInfoJ. Because of SoapInclude, the serializer can map the
            // response to this derived type.
            return ((AddressInfoJ)(results[0]));
        }
        public System.IAsyncResult BeginfindAddress(string in0, AddressFinderOptionsJ in1, string in2, System.AsyncCallback callback, object asyncState)
        {
            return this.BeginInvoke("findAddress", new object[] {
            in0,
            in1,
            in2}, callback, asyncState);
        }
        /// <summary>
        /// This must receive the IAsyncResult from BeginfindAddress. Faults from the call are
        /// thrown here.
        /// </summary>
        public AddressInfoJ EndfindAddress(System.IAsyncResult asyncResult)
        {
            object[] results = this.EndInvoke(asyncResult);
            return ((AddressInfoJ)(results[0]));
        }
        [return: System.Xml.Serialization.SoapElementAttribute("getVersionReturn")]
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace = "http://gisondemand.jp/addressfinder", ResponseNamespace = "http://gisondemand.jp/addressfinder")]
        public string getVersion()
        {
            // The operation takes no parameters, so an empty array is passed.
            object[] results = this.Invoke("getVersion", new object[0]);
            return ((string)(results[0]));
        }
        public System.IAsyncResult BegingetVersion(System.AsyncCallback callback, object asyncState)
        {
            return this.BeginInvoke("getVersion", new object[0], callback, asyncState);
        }
        public string EndgetVersion(System.IAsyncResult asyncResult)
        {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
    }

    [System.Xml.Serialization.SoapTypeAttribute(TypeName = "AddressFinderOptions", Namespace = "http://gisondemand.jp/addressfinder")]
    public partial class AddressFinderOptionsJ
    {
        /// <summary>
        /// These are public fields with no XML attributes, so each is serialized under its own
        /// field name.
        /// </summary>
        public string dataSource;
        public bool headPointFlag;
        public string queryPattern;
        public bool indicatorFlag;
        public string spatialReference;
        /// <summary>
        /// Both indexes are ints that default to 0 when not set; this class does not check them
        /// against each other.
        /// </summary>
        public int endIndex;
        public int startIndex;
    }

    [System.Xml.Serialization.SoapTypeAttribute(TypeName = "Envelope", Namespace = "http://gisondemand.jp/common")]
    public partial class EnvelopeJ
    {
        public double maxX;
        public double maxY;
        public double minX;
        /// <summary>
        /// The coordinate system is a nested object that stays null unless assigned.
        /// </summary>
        public CoordinateSystemJ coordinateSystem;
        public double minY;
    }

    [System.Xml.Serialization.SoapTypeAttribute(TypeName = "CoordinateSystem", Namespace = "http://gisondemand.jp/common")]
    public partial class CoordinateSystemJ
    {

        public string datumTransformation;
        public string projection;
    }

    [System.Xml.Serialization.SoapTypeAttribute(TypeName = "MapPoint", Namespace = "http://gisondemand.jp/common")]
    public partial class MapPointJ
    {
        /// <summary>
        /// X and Y are plain doubles; nothing here ties them to a unit or projection apart from
        /// coordinateSystem.
        /// </summary>
        public double y;
        public double x;
        public CoordinateSystemJ coordinateSystem;
    }

    [System.Xml.Serialization.SoapIncludeAttribute(typeof(AddressJ))]
    [System.Xml.Serialization.SoapTypeAttribute(TypeName = "Location", Namespace = "http://gisondemand.jp/common")]
    public partial class LocationJ
    {

        public MapPointJ point;
        /// <summary>
        /// The extent is a separate EnvelopeJ and is not derived from point.
        /// </summary>
        public EnvelopeJ locationExtent;
        public string name;
    }

    [System.Xml.Serialization.SoapTypeAttribute(TypeName = "Address", Namespace = "http://gisondemand.jp/addressfinder")]
    public partial class AddressJ : LocationJ
    {
        /// <summary>
        /// AddressJ adds level, score and address text to the point, extent and name it inherits
        /// from LocationJ.
        /// </summary>
        public int level;
        public int score;
        public string address;
    }

    [System.Xml.Serialization.SoapIncludeAttribute(typeof(AddressInfoJ))]
    [System.Xml.Serialization.SoapTypeAttribute(TypeName = "LocationInfo", Namespace = "http://gisondemand.jp/common")]
    public partial class LocationInfoJ
    {
        /// <summary>
        /// LocationInfoJ carries only a name and serves as the base that AddressInfoJ extends.
        /// </summary>
        public string name;
    }

    [System.Xml.Serialization.SoapTypeAttribute(TypeName = "AddressInfo", Namespace = "http://gisondemand.jp/addressfinder")]
    public partial class AddressInfoJ : LocationInfoJ
    {
        /// <summary>
        /// numCandidates is read separately from candidates, so the two need not agree;
        /// candidates.Length gives the count actually returned.
        /// </summary>
        public int numCandidates;
        /// <summary>
        /// The array may be null when the response holds no candidates element.
        /// </summary>
        public AddressJ[] candidates;
    }
}

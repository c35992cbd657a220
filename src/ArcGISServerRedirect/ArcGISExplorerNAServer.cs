namespace ArcGISServerRedirect
{
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Threading;
    using System.Web.Services;
    using System.Web.Services.Description;
    using System.Web.Services.Protocols;
    using System.Xml.Schema;
    using System.Xml.Serialization;

    [GeneratedCode("wsdl", "2.0.50727.1432")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [WebServiceBinding(Name = "NAServerBinding", Namespace = "http://www.esri.com/schemas/ArcGIS/10.0")]
    [XmlInclude(typeof(NACandidateFieldMap[]))]
    [XmlInclude(typeof(NAClassCandidateFieldMap[]))]
    [XmlInclude(typeof(MapTableDescription))]
    [XmlInclude(typeof(Element))]
    public class ArcGISExplorerNAServer : SoapHttpClientProtocol
    {
        private SendOrPostCallback GetNALayerNamesOperationCompleted;
        private SendOrPostCallback GetSolverParametersOperationCompleted;
        private SendOrPostCallback GetSolverParameters2OperationCompleted;
        private SendOrPostCallback GetNetworkDescriptionOperationCompleted;
        private SendOrPostCallback SolveOperationCompleted;

        public ArcGISExplorerNAServer()
        {
            this.Url = "http://localhost";
        }

        public event GetNALayerNamesCompletedEventHandler GetNALayerNamesCompleted;
        public event GetSolverParametersCompletedEventHandler GetSolverParametersCompleted;
        public event GetSolverParameters2CompletedEventHandler GetSolverParameters2Completed;
        public event GetNetworkDescriptionCompletedEventHandler GetNetworkDescriptionCompleted;
        public event SolveCompletedEventHandler SolveCompleted;

        #region "GetNALayerNames"

        [SoapDocumentMethod("", RequestNamespace = "http://www.esri.com/schemas/ArcGIS/10.0", ResponseNamespace = "http://www.esri.com/schemas/ArcGIS/10.0", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlArray("Result", Form = XmlSchemaForm.Unqualified)]
        [return: XmlArrayItem("String", Form = XmlSchemaForm.Unqualified, IsNullable = false)]
        public string[] GetNALayerNames([XmlElement(Form = XmlSchemaForm.Unqualified)] esriNAServerLayerType LayerType)
        {
            object[] results = this.Invoke("GetNALayerNames", new object[] { LayerType });
            return (string[])results[0];
        }

        public IAsyncResult BeginGetNALayerNames(esriNAServerLayerType LayerType, AsyncCallback callback, object asyncState)
        {
            return this.BeginInvoke("GetNALayerNames", new object[] { LayerType }, callback, asyncState);
        }

        public string[] EndGetNALayerNames(IAsyncResult asyncResult)
        {
            object[] results = this.EndInvoke(asyncResult);
            return (string[])results[0];
        }

        public void GetNALayerNamesAsync(esriNAServerLayerType LayerType)
        {
            this.GetNALayerNamesAsync(LayerType, null);
        }

        public void GetNALayerNamesAsync(esriNAServerLayerType LayerType, object userState)
        {
            if (this.GetNALayerNamesOperationCompleted == null)
            {
                this.GetNALayerNamesOperationCompleted = new SendOrPostCallback(this.OnGetNALayerNamesOperationCompleted);
            }
            this.InvokeAsync("GetNALayerNames", new object[] { LayerType }, this.GetNALayerNamesOperationCompleted, userState);
        }

        private void OnGetNALayerNamesOperationCompleted(object arg)
        {
            if (this.GetNALayerNamesCompleted != null)
            {
                InvokeCompletedEventArgs invokeArgs = (InvokeCompletedEventArgs)arg;
                this.GetNALayerNamesCompleted(this, new GetNALayerNamesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        #endregion

        #region "GetSolverParameters"

        [SoapDocumentMethod("", RequestNamespace = "http://www.esri.com/schemas/ArcGIS/10.0", ResponseNamespace = "http://www.esri.com/schemas/ArcGIS/10.0", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("Result", Form = XmlSchemaForm.Unqualified)]
        public NAServerSolverParams GetSolverParameters([XmlElement(Form = XmlSchemaForm.Unqualified)] string NALayerName)
        {
            object[] results = this.Invoke("GetSolverParameters", new object[] { NALayerName });
            return (NAServerSolverParams)results[0];
        }

        public IAsyncResult BeginGetSolverParameters(string NALayerName, AsyncCallback callback, object asyncState)
        {
            return this.BeginInvoke("GetSolverParameters", new object[] { NALayerName }, callback, asyncState);
        }

        public NAServerSolverParams EndGetSolverParameters(IAsyncResult asyncResult)
        {
            object[] results = this.EndInvoke(asyncResult);
            return (NAServerSolverParams)results[0];
        }

        public void GetSolverParametersAsync(string NALayerName)
        {
            this.GetSolverParametersAsync(NALayerName, null);
        }

        public void GetSolverParametersAsync(string NALayerName, object userState)
        {
            if (this.GetSolverParametersOperationCompleted == null)
            {
                this.GetSolverParametersOperationCompleted = new SendOrPostCallback(this.OnGetSolverParametersOperationCompleted);
            }
            this.InvokeAsync("GetSolverParameters", new object[] { NALayerName }, this.GetSolverParametersOperationCompleted, userState);
        }

        private void OnGetSolverParametersOperationCompleted(object arg)
        {
            if (this.GetSolverParametersCompleted != null)
            {
                InvokeCompletedEventArgs invokeArgs = (InvokeCompletedEventArgs)arg;
                this.GetSolverParametersCompleted(this, new GetSolverParametersCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        #endregion

        #region "GetSolverParameters2"

        [SoapDocumentMethod("", RequestNamespace = "http://www.esri.com/schemas/ArcGIS/10.0", ResponseNamespace = "http://www.esri.com/schemas/ArcGIS/10.0", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("Result", Form = XmlSchemaForm.Unqualified)]
        public NAServerSolverParams GetSolverParameters2([XmlElement(Form = XmlSchemaForm.Unqualified)] string NALayerName, [XmlElement(Form = XmlSchemaForm.Unqualified)] string LayerToken, [XmlElement(Form = XmlSchemaForm.Unqualified)] bool PopulateNAClasses)
        {
            object[] results = this.Invoke("GetSolverParameters2", new object[] { NALayerName, LayerToken, PopulateNAClasses });
            return (NAServerSolverParams)results[0];
        }

        public IAsyncResult BeginGetSolverParameters2(string NALayerName, string LayerToken, bool PopulateNAClasses, AsyncCallback callback, object asyncState)
        {
            return this.BeginInvoke("GetSolverParameters2", new object[] { NALayerName, LayerToken, PopulateNAClasses }, callback, asyncState);
        }

        public NAServerSolverParams EndGetSolverParameters2(IAsyncResult asyncResult)
        {
            object[] results = this.EndInvoke(asyncResult);
            return (NAServerSolverParams)results[0];
        }

        public void GetSolverParameters2Async(string NALayerName, string LayerToken, bool PopulateNAClasses)
        {
            this.GetSolverParameters2Async(NALayerName, LayerToken, PopulateNAClasses, null);
        }

        public void GetSolverParameters2Async(string NALayerName, string LayerToken, bool PopulateNAClasses, object userState)
        {
            if (this.GetSolverParameters2OperationCompleted == null)
            {
                this.GetSolverParameters2OperationCompleted = new SendOrPostCallback(this.OnGetSolverParameters2OperationCompleted);
            }
            this.InvokeAsync("GetSolverParameters2", new object[] { NALayerName, LayerToken, PopulateNAClasses }, this.GetSolverParameters2OperationCompleted, userState);
        }

        private void OnGetSolverParameters2OperationCompleted(object arg)
        {
            if (this.GetSolverParameters2Completed != null)
            {
                InvokeCompletedEventArgs invokeArgs = (InvokeCompletedEventArgs)arg;
                this.GetSolverParameters2Completed(this, new GetSolverParameters2CompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        #endregion

        #region "GetNetworkDescription"

        [SoapDocumentMethod("", RequestNamespace = "http://www.esri.com/schemas/ArcGIS/10.0", ResponseNamespace = "http://www.esri.com/schemas/ArcGIS/10.0", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("Result", Form = XmlSchemaForm.Unqualified)]
        public NAServerNetworkDescription GetNetworkDescription([XmlElement(Form = XmlSchemaForm.Unqualified)] string NALayerName)
        {
            object[] results = this.Invoke("GetNetworkDescription", new object[] { NALayerName });
            return (NAServerNetworkDescription)results[0];
        }

        public IAsyncResult BeginGetNetworkDescription(string NALayerName, AsyncCallback callback, object asyncState)
        {
            return this.BeginInvoke("GetNetworkDescription", new object[] { NALayerName }, callback, asyncState);
        }

        public NAServerNetworkDescription EndGetNetworkDescription(IAsyncResult asyncResult)
        {
            object[] results = this.EndInvoke(asyncResult);
            return (NAServerNetworkDescription)results[0];
        }

        public void GetNetworkDescriptionAsync(string NALayerName)
        {
            this.GetNetworkDescriptionAsync(NALayerName, null);
        }

        public void GetNetworkDescriptionAsync(string NALayerName, object userState)
        {
            if (this.GetNetworkDescriptionOperationCompleted == null)
            {
                this.GetNetworkDescriptionOperationCompleted = new SendOrPostCallback(this.OnGetNetworkDescriptionOperationCompleted);
            }
            this.InvokeAsync("GetNetworkDescription", new object[] { NALayerName }, this.GetNetworkDescriptionOperationCompleted, userState);
        }

        private void OnGetNetworkDescriptionOperationCompleted(object arg)
        {
            if (this.GetNetworkDescriptionCompleted != null)
            {
                InvokeCompletedEventArgs invokeArgs = (InvokeCompletedEventArgs)arg;
                this.GetNetworkDescriptionCompleted(this, new GetNetworkDescriptionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        #endregion

        #region "Solve"

        [SoapDocumentMethod("", RequestNamespace = "http://www.esri.com/schemas/ArcGIS/10.0", ResponseNamespace = "http://www.esri.com/schemas/ArcGIS/10.0", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("Result", Form = XmlSchemaForm.Unqualified)]
        public NAServerSolverResults Solve([XmlElement(Form = XmlSchemaForm.Unqualified)] NAServerSolverParams SolverParams)
        {
            object[] results = this.Invoke("Solve", new object[] { SolverParams });
            return (NAServerSolverResults)results[0];
        }

        public IAsyncResult BeginSolve(NAServerSolverParams SolverParams, AsyncCallback callback, object asyncState)
        {
            return this.BeginInvoke("Solve", new object[] { SolverParams }, callback, asyncState);
        }

        public NAServerSolverResults EndSolve(IAsyncResult asyncResult)
        {
            object[] results = this.EndInvoke(asyncResult);
            return (NAServerSolverResults)results[0];
        }

        public void SolveAsync(NAServerSolverParams SolverParams)
        {
            this.SolveAsync(SolverParams, null);
        }

        public void SolveAsync(NAServerSolverParams SolverParams, object userState)
        {
            if (this.SolveOperationCompleted == null)
            {
                this.SolveOperationCompleted = new SendOrPostCallback(this.OnSolveOperationCompleted);
            }
            this.InvokeAsync("Solve", new object[] { SolverParams }, this.SolveOperationCompleted, userState);
        }

        private void OnSolveOperationCompleted(object arg)
        {
            if (this.SolveCompleted != null)
            {
                InvokeCompletedEventArgs invokeArgs = (InvokeCompletedEventArgs)arg;
                this.SolveCompleted(this, new SolveCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        #endregion

        public new void CancelAsync(object userState)
        {
            base.CancelAsync(userState);
        }
    }

    [GeneratedCode("wsdl", "2.0.50727.1432")]
    [Serializable]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlType(Namespace = "http://www.esri.com/schemas/ArcGIS/10.0")]
    [XmlInclude(typeof(NAServerServiceAreaParams))]
    [XmlInclude(typeof(NAServerClosestFacilityParams))]
    [XmlInclude(typeof(NAServerRouteParams))]
    [XmlInclude(typeof(NAServerLocationAllocationParams))]
    [XmlInclude(typeof(NAServerODCostMatrixParams))]
    [XmlInclude(typeof(NAServerVRPParams))]
    public abstract class NAServerSolverParams
    {
        private string nALayerNameField;
        private double snapToleranceField;
        private double maxSnapToleranceField;
        private esriUnits snapToleranceUnitsField;
        private NAClassCandidateFieldMap[] nAClassCandidateFieldMapsField;
        private bool returnMapField;
        private MapDescription mapDescriptionField;
        private ImageDescription imageDescriptionField;
        private SpatialReference outputSpatialReferenceField;
        private bool returnGeometriesAsBinaryField;
        private string[] accumulateAttributeNamesField;
        private string impedanceAttributeNameField;
        private bool ignoreInvalidLocationsField;
        private esriNetworkForwardStarBacktrack restrictUTurnsField;
        private string[] restrictionAttributeNamesField;
        private bool useHierarchyField;
        private string hierarchyAttributeNameField;
        private int hierarchyLevelCountField;
        private int[] hierarchyMaxValuesField;
        private int[] hierarchyNumTransitionsField;
        private bool resetHierarchyRangesOnBindField;
        private NAAttributeParameterValue[] attributeParameterValuesField;
        private object outputGeometryPrecisionField;
        private esriUnits outputGeometryPrecisionUnitsField;
        private bool outputGeometryPrecisionUnitsFieldSpecified;
        private bool returnPartialResultsOnErrorField;
        private bool returnPartialResultsOnErrorFieldSpecified;
        private bool saveLayerOnServerField;
        private bool saveLayerOnServerFieldSpecified;
        private string layerTokenField;

        protected NAServerSolverParams()
        {
        }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string NALayerName
        {
            get { return this.nALayerNameField; }
            set { this.nALayerNameField = value; }
        }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public double SnapTolerance
        {
            get { return this.snapToleranceField; }
            set { this.snapToleranceField = value; }
        }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public double MaxSnapTolerance
        {
            get { return this.maxSnapToleranceField; }
            set { this.maxSnapToleranceField = value; }
        }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public esriUnits SnapToleranceUnits
        {
            get { return this.snapToleranceUnitsField; }
            set { this.snapToleranceUnitsField = value; }
        }

        [XmlArray(Form = XmlSchemaForm.Unqualified)]
        [XmlArrayItem(Form = XmlSchemaForm.Unqualified, IsNullable = false)]
        public NAClassCandidateFieldMap[] NAClassCandidateFieldMaps
        {
            get { return this.nAClassCandidateFieldMapsField; }
            set { this.nAClassCandidateFieldMapsField = value; }
        }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public bool ReturnMap
        {
            get { return this.returnMapField; }
            set { this.returnMapField = value; }
        }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public MapDescription MapDescription
        {
            get { return this.mapDescriptionField; }
            set { this.mapDescriptionField = value; }
        }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public ImageDescription ImageDescription
        {
            get { return this.imageDescriptionField; }
            set { this.imageDescriptionField = value; }
        }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public SpatialReference OutputSpatialReference
        {
            get { return this.outputSpatialReferenceField; }
            set { this.outputSpatialReferenceField = value; }
        }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public bool ReturnGeometriesAsBinary
        {
            get { return this.returnGeometriesAsBinaryField; }
            set { this.returnGeometriesAsBinaryField = value; }
        }

        [XmlArray(Form = XmlSchemaForm.Unqualified)]
        [XmlArrayItem("String", Form = XmlSchemaForm.Unqualified, IsNullable = false)]
        public string[] AccumulateAttributeNames
        {
            get { return this.accumulateAttributeNamesField; }
            set { this.accumulateAttributeNamesField = value; }
        }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string ImpedanceAttributeName
        {
            get { return this.impedanceAttributeNameField; }
            set { this.impedanceAttributeNameField = value; }
        }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public bool IgnoreInvalidLocations
        {
            get { return this.ignoreInvalidLocationsField; }
            set { this.ignoreInvalidLocationsField = value; }
        }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public esriNetworkForwardStarBacktrack RestrictUTurns
        {
            get { return this.restrictUTurnsField; }
            set { this.restrictUTurnsField = value; }
        }

        [XmlArray(Form = XmlSchemaForm.Unqualified)]
        [XmlArrayItem("String", Form = XmlSchemaForm.Unqualified, IsNullable = false)]
        public string[] RestrictionAttributeNames
        {
            get { return this.restrictionAttributeNamesField; }
            set { this.restrictionAttributeNamesField = value; }
        }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public bool UseHierarchy
        {
            get { return this.useHierarchyField; }
            set { this.useHierarchyField = value; }
        }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string HierarchyAttributeName
        {
            get { return this.hierarchyAttributeNameField; }
            set { this.hierarchyAttributeNameField = value; }
        }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public int HierarchyLevelCount
        {
            get { return this.hierarchyLevelCountField; }
            set { this.hierarchyLevelCountField = value; }
        }

        [XmlArray(Form = XmlSchemaForm.Unqualified)]
        [XmlArrayItem("Int", Form = XmlSchemaForm.Unqualified, IsNullable = false)]
        public int[] HierarchyMaxValues
        {
            get { return this.hierarchyMaxValuesField; }
            set { this.hierarchyMaxValuesField = value; }
        }

        [XmlArray(Form = XmlSchemaForm.Unqualified)]
        [XmlArrayItem("Int", Form = XmlSchemaForm.Unqualified, IsNullable = false)]
        public int[] HierarchyNumTransitions
        {
            get { return this.hierarchyNumTransitionsField; }
            set { this.hierarchyNumTransitionsField = value; }
        }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public bool ResetHierarchyRangesOnBind
        {
            get { return this.resetHierarchyRangesOnBindField; }
            set { this.resetHierarchyRangesOnBindField = value; }
        }

        [XmlArray(Form = XmlSchemaForm.Unqualified)]
        [XmlArrayItem(Form = XmlSchemaForm.Unqualified, IsNullable = false)]
        public NAAttributeParameterValue[] AttributeParameterValues
        {
            get { return this.attributeParameterValuesField; }
            set { this.attributeParameterValuesField = value; }
        }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public object OutputGeometryPrecision
        {
            get { return this.outputGeometryPrecisionField; }
            set { this.outputGeometryPrecisionField = value; }
        }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public esriUnits OutputGeometryPrecisionUnits
        {
            get { return this.outputGeometryPrecisionUnitsField; }
            set { this.outputGeometryPrecisionUnitsField = value; }
        }

        [XmlIgnore]
        public bool OutputGeometryPrecisionUnitsSpecified
        {
            get { return this.outputGeometryPrecisionUnitsFieldSpecified; }
            set { this.outputGeometryPrecisionUnitsFieldSpecified = value; }
        }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public bool ReturnPartialResultsOnError
        {
            get { return this.returnPartialResultsOnErrorField; }
            set { this.returnPartialResultsOnErrorField = value; }
        }

        [XmlIgnore]
        public bool ReturnPartialResultsOnErrorSpecified
        {
            get { return this.returnPartialResultsOnErrorFieldSpecified; }
            set { this.returnPartialResultsOnErrorFieldSpecified = value; }
        }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public bool SaveLayerOnServer
        {
            get { return this.saveLayerOnServerField; }
            set { this.saveLayerOnServerField = value; }
        }

        [XmlIgnore]
        public bool SaveLayerOnServerSpecified
        {
            get { return this.saveLayerOnServerFieldSpecified; }
            set { this.saveLayerOnServerFieldSpecified = value; }
        }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string LayerToken
        {
            get { return this.layerTokenField; }
            set { this.layerTokenField = value; }
        }
    }

    [GeneratedCode("wsdl", "2.0.50727.1432")]
    [Serializable]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlType(Namespace = "http://www.esri.com/schemas/ArcGIS/10.0")]
    public class NAClassCandidateFieldMap
    {
        private string nAClassNameField;
        private NACandidateFieldMap[] candidateFieldMapsField;

        public NAClassCandidateFieldMap()
        {
        }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string NAClassName
        {
            get { return this.nAClassNameField; }
            set { this.nAClassNameField = value; }
        }

        [XmlArray(Form = XmlSchemaForm.Unqualified)]
        [XmlArrayItem(Form = XmlSchemaForm.Unqualified, IsNullable = false)]
        public NACandidateFieldMap[] CandidateFieldMaps
        {
            get { return this.candidateFieldMapsField; }
            set { this.candidateFieldMapsField = value; }
        }
    }

    [GeneratedCode("wsdl", "2.0.50727.1432")]
    [Serializable]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlType(Namespace = "http://www.esri.com/schemas/ArcGIS/10.0")]
    public class NACandidateFieldMap
    {
        private string fieldNameField;
        private object defaultValueField;
        private string[] candidateFieldNamesField;

        public NACandidateFieldMap()
        {
        }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string FieldName
        {
            get { return this.fieldNameField; }
            set { this.fieldNameField = value; }
        }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public object DefaultValue
        {
            get { return this.defaultValueField; }
            set { this.defaultValueField = value; }
        }

        [XmlArray(Form = XmlSchemaForm.Unqualified)]
        [XmlArrayItem("String", Form = XmlSchemaForm.Unqualified, IsNullable = false)]
        public string[] CandidateFieldNames
        {
            get { return this.candidateFieldNamesField; }
            set { this.candidateFieldNamesField = value; }
        }
    }
}

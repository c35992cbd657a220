namespace WebServices.WebRef.GPServer {
    using System.Diagnostics;
    using System.Xml.Serialization;
    using System;
    using System.Web.Services.Protocols;
    using System.ComponentModel;
    using System.CodeDom.Compiler;
    
    
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DEFeatureDataset))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DENetworkDataset))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DETopology))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DEGeoDataset))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DEToolbox))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DERepresentationClass))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DETable))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DERelationshipClass))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DERasterCatalog))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DECadastralFabric))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DEGeometricNetwork))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DEFeatureClass))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DEWorkspace))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DEDataset))]
    [GeneratedCodeAttribute("System.Xml", "2.0.50727.1434")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace="http://www.esri.com/schemas/ArcGIS/9.2")]
    public abstract class DataElement {
        
        private string catalogPathField;
        
        private string nameField;
        
        private bool childrenExpandedField;
        
        private bool childrenExpandedFieldSpecified;
        
        private bool fullPropsRetrievedField;
        
        private bool fullPropsRetrievedFieldSpecified;
        
        private bool metadataRetrievedField;
        
        private bool metadataRetrievedFieldSpecified;
        
        private XmlPropertySet metadataField;
        
        private DataElement[] childrenField;
        
        [XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string CatalogPath {
            get {
                return this.catalogPathField;
            }
            set {
                this.catalogPathField = value;
            }
        }
        
        [XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        [XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public bool ChildrenExpanded {
            get {
                return this.childrenExpandedField;
            }
            set {
                this.childrenExpandedField = value;
            }
        }
        
        [XmlIgnoreAttribute()]
        public bool ChildrenExpandedSpecified {
            get {
                return this.childrenExpandedFieldSpecified;
            }
            set {
                this.childrenExpandedFieldSpecified = value;
            }
        }
        
        [XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public bool FullPropsRetrieved {
            get {
                return this.fullPropsRetrievedField;
            }
            set {
                this.fullPropsRetrievedField = value;
            }
        }
        
        [XmlIgnoreAttribute()]
        public bool FullPropsRetrievedSpecified {
            get {
                return this.fullPropsRetrievedFieldSpecified;
            }
            set {
                this.fullPropsRetrievedFieldSpecified = value;
            }
        }
        
        [XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public bool MetadataRetrieved {
            get {
                return this.metadataRetrievedField;
            }
            set {
                this.metadataRetrievedField = value;
            }
        }
        
        [XmlIgnoreAttribute()]
        public bool MetadataRetrievedSpecified {
            get {
                return this.metadataRetrievedFieldSpecified;
            }
            set {
                this.metadataRetrievedFieldSpecified = value;
            }
        }
        
        [XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public XmlPropertySet Metadata {
            get {
                return this.metadataField;
            }
            set {
                this.metadataField = value;
            }
        }
        
        [XmlArrayAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [XmlArrayItemAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=false)]
        public DataElement[] Children {
            get {
                return this.childrenField;
            }
            set {
                this.childrenField = value;
            }
        }
    }
    
    [GeneratedCodeAttribute("System.Xml", "2.0.50727.1434")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace="http://www.esri.com/schemas/ArcGIS/9.2")]
    public class XmlPropertySet {
        
        private string xmlDocField;
        
        [XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string XmlDoc {
            get {
                return this.xmlDocField;
            }
            set {
                this.xmlDocField = value;
            }
        }
    }
    
    [GeneratedCodeAttribute("System.Xml", "2.0.50727.1434")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace="http://www.esri.com/schemas/ArcGIS/9.2")]
    public class DEWorkspace : DataElement {
        
        private esriWorkspaceType workspaceTypeField;
        
        private string workspaceFactoryProgIDField;
        
        private string connectionStringField;
        
        private PropertySet connectionInfoField;
        
        private Domain[] domainArrayField;
        
        [XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public esriWorkspaceType WorkspaceType {
            get {
                return this.workspaceTypeField;
            }
            set {
                this.workspaceTypeField = value;
            }
        }
        
        [XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string WorkspaceFactoryProgID {
            get {
                return this.workspaceFactoryProgIDField;
            }
            set {
                this.workspaceFactoryProgIDField = value;
            }
        }
        
        [XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string ConnectionString {
            get {
                return this.connectionStringField;
            }
            set {
                this.connectionStringField = value;
            }
        }
        
        [XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public PropertySet ConnectionInfo {
            get {
                return this.connectionInfoField;
            }
            set {
                this.connectionInfoField = value;
            }
        }
        
        [XmlArrayAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [XmlArrayItemAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=false)]
        public Domain[] DomainArray {
            get {
                return this.domainArrayField;
            }
            set {
                this.domainArrayField = value;
            }
        }
    }
    
    [XmlIncludeAttribute(typeof(DEFeatureDataset))]
    [XmlIncludeAttribute(typeof(DENetworkDataset))]
    [XmlIncludeAttribute(typeof(DETopology))]
    [XmlIncludeAttribute(typeof(DEGeoDataset))]
    [XmlIncludeAttribute(typeof(DEToolbox))]
    [XmlIncludeAttribute(typeof(DERepresentationClass))]
    [XmlIncludeAttribute(typeof(DETable))]
    [XmlIncludeAttribute(typeof(DERelationshipClass))]
    [XmlIncludeAttribute(typeof(DERasterCatalog))]
    [XmlIncludeAttribute(typeof(DECadastralFabric))]
    [XmlIncludeAttribute(typeof(DEGeometricNetwork))]
    [XmlIncludeAttribute(typeof(DEFeatureClass))]
    [GeneratedCodeAttribute("System.Xml", "2.0.50727.1434")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace="http://www.esri.com/schemas/ArcGIS/9.2")]
    public class DEDataset : DataElement {
        
        private esriDatasetType datasetTypeField;
        
        private int dSIDField;
        
        private bool dSIDFieldSpecified;
        
        private bool versionedField;
        
        private bool versionedFieldSpecified;
        
        private bool canVersionField;
        
        private bool canVersionFieldSpecified;
        
        [XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public esriDatasetType DatasetType {
            get {
                return this.datasetTypeField;
            }
            set {
                this.datasetTypeField = value;
            }
        }
        
        [XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public int DSID {
            get {
                return this.dSIDField;
            }
            set {
                this.dSIDField = value;
            }
        }
        
        [XmlIgnoreAttribute()]
        public bool DSIDSpecified {
            get {
                return this.dSIDFieldSpecified;
            }
            set {
                this.dSIDFieldSpecified = value;
            }
        }
        
        [XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public bool Versioned {
            get {
                return this.versionedField;
            }
            set {
                this.versionedField = value;
            }
        }
        
        [XmlIgnoreAttribute()]
        public bool VersionedSpecified {
            get {
                return this.versionedFieldSpecified;
            }
            set {
                this.versionedFieldSpecified = value;
            }
        }
        
        [XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public bool CanVersion {
            get {
                return this.canVersionField;
            }
            set {
                this.canVersionField = value;
            }
        }
        
        [XmlIgnoreAttribute()]
        public bool CanVersionSpecified {
            get {
                return this.canVersionFieldSpecified;
            }
            set {
                this.canVersionFieldSpecified = value;
            }
        }
    }
    
    [GeneratedCodeAttribute("System.Xml", "2.0.50727.1434")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace="http://www.esri.com/schemas/ArcGIS/9.2")]
    public class DEToolbox : DEDataset {
        
        private string aliasField;
        
        [XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Alias {
            get {
                return this.aliasField;
            }
            set {
                this.aliasField = value;
            }
        }
    }
    
    [GeneratedCodeAttribute("System.Xml", "2.0.50727.1434")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace="http://www.esri.com/schemas/ArcGIS/9.2")]
    public class DERepresentationClass : DEDataset {
        
        private string featureClassNameField;
        
        private string ruleIDFieldNameField;
        
        private string overrideFieldNameField;
        
        private bool requireShapeOverrideField;
        
        private XMLPersistedObject representationRulesField;
        
        private XMLPersistedObject classAttributesField;
        
        [XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string FeatureClassName {
            get {
                return this.featureClassNameField;
            }
            set {
                this.featureClassNameField = value;
            }
        }
        
        [XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string RuleIDFieldName {
            get {
                return this.ruleIDFieldNameField;
            }
            set {
                this.ruleIDFieldNameField = value;
            }
        }
        
        [XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string OverrideFieldName {
            get {
                return this.overrideFieldNameField;
            }
            set {
                this.overrideFieldNameField = value;
            }
        }
        
        [XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public bool RequireShapeOverride {
            get {
                return this.requireShapeOverrideField;
            }
            set {
                this.requireShapeOverrideField = value;
            }
        }
        
        [XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public XMLPersistedObject RepresentationRules {
            get {
                return this.representationRulesField;
            }
            set {
                this.representationRulesField = value;
            }
        }
        
        [XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public XMLPersistedObject ClassAttributes {
            get {
                return this.classAttributesField;
            }
            set {
                this.classAttributesField = value;
            }
        }
    }
    
    [XmlIncludeAttribute(typeof(DERasterCatalog))]
    [XmlIncludeAttribute(typeof(DEFeatureClass))]
    [XmlIncludeAttribute(typeof(DERelationshipClass))]
    [GeneratedCodeAttribute("System.Xml", "2.0.50727.1434")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace="http://www.esri.com/schemas/ArcGIS/9.2")]
    public class DETable : DEDataset {
        
        private bool hasOIDField;
        
        private string oIDFieldNameField;
        
        private Fields fieldsField;
        
        private Indexes indexesField;
        
        private string cLSIDField;
        
        private string eXTCLSIDField;
        
        private string[] relationshipClassNamesField;
        
        private string aliasNameField;
        
        private string modelNameField;
        
        private bool hasGlobalIDField;
        
        private bool hasGlobalIDFieldSpecified;
        
        private string globalIDFieldNameField;
        
        private string rasterFieldNameField;
        
        private PropertySet extensionPropertiesField;
        
        private string subtypeFieldNameField;
        
        private int defaultSubtypeCodeField;
        
        private bool defaultSubtypeCodeFieldSpecified;
        
        private Subtype[] subtypesField;
        
        private ControllerMembership[] controllerMembershipsField;
        
        [XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public bool HasOID {
            get {
                return this.hasOIDField;
            }
            set {
                this.hasOIDField = value;
            }
        }
        
        [XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string OIDFieldName {
            get {
                return this.oIDFieldNameField;
            }
            set {
                this.oIDFieldNameField = value;
            }
        }
        
        [XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public Fields Fields {
            get {
                return this.fieldsField;
            }
            set {
                this.fieldsField = value;
            }
        }
        
        [XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public Indexes Indexes {
            get {
                return this.indexesField;
            }
            set {
                this.indexesField = value;
            }
        }
        
        [XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string CLSID {
            get {
                return this.cLSIDField;
            }
            set {
                this.cLSIDField = value;
            }
        }
        
        [XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string EXTCLSID {
            get {
                return this.eXTCLSIDField;
            }
            set {
                this.eXTCLSIDField = value;
            }
        }
        
        [XmlArrayAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [XmlArrayItemAttribute("Name", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=false)]
        public string[] RelationshipClassNames {
            get {
                return this.relationshipClassNamesField;
            }
            set {
                this.relationshipClassNamesField = value;
            }
        }
        
        [XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string AliasName {
            get {
                return this.aliasNameField;
            }
            set {
                this.aliasNameField = value;
            }
        }
        
        [XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string ModelName {
            get {
                return this.modelNameField;
            }
            set {
                this.modelNameField = value;
            }
        }
        
        [XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public bool HasGlobalID {
            get {
                return this.hasGlobalIDField;
            }
            set {
                this.hasGlobalIDField = value;
            }
        }
        
        [XmlIgnoreAttribute()]
        public bool HasGlobalIDSpecified {
            get {
                return this.hasGlobalIDFieldSpecified;
            }
            set {
                this.hasGlobalIDFieldSpecified = value;
            }
        }
        
        [XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string GlobalIDFieldName {
            get {
                return this.globalIDFieldNameField;
            }
            set {
                this.globalIDFieldNameField = value;
            }
        }
        
        [XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string RasterFieldName {
            get {
                return this.rasterFieldNameField;
            }
            set {
                this.rasterFieldNameField = value;
            }
        }
        
        [XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public PropertySet ExtensionProperties {
            get {
                return this.extensionPropertiesField;
            }
            set {
                this.extensionPropertiesField = value;
            }
        }
        
        [XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string SubtypeFieldName {
            get {
                return this.subtypeFieldNameField;
            }
            set {
                this.subtypeFieldNameField = value;
            }
        }
        
        [XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public int DefaultSubtypeCode {
            get {
                return this.defaultSubtypeCodeField;
            }
            set {
                this.defaultSubtypeCodeField = value;
            }
        }
        
        [XmlIgnoreAttribute()]
        public bool DefaultSubtypeCodeSpecified {
            get {
                return this.defaultSubtypeCodeFieldSpecified;
            }
            set {
                this.defaultSubtypeCodeFieldSpecified = value;
            }
        }
        
        [XmlArrayAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [XmlArrayItemAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=false)]
        public Subtype[] Subtypes {
            get {
                return this.subtypesField;
            }
            set {
                this.subtypesField = value;
            }
        }
        
        [XmlArrayAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [XmlArrayItemAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=false)]
        public ControllerMembership[] ControllerMemberships {
            get {
                return this.controllerMembershipsField;
            }
            set {
                this.controllerMembershipsField = value;
            }
        }
    }
    
    [GeneratedCodeAttribute("System.Xml", "2.0.50727.1434")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace="http://www.esri.com/schemas/ArcGIS/9.2")]
    public class Indexes {
        
        private Index[] indexArrayField;
        
        [XmlArrayAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [XmlArrayItemAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=false)]
        public Index[] IndexArray {
            get {
                return this.indexArrayField;
            }
            set {
                this.indexArrayField = value;
            }
        }
    }
    
    [GeneratedCodeAttribute("System.Xml", "2.0.50727.1434")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace="http://www.esri.com/schemas/ArcGIS/9.2")]
    public class Index {
        
        private string nameField;
        
        private bool isUniqueField;
        
        private bool isAscendingField;
        
        private Fields fieldsField;
        
        [XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        [XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public bool IsUnique {
            get {
                return this.isUniqueField;
            }
            set {
                this.isUniqueField = value;
            }
        }
        
        [XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public bool IsAscending {
            get {
                return this.isAscendingField;
            }
            set {
                this.isAscendingField = value;
            }
        }
        
        [XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public Fields Fields {
            get {
                return this.fieldsField;
            }
            set {
                this.fieldsField = value;
            }
        }
    }
    
    [GeneratedCodeAttribute("System.Xml", "2.0.50727.1434")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace="http://www.esri.com/schemas/ArcGIS/9.2")]
    public class Subtype {
        
        private string subtypeNameField;
        
        private int subtypeCodeField;
        
        private SubtypeFieldInfo[] fieldInfosField;
        
        [XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string SubtypeName {
            get {
                return this.subtypeNameField;
            }
            set {
                this.subtypeNameField = value;
            }
        }
        
        [XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public int SubtypeCode {
            get {
                return this.subtypeCodeField;
            }
            set {
                this.subtypeCodeField = value;
            }
        }
        
        [XmlArrayAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [XmlArrayItemAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=false)]
        public SubtypeFieldInfo[] FieldInfos {
            get {
                return this.fieldInfosField;
            }
            set {
                this.fieldInfosField = value;
            }
        }
    }
    
    [GeneratedCodeAttribute("System.Xml", "2.0.50727.1434")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace="http://www.esri.com/schemas/ArcGIS/9.2")]
    public class SubtypeFieldInfo {
        
        private string fieldNameField;
        
        private string domainNameField;
        
        private object defaultValueField;
        
        [XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string FieldName {
            get {
                return this.fieldNameField;
            }
            set {
                this.fieldNameField = value;
            }
        }
        
        [XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string DomainName {
            get {
                return this.domainNameField;
            }
            set {
                this.domainNameField = value;
            }
        }
        
        [XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public object DefaultValue {
            get {
                return this.defaultValueField;
            }
            set {
                this.defaultValueField = value;
            }
        }
    }
    
    [XmlIncludeAttribute(typeof(NetworkDatasetMembership))]
    [XmlIncludeAttribute(typeof(TopologyMembership))]
    [XmlIncludeAttribute(typeof(GeometricNetworkMembership))]
    [GeneratedCodeAttribute("System.Xml", "2.0.50727.1434")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace="http://www.esri.com/schemas/ArcGIS/9.2")]
    public abstract class ControllerMembership {
    }
    
    [GeneratedCodeAttribute("System.Xml", "2.0.50727.1434")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace="http://www.esri.com/schemas/ArcGIS/9.2")]
    public class NetworkDatasetMembership : ControllerMembership {
        
        private string networkDatasetNameField;
        
        [XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string NetworkDatasetName {
            get {
                return this.networkDatasetNameField;
            }
            set {
                this.networkDatasetNameField = value;
            }
        }
    }
    
    [GeneratedCodeAttribute("System.Xml", "2.0.50727.1434")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace="http://www.esri.com/schemas/ArcGIS/9.2")]
    public class TopologyMembership : ControllerMembership {
        
        private string topologyNameField;
        
        private double weightField;
        
        private int xYRankField;
        
        private int zRankField;
        
        private bool eventNotificationOnValidateField;
        
        [XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string TopologyName {
            get {
                return this.topologyNameField;
            }
            set {
                this.topologyNameField = value;
            }
        }
        
        [XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double Weight {
            get {
                return this.weightField;
            }
            set {
                this.weightField = value;
            }
        }
        
        [XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public int XYRank {
            get {
                return this.xYRankField;
            }
            set {
                this.xYRankField = value;
            }
        }
        
        [XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public int ZRank {
            get {
                return this.zRankField;
            }
            set {
                this.zRankField = value;
            }
        }
        
        [XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public bool EventNotificationOnValidate {
            get {
                return this.eventNotificationOnValidateField;
            }
            set {
                this.eventNotificationOnValidateField = value;
            }
        }
    }
    
    [GeneratedCodeAttribute("System.Xml", "2.0.50727.1434")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace="http://www.esri.com/schemas/ArcGIS/9.2")]
    public class GeometricNetworkMembership : ControllerMembership {
        
        private string geometricNetworkNameField;
        
        private string enabledFieldNameField;
        
        private string ancillaryRoleFieldNameField;
        
        private esriNetworkClassAncillaryRole networkClassAncillaryRoleField;
        
        private bool networkClassAncillaryRoleFieldSpecified;
        
        [XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string GeometricNetworkName {
            get {
                return this.geometricNetworkNameField;
            }
            set {
                this.geometricNetworkNameField = value;
            }
        }
        
        [XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string EnabledFieldName {
            get {
                return this.enabledFieldNameField;
            }
            set {
                this.enabledFieldNameField = value;
            }
        }
        
        [XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string AncillaryRoleFieldName {
            get {
                return this.ancillaryRoleFieldNameField;
            }
            set {
                this.ancillaryRoleFieldNameField = value;
            }
        }
        
        [XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public esriNetworkClassAncillaryRole NetworkClassAncillaryRole {
            get {
                return this.networkClassAncillaryRoleField;
            }
            set {
                this.networkClassAncillaryRoleField = value;
            }
        }
        
        [XmlIgnoreAttribute()]
        public bool NetworkClassAncillaryRoleSpecified {
            get {
                return this.networkClassAncillaryRoleFieldSpecified;
            }
            set {
                this.networkClassAncillaryRoleFieldSpecified = value;
            }
        }
    }
}

#pragma warning disable 1591

namespace WebServices.WebRef.GlobeServer {
    using System;
    using System.Web.Services;
    using System.Diagnostics;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    using System.ComponentModel;


    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.1434")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.esri.com/schemas/ArcGIS/9.2")]
    public partial class GlobeLayerInfo {
        
        private int layerIDField;
        
        private string nameField;
        
        private string descriptionField;
        
        private bool visibleField;
        
        private string layerTypeField;
        
        private Envelope extentField;
        
        private Fields fieldsField;
        
        private string displayFieldField;
        
        private int transparencyField;
        
        private bool isCompositeField;
        
        private bool isGroupField;
        
        private int parentLayerIDField;
        
        private esriGlobeDataType dataTypeField;
        
        private decimal maxDistanceField;
        
        private decimal minDistanceField;
        
        private bool perTileVisibilityField;
        
        private bool use16BitsColorField;
        
        private bool use16BitsElevationField;
        
        private bool lossyCompressionField;
        
        private int compressionQualityField;
        
        private bool hasOIDsField;
        
        private bool scale3DSymbolsField;
        
        private int priorityField;
        
        private int floatingOrderField;
        
        private esriGlobeImageSamplingMode samplingModeField;
        
        private decimal minCellSizeField;
        
        private bool rasterizedField;
        
        private decimal metersPerPointField;
        
        private bool extrudedField;
        
        private int featureLODField;
        
        private bool consolidatedParentField;
        
        private int catalogCrossoverLODField;
        
        private int baseIDField;
        
        private esriGlobeLayerBaseOption baseOptionField;
        
        private string elevationExpressionField;
        
        private decimal offsetField;
        
        private decimal zFactorField;
        
        private bool hasElevationField;
        
        private bool useElevationField;
        
        private esriExtrusionType extrusionTypeField;
        
        private string extrusionExpressionField;
        
        private bool illuminateField;
        
        private bool smoothField;
        
        private esri3DFaceCulling cullModeField;
        
        private GlobeGraphicsLayer graphicsLayerField;
        
        private string copyrightTextField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public int LayerID {
            get {
                return this.layerIDField;
            }
            set {
                this.layerIDField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Description {
            get {
                return this.descriptionField;
            }
            set {
                this.descriptionField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public bool Visible {
            get {
                return this.visibleField;
            }
            set {
                this.visibleField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string LayerType {
            get {
                return this.layerTypeField;
            }
            set {
                this.layerTypeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public Envelope Extent {
            get {
                return this.extentField;
            }
            set {
                this.extentField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public Fields Fields {
            get {
                return this.fieldsField;
            }
            set {
                this.fieldsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string DisplayField {
            get {
                return this.displayFieldField;
            }
            set {
                this.displayFieldField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public int Transparency {
            get {
                return this.transparencyField;
            }
            set {
                this.transparencyField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public bool IsComposite {
            get {
                return this.isCompositeField;
            }
            set {
                this.isCompositeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public bool IsGroup {
            get {
                return this.isGroupField;
            }
            set {
                this.isGroupField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public int ParentLayerID {
            get {
                return this.parentLayerIDField;
            }
            set {
                this.parentLayerIDField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public esriGlobeDataType DataType {
            get {
                return this.dataTypeField;
            }
            set {
                this.dataTypeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public decimal MaxDistance {
            get {
                return this.maxDistanceField;
            }
            set {
                this.maxDistanceField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public decimal MinDistance {
            get {
                return this.minDistanceField;
            }
            set {
                this.minDistanceField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public bool PerTileVisibility {
            get {
                return this.perTileVisibilityField;
            }
            set {
                this.perTileVisibilityField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public bool Use16BitsColor {
            get {
                return this.use16BitsColorField;
            }
            set {
                this.use16BitsColorField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public bool Use16BitsElevation {
            get {
                return this.use16BitsElevationField;
            }
            set {
                this.use16BitsElevationField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public bool LossyCompression {
            get {
                return this.lossyCompressionField;
            }
            set {
                this.lossyCompressionField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public int CompressionQuality {
            get {
                return this.compressionQualityField;
            }
            set {
                this.compressionQualityField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public bool HasOIDs {
            get {
                return this.hasOIDsField;
            }
            set {
                this.hasOIDsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public bool Scale3DSymbols {
            get {
                return this.scale3DSymbolsField;
            }
            set {
                this.scale3DSymbolsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public int Priority {
            get {
                return this.priorityField;
            }
            set {
                this.priorityField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public int FloatingOrder {
            get {
                return this.floatingOrderField;
            }
            set {
                this.floatingOrderField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public esriGlobeImageSamplingMode SamplingMode {
            get {
                return this.samplingModeField;
            }
            set {
                this.samplingModeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public decimal MinCellSize {
            get {
                return this.minCellSizeField;
            }
            set {
                this.minCellSizeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public bool Rasterized {
            get {
                return this.rasterizedField;
            }
            set {
                this.rasterizedField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public decimal MetersPerPoint {
            get {
                return this.metersPerPointField;
            }
            set {
                this.metersPerPointField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public bool Extruded {
            get {
                return this.extrudedField;
            }
            set {
                this.extrudedField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public int FeatureLOD {
            get {
                return this.featureLODField;
            }
            set {
                this.featureLODField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public bool ConsolidatedParent {
            get {
                return this.consolidatedParentField;
            }
            set {
                this.consolidatedParentField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public int CatalogCrossoverLOD {
            get {
                return this.catalogCrossoverLODField;
            }
            set {
                this.catalogCrossoverLODField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public int BaseID {
            get {
                return this.baseIDField;
            }
            set {
                this.baseIDField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public esriGlobeLayerBaseOption BaseOption {
            get {
                return this.baseOptionField;
            }
            set {
                this.baseOptionField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string ElevationExpression {
            get {
                return this.elevationExpressionField;
            }
            set {
                this.elevationExpressionField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public decimal Offset {
            get {
                return this.offsetField;
            }
            set {
                this.offsetField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public decimal ZFactor {
            get {
                return this.zFactorField;
            }
            set {
                this.zFactorField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public bool HasElevation {
            get {
                return this.hasElevationField;
            }
            set {
                this.hasElevationField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public bool UseElevation {
            get {
                return this.useElevationField;
            }
            set {
                this.useElevationField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public esriExtrusionType ExtrusionType {
            get {
                return this.extrusionTypeField;
            }
            set {
                this.extrusionTypeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string ExtrusionExpression {
            get {
                return this.extrusionExpressionField;
            }
            set {
                this.extrusionExpressionField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public bool Illuminate {
            get {
                return this.illuminateField;
            }
            set {
                this.illuminateField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public bool Smooth {
            get {
                return this.smoothField;
            }
            set {
                this.smoothField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public esri3DFaceCulling CullMode {
            get {
                return this.cullModeField;
            }
            set {
                this.cullModeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public GlobeGraphicsLayer GraphicsLayer {
            get {
                return this.graphicsLayerField;
            }
            set {
                this.graphicsLayerField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string CopyrightText {
            get {
                return this.copyrightTextField;
            }
            set {
                this.copyrightTextField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.1434")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.esri.com/schemas/ArcGIS/9.2")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(EnvelopeB))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(EnvelopeN))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Point))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Envelope))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(PointB))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(PointN))]
    public partial class Geometry {
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.1434")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.esri.com/schemas/ArcGIS/9.2")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(EnvelopeB))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(EnvelopeN))]
    public abstract partial class Envelope : Geometry {
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.1434")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.esri.com/schemas/ArcGIS/9.2")]
    public partial class GlobeGraphicsLayer {
        
        private bool useAssocLayerField;
        
        private string assocLayerNameField;
        
        private bool hideField;
        
        private GraphicElement[] elementsField;
        
        private GlobeGraphicsElementProperties[] elementPropertiesField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public bool UseAssocLayer {
            get {
                return this.useAssocLayerField;
            }
            set {
                this.useAssocLayerField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string AssocLayerName {
            get {
                return this.assocLayerNameField;
            }
            set {
                this.assocLayerNameField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public bool Hide {
            get {
                return this.hideField;
            }
            set {
                this.hideField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.Xml.Serialization.XmlArrayItemAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=false)]
        public GraphicElement[] Elements {
            get {
                return this.elementsField;
            }
            set {
                this.elementsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.Xml.Serialization.XmlArrayItemAttribute("GlobeGraphicsElementProps", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=false)]
        public GlobeGraphicsElementProperties[] ElementProperties {
            get {
                return this.elementPropertiesField;
            }
            set {
                this.elementPropertiesField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(TextElement))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(MarkerElement))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(PolygonElement))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(LineElement))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(EllipseElement))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CircleElement))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(RectangleElement))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ParagraphTextElement))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GraphicElement))]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.esri.com/schemas/ArcGIS/9.2")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.1434")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public abstract partial class Element {
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(PolygonElement))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(EllipseElement))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CircleElement))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(RectangleElement))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ParagraphTextElement))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(MarkerElement))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(TextElement))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(LineElement))]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.esri.com/schemas/ArcGIS/9.2")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.1434")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public abstract partial class GraphicElement : Element {
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.1434")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.esri.com/schemas/ArcGIS/9.2")]
    public partial class TextElement : GraphicElement {
        
        private string nameField;
        
        private string typeField;
        
        private bool autoTransformField;
        
        private double referenceScaleField;
        
        private bool scaleField;
        
        private Symbol symbolField;
        
        private Geometry textGeometryField;
        
        private bool lockedField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Type {
            get {
                return this.typeField;
            }
            set {
                this.typeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public bool AutoTransform {
            get {
                return this.autoTransformField;
            }
            set {
                this.autoTransformField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double ReferenceScale {
            get {
                return this.referenceScaleField;
            }
            set {
                this.referenceScaleField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public bool Scale {
            get {
                return this.scaleField;
            }
            set {
                this.scaleField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public Symbol Symbol {
            get {
                return this.symbolField;
            }
            set {
                this.symbolField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public Geometry TextGeometry {
            get {
                return this.textGeometryField;
            }
            set {
                this.textGeometryField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public bool Locked {
            get {
                return this.lockedField;
            }
            set {
                this.lockedField = value;
            }
        }
    }
}

#pragma warning restore 1591

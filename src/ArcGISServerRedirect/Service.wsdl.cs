namespace ArcGISServerRedirect {
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System;
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.1432")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.esri.com/schemas/ArcGIS/10.0")]
    public class GlobeLayerInfo {
        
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

        private int minLODField;

        private bool minLODFieldSpecified;

        private int maxLODField;

        private bool maxLODFieldSpecified;

        private int rasterTileSizeField;

        private bool rasterTileSizeFieldSpecified;

        private int rasterTileLogSizeField;

        private bool rasterTileLogSizeFieldSpecified;

        private double textureDownsamplingFactorField;

        private bool textureDownsamplingFactorFieldSpecified;

        private int textureCompressionTypeField;

        private bool textureCompressionTypeFieldSpecified;

        private int textureDisplayTypeField;

        private bool textureDisplayTypeFieldSpecified;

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
        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string CopyrightText
        {
            get
            {
                return this.copyrightTextField;
            }
            set
            {
                this.copyrightTextField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public int MinLOD
        {
            get
            {
                return this.minLODField;
            }
            set
            {
                this.minLODField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MinLODSpecified
        {
            get
            {
                return this.minLODFieldSpecified;
            }
            set
            {
                this.minLODFieldSpecified = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public int MaxLOD
        {
            get
            {
                return this.maxLODField;
            }
            set
            {
                this.maxLODField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MaxLODSpecified
        {
            get
            {
                return this.maxLODFieldSpecified;
            }
            set
            {
                this.maxLODFieldSpecified = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public int RasterTileSize
        {
            get
            {
                return this.rasterTileSizeField;
            }
            set
            {
                this.rasterTileSizeField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool RasterTileSizeSpecified
        {
            get
            {
                return this.rasterTileSizeFieldSpecified;
            }
            set
            {
                this.rasterTileSizeFieldSpecified = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public int RasterTileLogSize
        {
            get
            {
                return this.rasterTileLogSizeField;
            }
            set
            {
                this.rasterTileLogSizeField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool RasterTileLogSizeSpecified
        {
            get
            {
                return this.rasterTileLogSizeFieldSpecified;
            }
            set
            {
                this.rasterTileLogSizeFieldSpecified = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double TextureDownsamplingFactor
        {
            get
            {
                return this.textureDownsamplingFactorField;
            }
            set
            {
                this.textureDownsamplingFactorField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TextureDownsamplingFactorSpecified
        {
            get
            {
                return this.textureDownsamplingFactorFieldSpecified;
            }
            set
            {
                this.textureDownsamplingFactorFieldSpecified = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public int TextureCompressionType
        {
            get
            {
                return this.textureCompressionTypeField;
            }
            set
            {
                this.textureCompressionTypeField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TextureCompressionTypeSpecified
        {
            get
            {
                return this.textureCompressionTypeFieldSpecified;
            }
            set
            {
                this.textureCompressionTypeFieldSpecified = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public int TextureDisplayType
        {
            get
            {
                return this.textureDisplayTypeField;
            }
            set
            {
                this.textureDisplayTypeField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TextureDisplayTypeSpecified
        {
            get
            {
                return this.textureDisplayTypeFieldSpecified;
            }
            set
            {
                this.textureDisplayTypeFieldSpecified = value;
            }
        }
    }
}

using System;
using System.CodeDom.Compiler;
using System.Xml.Serialization;

namespace ArcGISServerRedirect
{
	[GeneratedCode("wsdl", "2.0.50727.1432")]
	public delegate void FindAddressCandidatesCompletedEventHandler(object sender, FindAddressCandidatesCompletedEventArgs e);

	[GeneratedCode("wsdl", "2.0.50727.1432")]
	public delegate void FindCompletedEventHandler(object sender, FindCompletedEventArgs e);

	[GeneratedCode("wsdl", "2.0.50727.1432")]
	public delegate void GeocodeAddressCompletedEventHandler(object sender, GeocodeAddressCompletedEventArgs e);

	[GeneratedCode("wsdl", "2.0.50727.1432")]
	public delegate void GeocodeAddressesCompletedEventHandler(object sender, GeocodeAddressesCompletedEventArgs e);

	[GeneratedCode("wsdl", "2.0.50727.1432")]
	public delegate void GetAddressFieldsCompletedEventHandler(object sender, GetAddressFieldsCompletedEventArgs e);

	[GeneratedCode("wsdl", "2.0.50727.1432")]
	public delegate void GetAnimationCompletedEventHandler(object sender, GetAnimationCompletedEventArgs e);

	[GeneratedCode("wsdl", "2.0.50727.1432")]
	public delegate void GetCacheControlInfoCompletedEventHandler(object sender, GetCacheControlInfoCompletedEventArgs e);

	[GeneratedCode("wsdl", "2.0.50727.1432")]
	public delegate void GetCandidateFieldsCompletedEventHandler(object sender, GetCandidateFieldsCompletedEventArgs e);

	[GeneratedCode("wsdl", "2.0.50727.1432")]
	public delegate void GetConfigCompletedEventHandler(object sender, GetConfigCompletedEventArgs e);

	[GeneratedCode("wsdl", "2.0.50727.1432")]
	public delegate void GetConfigurationCompletedEventHandler(object sender, GetConfigurationCompletedEventArgs e);

	[GeneratedCode("wsdl", "2.0.50727.1432")]
	public delegate void GetDefaultInputFieldMappingCompletedEventHandler(object sender, GetDefaultInputFieldMappingCompletedEventArgs e);

	[GeneratedCode("wsdl", "2.0.50727.1432")]
	public delegate void GetExecutionTypeCompletedEventHandler(object sender, GetExecutionTypeCompletedEventArgs e);

	[GeneratedCode("wsdl", "2.0.50727.1432")]
	public delegate void GetFoldersCompletedEventHandler(object sender, GetFoldersCompletedEventArgs e);

	[GeneratedCode("wsdl", "2.0.50727.1432")]
	public delegate void GetIntersectionCandidateFieldsCompletedEventHandler(object sender, GetIntersectionCandidateFieldsCompletedEventArgs e);

	[GeneratedCode("wsdl", "2.0.50727.1432")]
	public delegate void GetJobEnvironmentValuesCompletedEventHandler(object sender, GetJobEnvironmentValuesCompletedEventArgs e);

	[GeneratedCode("wsdl", "2.0.50727.1432")]
	public delegate void GetJobInputValuesCompletedEventHandler(object sender, GetJobInputValuesCompletedEventArgs e);

	[GeneratedCode("wsdl", "2.0.50727.1432")]
	public delegate void GetJobMessagesCompletedEventHandler(object sender, GetJobMessagesCompletedEventArgs e);

	[GeneratedCode("wsdl", "2.0.50727.1432")]
	public delegate void GetJobResultCompletedEventHandler(object sender, GetJobResultCompletedEventArgs e);

	[GeneratedCode("wsdl", "2.0.50727.1432")]
	public delegate void GetJobResultMapExtentCompletedEventHandler(object sender, GetJobResultMapExtentCompletedEventArgs e);

	[GeneratedCode("wsdl", "2.0.50727.1432")]
	public delegate void GetJobResultOptionsCompletedEventHandler(object sender, GetJobResultOptionsCompletedEventArgs e);

	[GeneratedCode("wsdl", "2.0.50727.1432")]
	public delegate void GetJobStatusCompletedEventHandler(object sender, GetJobStatusCompletedEventArgs e);

	[GeneratedCode("wsdl", "2.0.50727.1432")]
	public delegate void GetJobToolNameCompletedEventHandler(object sender, GetJobToolNameCompletedEventArgs e);

	[GeneratedCode("wsdl", "2.0.50727.1432")]
	public delegate void GetLayerCountCompletedEventHandler(object sender, GetLayerCountCompletedEventArgs e);

	[GeneratedCode("wsdl", "2.0.50727.1432")]
	public delegate void GetLayerInfosCompletedEventHandler(object sender, GetLayerInfosCompletedEventArgs e);

	[GeneratedCode("wsdl", "2.0.50727.1432")]
	public delegate void GetLegendInfosCompletedEventHandler(object sender, GetLegendInfosCompletedEventArgs e);

	[GeneratedCode("wsdl", "2.0.50727.1432")]
	public delegate void GetLocatorPropertiesCompletedEventHandler(object sender, GetLocatorPropertiesCompletedEventArgs e);

	[GeneratedCode("wsdl", "2.0.50727.1432")]
	public delegate void GetMQTCompletedEventHandler(object sender, GetMQTCompletedEventArgs e);

	[GeneratedCode("wsdl", "2.0.50727.1432")]
	public delegate void GetMessageFormatsCompletedEventHandler(object sender, GetMessageFormatsCompletedEventArgs e);

	[GeneratedCode("wsdl", "2.0.50727.1432")]
	public delegate void GetMessageVersionCompletedEventHandler(object sender, GetMessageVersionCompletedEventArgs e);

	[GeneratedCode("wsdl", "2.0.50727.1432")]
	public delegate void GetNALayerNamesCompletedEventHandler(object sender, GetNALayerNamesCompletedEventArgs e);

	[GeneratedCode("wsdl", "2.0.50727.1432")]
	public delegate void GetNetworkDescriptionCompletedEventHandler(object sender, GetNetworkDescriptionCompletedEventArgs e);

	[GeneratedCode("wsdl", "2.0.50727.1432")]
	public delegate void GetResultFieldsCompletedEventHandler(object sender, GetResultFieldsCompletedEventArgs e);

	[GeneratedCode("wsdl", "2.0.50727.1432")]
	public delegate void GetResultMapServerNameCompletedEventHandler(object sender, GetResultMapServerNameCompletedEventArgs e);

	[GeneratedCode("wsdl", "2.0.50727.1432")]
	public delegate void GetResultWorkspaceCompletedEventHandler(object sender, GetResultWorkspaceCompletedEventArgs e);

	[GeneratedCode("wsdl", "2.0.50727.1432")]
	public delegate void GetServiceDescriptionsCompletedEventHandler(object sender, GetServiceDescriptionsCompletedEventArgs e);

	[GeneratedCode("wsdl", "2.0.50727.1432")]
	public delegate void GetServiceDescriptionsExCompletedEventHandler(object sender, GetServiceDescriptionsExCompletedEventArgs e);

	[GeneratedCode("wsdl", "2.0.50727.1432")]
	public delegate void GetSingleLineAddressFieldCompletedEventHandler(object sender, GetSingleLineAddressFieldCompletedEventArgs e);

	[GeneratedCode("wsdl", "2.0.50727.1432")]
	public delegate void GetSolverParameters2CompletedEventHandler(object sender, GetSolverParameters2CompletedEventArgs e);

	[GeneratedCode("wsdl", "2.0.50727.1432")]
	public delegate void GetSolverParametersCompletedEventHandler(object sender, GetSolverParametersCompletedEventArgs e);

	[GeneratedCode("wsdl", "2.0.50727.1432")]
	public delegate void GetStandardizedFieldsCompletedEventHandler(object sender, GetStandardizedFieldsCompletedEventArgs e);

	[GeneratedCode("wsdl", "2.0.50727.1432")]
	public delegate void GetStandardizedIntersectionFieldsCompletedEventHandler(object sender, GetStandardizedIntersectionFieldsCompletedEventArgs e);

	[GeneratedCode("wsdl", "2.0.50727.1432")]
	public delegate void GetSymbolsCompletedEventHandler(object sender, GetSymbolsCompletedEventArgs e);

	[GeneratedCode("wsdl", "2.0.50727.1432")]
	public delegate void GetTaskInfosCompletedEventHandler(object sender, GetTaskInfosCompletedEventArgs e);

	[GeneratedCode("wsdl", "2.0.50727.1432")]
	public delegate void GetTaskNamesCompletedEventHandler(object sender, GetTaskNamesCompletedEventArgs e);

	[GeneratedCode("wsdl", "2.0.50727.1432")]
	public delegate void GetTexturesCompletedEventHandler(object sender, GetTexturesCompletedEventArgs e);

	[GeneratedCode("wsdl", "2.0.50727.1432")]
	public delegate void GetTexturesExCompletedEventHandler(object sender, GetTexturesExCompletedEventArgs e);

	[GeneratedCode("wsdl", "2.0.50727.1432")]
	public delegate void GetTileCompletedEventHandler(object sender, GetTileCompletedEventArgs e);

	[GeneratedCode("wsdl", "2.0.50727.1432")]
	public delegate void GetTokenServiceURLCompletedEventHandler(object sender, GetTokenServiceURLCompletedEventArgs e);

	[GeneratedCode("wsdl", "2.0.50727.1432")]
	public delegate void GetToolInfoCompletedEventHandler(object sender, GetToolInfoCompletedEventArgs e);

	[GeneratedCode("wsdl", "2.0.50727.1432")]
	public delegate void GetToolInfosCompletedEventHandler(object sender, GetToolInfosCompletedEventArgs e);

	[GeneratedCode("wsdl", "2.0.50727.1432")]
	public delegate void GetToolNamesCompletedEventHandler(object sender, GetToolNamesCompletedEventArgs e);

	[GeneratedCode("wsdl", "2.0.50727.1432")]
	public delegate void GetVersionCompletedEventHandler(object sender, GetVersionCompletedEventArgs e);

	[GeneratedCode("wsdl", "2.0.50727.1432")]
	public delegate void GetVirtualCacheDirectoryCompletedEventHandler(object sender, GetVirtualCacheDirectoryCompletedEventArgs e);

	[GeneratedCode("wsdl", "2.0.50727.1432")]
	public delegate void IdentifyCompletedEventHandler(object sender, IdentifyCompletedEventArgs e);

	[GeneratedCode("wsdl", "2.0.50727.1432")]
	public delegate void RequiresTokensCompletedEventHandler(object sender, RequiresTokensCompletedEventArgs e);

	[GeneratedCode("wsdl", "2.0.50727.1432")]
	public delegate void ReverseGeocode2CompletedEventHandler(object sender, ReverseGeocode2CompletedEventArgs e);

	[GeneratedCode("wsdl", "2.0.50727.1432")]
	public delegate void ReverseGeocodeCompletedEventHandler(object sender, ReverseGeocodeCompletedEventArgs e);

	[GeneratedCode("wsdl", "2.0.50727.1432")]
	public delegate void SolveCompletedEventHandler(object sender, SolveCompletedEventArgs e);

	[GeneratedCode("wsdl", "2.0.50727.1432")]
	public delegate void StandardizeAddressCompletedEventHandler(object sender, StandardizeAddressCompletedEventArgs e);

	[GeneratedCode("wsdl", "2.0.50727.1432")]
	public delegate void SubmitJobCompletedEventHandler(object sender, SubmitJobCompletedEventArgs e);

	[XmlType(Namespace = "http://www.esri.com/schemas/ArcGIS/10.0")]
	[Serializable]
	[GeneratedCode("wsdl", "2.0.50727.1432")]
	public enum esri3DFaceCulling
	{
		esriFaceCullingNone,
		esriFaceCullingFront,
		esriFaceCullingBack
	}

	[XmlType(Namespace = "http://www.esri.com/schemas/ArcGIS/10.0")]
	[Serializable]
	[GeneratedCode("wsdl", "2.0.50727.1432")]
	public enum esriArcGISVersion
	{
		esriArcGISVersion83,
		esriArcGISVersion90,
		esriArcGISVersion92,
		esriArcGISVersion93,
		esriArcGISVersion10
	}

	[XmlType(Namespace = "http://www.esri.com/schemas/ArcGIS/10.0")]
	[Serializable]
	[GeneratedCode("wsdl", "2.0.50727.1432")]
	public enum esriDirectionsManeuverType
	{
		esriDMTUnknown,
		esriDMTStop,
		esriDMTStraight,
		esriDMTBearLeft,
		esriDMTBearRight,
		esriDMTTurnLeft,
		esriDMTTurnRight,
		esriDMTSharpLeft,
		esriDMTSharpRight,
		esriDMTUTurn,
		esriDMTFerry,
		esriDMTRoundabout,
		esriDMTHighwayMerge,
		esriDMTHighwayExit,
		esriDMTHighwayChange,
		esriDMTForkCenter,
		esriDMTForkLeft,
		esriDMTForkRight,
		esriDMTDepart,
		esriDMTTripItem,
		esriDMTEndOfFerry,
		esriDMTRampRight,
		esriDMTRampLeft
	}

	[XmlType(Namespace = "http://www.esri.com/schemas/ArcGIS/10.0")]
	[Serializable]
	[GeneratedCode("wsdl", "2.0.50727.1432")]
	public enum esriDirectionsOutputType
	{
		esriDOTStandard,
		esriDOTComplete,
		esriDOTCompleteNoEvents,
		esriDOTInstructionsOnly,
		esriDOTSummaryOnly
	}

	[XmlType(Namespace = "http://www.esri.com/schemas/ArcGIS/10.0")]
	[Serializable]
	[GeneratedCode("wsdl", "2.0.50727.1432")]
	public enum esriDirectionsStringType
	{
		esriDSTGeneral,
		esriDSTDepart,
		esriDSTArrive,
		esriDSTLength,
		esriDSTTime,
		esriDSTSummary,
		esriDSTTimeWindow,
		esriDSTViolationTime,
		esriDSTWaitTime,
		esriDSTServiceTime,
		esriDSTEstimatedArrivalTime,
		esriDSTCumulativeLength,
		esriDSTStreetName,
		esriDSTAltName,
		esriDSTBranch,
		esriDSTToward,
		esriDSTCrossStreet,
		esriDSTExit
	}

	[XmlType(Namespace = "http://www.esri.com/schemas/ArcGIS/9.3")]
	[Serializable]
	[GeneratedCode("wsdl", "2.0.50727.1432")]
	public enum esriExecutionType
	{
		esriExecutionTypeAsynchronous,
		esriExecutionTypeSynchronous
	}

	[XmlType(Namespace = "http://www.esri.com/schemas/ArcGIS/10.0")]
	[Serializable]
	[GeneratedCode("wsdl", "2.0.50727.1432")]
	public enum esriExtrusionType
	{
		esriExtrusionNone,
		esriExtrusionMinZ,
		esriExtrusionMaxZ,
		esriExtrusionBase,
		esriExtrusionAbsolute
	}

	[XmlType(Namespace = "http://www.esri.com/schemas/ArcGIS/10.0")]
	[Serializable]
	[GeneratedCode("wsdl", "2.0.50727.1432")]
	public enum esriFieldType
	{
		esriFieldTypeInteger,
		esriFieldTypeSmallInteger,
		esriFieldTypeDouble,
		esriFieldTypeSingle,
		esriFieldTypeString,
		esriFieldTypeDate,
		esriFieldTypeGeometry,
		esriFieldTypeOID,
		esriFieldTypeBlob,
		esriFieldTypeGlobalID,
		esriFieldTypeRaster,
		esriFieldTypeGUID,
		esriFieldTypeXML
	}

	[XmlType(TypeName = "esriFieldType", Namespace = "http://www.esri.com/schemas/ArcGIS/9.3")]
	[Serializable]
	[GeneratedCode("wsdl", "2.0.50727.1432")]
	public enum esriFieldType1
	{
		esriFieldTypeInteger,
		esriFieldTypeSmallInteger,
		esriFieldTypeDouble,
		esriFieldTypeSingle,
		esriFieldTypeString,
		esriFieldTypeDate,
		esriFieldTypeGeometry,
		esriFieldTypeOID,
		esriFieldTypeBlob,
		esriFieldTypeGlobalID,
		esriFieldTypeRaster,
		esriFieldTypeGUID,
		esriFieldTypeXML
	}

	[XmlType(Namespace = "http://www.esri.com/schemas/ArcGIS/10.0")]
	[Serializable]
	[GeneratedCode("wsdl", "2.0.50727.1432")]
	public enum esriFontDecoration
	{
		none,
		underline,
		[XmlEnum("line-through")]
		linethrough
	}

	[XmlType(Namespace = "http://www.esri.com/schemas/ArcGIS/10.0")]
	[Serializable]
	[GeneratedCode("wsdl", "2.0.50727.1432")]
	public enum esriFontStyle
	{
		normal,
		italic,
		oblique
	}

	[XmlType(Namespace = "http://www.esri.com/schemas/ArcGIS/10.0")]
	[Serializable]
	[GeneratedCode("wsdl", "2.0.50727.1432")]
	public enum esriFontWeight
	{
		normal,
		bold,
		bolder,
		lighter
	}

	[Serializable]
	[XmlType(Namespace = "http://www.esri.com/schemas/ArcGIS/9.3")]
	[GeneratedCode("wsdl", "2.0.50727.1432")]
	public enum esriGDSTransportType
	{
		esriGDSTransportTypeEmbedded,
		esriGDSTransportTypeUrl
	}

	[XmlType(Namespace = "http://www.esri.com/schemas/ArcGIS/9.3")]
	[Serializable]
	[GeneratedCode("wsdl", "2.0.50727.1432")]
	public enum esriGPParameterDirection
	{
		esriGPParameterDirectionInput,
		esriGPParameterDirectionOutput
	}

	[Serializable]
	[XmlType(Namespace = "http://www.esri.com/schemas/ArcGIS/9.3")]
	[GeneratedCode("wsdl", "2.0.50727.1432")]
	public enum esriGPParameterType
	{
		esriGPParameterTypeRequired,
		esriGPParameterTypeOptional,
		esriGPParameterTypeDerived
	}

	[XmlType(Namespace = "http://www.esri.com/schemas/ArcGIS/10.0")]
	[Serializable]
	[GeneratedCode("wsdl", "2.0.50727.1432")]
	public enum esriGeometryType
	{
		esriGeometryPoint,
		esriGeometryMultipoint,
		esriGeometryPolyline,
		esriGeometryPolygon,
		esriGeometryMultiPatch
	}

	[XmlType(TypeName = "esriGeometryType", Namespace = "http://www.esri.com/schemas/ArcGIS/9.3")]
	[Serializable]
	[GeneratedCode("wsdl", "2.0.50727.1432")]
	public enum esriGeometryType1
	{
		esriGeometryPoint,
		esriGeometryMultipoint,
		esriGeometryPolyline,
		esriGeometryPolygon,
		esriGeometryMultiPatch
	}

	[XmlType(Namespace = "http://www.esri.com/schemas/ArcGIS/10.0")]
	[Serializable]
	[GeneratedCode("wsdl", "2.0.50727.1432")]
	public enum esriGlobeDataType
	{
		esriGlobeDataInvalid,
		esriGlobeDataTexture,
		esriGlobeDataElevation,
		esriGlobeDataVector,
		esriGlobeDataText,
		esriGlobeDataObject,
		esriGlobeDataPoint
	}

	[XmlType(Namespace = "http://www.esri.com/schemas/ArcGIS/10.0")]
	[Serializable]
	[GeneratedCode("wsdl", "2.0.50727.1432")]
	public enum esriGlobeGraphicsOrientation
	{
		esriGlobeGraphicsOrientationDefault,
		esriGlobeGraphicsOrientationBillboard,
		esriGlobeGraphicsOrientationLocal
	}

	[XmlType(Namespace = "http://www.esri.com/schemas/ArcGIS/10.0")]
	[Serializable]
	[GeneratedCode("wsdl", "2.0.50727.1432")]
	public enum esriGlobeImageSamplingMode
	{
		esriGlobeImageSamplingNearest,
		esriGlobeImageSamplingSmooth
	}

	[XmlType(Namespace = "http://www.esri.com/schemas/ArcGIS/10.0")]
	[Serializable]
	[GeneratedCode("wsdl", "2.0.50727.1432")]
	public enum esriGlobeLayerBaseOption
	{
		esriGlobeLayerBaseGlobe,
		esriGlobeLayerBaseExpression,
		esriGlobeLayerBaseLayer,
		esriGlobeLayerBaseSelf
	}

	[XmlType(Namespace = "http://www.esri.com/schemas/ArcGIS/10.0")]
	[Serializable]
	[GeneratedCode("wsdl", "2.0.50727.1432")]
	public enum esriImageFormat
	{
		esriImageNone,
		esriImageBMP,
		esriImageJPG,
		esriImageDIB,
		esriImageTIFF,
		esriImagePNG,
		esriImagePNG24,
		esriImageEMF,
		esriImagePS,
		esriImagePDF,
		esriImageAI,
		esriImageGIF,
		esriImageSVG,
		esriImagePNG32,
		esriImageJPGPNG
	}

	[XmlType(Namespace = "http://www.esri.com/schemas/ArcGIS/10.0")]
	[Serializable]
	[GeneratedCode("wsdl", "2.0.50727.1432")]
	public enum esriImageReturnType
	{
		esriImageReturnURL,
		esriImageReturnMimeData
	}

	[XmlType(Namespace = "http://www.esri.com/schemas/ArcGIS/9.3")]
	[Serializable]
	[GeneratedCode("wsdl", "2.0.50727.1432")]
	public enum esriJobMessageType
	{
		esriJobMessageTypeInformative,
		esriJobMessageTypeWarning,
		esriJobMessageTypeError,
		esriJobMessageTypeEmpty,
		esriJobMessageTypeAbort
	}

	[Serializable]
	[XmlType(Namespace = "http://www.esri.com/schemas/ArcGIS/9.3")]
	[GeneratedCode("wsdl", "2.0.50727.1432")]
	public enum esriJobStatus
	{
		esriJobNew,
		esriJobSubmitted,
		esriJobWaiting,
		esriJobExecuting,
		esriJobSucceeded,
		esriJobFailed,
		esriJobTimedOut,
		esriJobCancelling,
		esriJobCancelled,
		esriJobDeleting,
		esriJobDeleted
	}

	[XmlType(Namespace = "http://www.esri.com/schemas/ArcGIS/10.0")]
	[Serializable]
	[GeneratedCode("wsdl", "2.0.50727.1432")]
	public enum esriMaskStyle
	{
		esriMSNone,
		esriMSHalo
	}

	[XmlType(TypeName = "esriMaskStyle", Namespace = "http://www.esri.com/schemas/ArcGIS/9.3")]
	[Serializable]
	[GeneratedCode("wsdl", "2.0.50727.1432")]
	public enum esriMaskStyle1
	{
		esriMSNone,
		esriMSHalo
	}

	[XmlType(Namespace = "http://www.esri.com/schemas/ArcGIS/10.0")]
	[Serializable]
	[GeneratedCode("wsdl", "2.0.50727.1432")]
	public enum esriMergePolicyType
	{
		esriMPTSumValues,
		esriMPTAreaWeighted,
		esriMPTDefaultValue
	}
}

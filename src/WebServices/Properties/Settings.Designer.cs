namespace WebServices.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "9.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://www.arcwebservices.com/services/v2006/PlaceFinder")]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        public string WebServices_PlaceFinderService_PlaceFinder {
            get {
                return ((string)(this["WebServices_PlaceFinderService_PlaceFinder"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://www.arcwebservices.com/services/v2006/Authentication")]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        public string WebServices_AuthenticationService_Authentication {
            get {
                return ((string)(this["WebServices_AuthenticationService_Authentication"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://www.arcwebservices.com/services/v2006/AddressFinder")]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        public string WebServices_AddressFinderService_AddressFinder {
            get {
                return ((string)(this["WebServices_AddressFinderService_AddressFinder"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://catalog.example/arcgis/services")]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        public string WebServices_CatalogService_Catalog {
            get {
                return ((string)(this["WebServices_CatalogService_Catalog"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://10.2.4.18/arcgis/services/Energy/FortBend_GP/GPServer")]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        public string WebServices_GPService_FortBend_GP_GPServer {
            get {
                return ((string)(this["WebServices_GPService_FortBend_GP_GPServer"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://10.2.4.18/arcgis/services/ArcGIS_Explorer/LA_Geology/GlobeServer")]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        public string WebServices_WebRef_GlobeServer_LA_Geology_GlobeServer {
            get {
                return ((string)(this["WebServices_WebRef_GlobeServer_LA_Geology_GlobeServer"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://www.arcwebservices.com/services/v2006/RouteFinder")]
        public string WebServices_com_arcwebservices_www_RouteFinder {
            get {
                return ((string)(this["WebServices_com_arcwebservices_www_RouteFinder"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://staging.common.virtualearth.net/find-30/common.asmx")]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        public string WebServices_VirtualEarthTokenWebService_CommonService {
            get {
                return ((string)(this["WebServices_VirtualEarthTokenWebService_CommonService"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://staging.dev.virtualearth.net/webservices/v1/routeservice/routeservice.svc")]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        public string WebServices_VirtualEarthRouteService_RouteService {
            get {
                return ((string)(this["WebServices_VirtualEarthRouteService_RouteService"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://staging.dev.virtualearth.net/webservices/v1/geocodeservice/GeocodeService.svc")]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        public string WebServices_VirtualEarth_PlaceFinder_GeocodeService {
            get {
                return ((string)(this["WebServices_VirtualEarth_PlaceFinder_GeocodeService"]));
            }
        }
    }
}

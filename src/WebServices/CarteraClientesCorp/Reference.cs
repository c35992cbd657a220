#pragma warning disable 1591

namespace WebServices.CarteraClientesCorp {
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="CarteraSCL", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class CarteraSCLRequest {
        
        /// <remarks/>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public string error;
        
        /// <remarks/>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public string nit;
        
        /// <remarks/>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=2)]
        public string key;
        
        public CarteraSCLRequest() {
        }
        
        public CarteraSCLRequest(string error, string nit, string key) {
            this.error = error;
            this.nit = nit;
            this.key = key;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="CarteraSCLResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class CarteraSCLResponse {
        
        /// <remarks/>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public System.Data.DataSet CarteraSCLResult;
        
        /// <remarks/>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public string error;
        
        public CarteraSCLResponse() {
        }
        
        public CarteraSCLResponse(System.Data.DataSet CarteraSCLResult, string error) {
            this.CarteraSCLResult = CarteraSCLResult;
            this.error = error;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="CarteraDavox", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class CarteraDavoxRequest {
        
        /// <remarks/>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public string error;
        
        /// <remarks/>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public string nit;
        
        /// <remarks/>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=2)]
        public string key;
        
        public CarteraDavoxRequest() {
        }
        
        public CarteraDavoxRequest(string error, string nit, string key) {
            this.error = error;
            this.nit = nit;
            this.key = key;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="CarteraDavoxResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class CarteraDavoxResponse {
        
        /// <remarks/>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public System.Data.DataSet CarteraDavoxResult;
        
        /// <remarks/>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public string error;
        
        public CarteraDavoxResponse() {
        }
        
        public CarteraDavoxResponse(System.Data.DataSet CarteraDavoxResult, string error) {
            this.CarteraDavoxResult = CarteraDavoxResult;
            this.error = error;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="CarteraAtis", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class CarteraAtisRequest {
        
        /// <remarks/>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public string error;
        
        /// <remarks/>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public string nit;
        
        /// <remarks/>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=2)]
        public string key;
        
        public CarteraAtisRequest() {
        }
        
        public CarteraAtisRequest(string error, string nit, string key) {
            this.error = error;
            this.nit = nit;
            this.key = key;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="CarteraAtisResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class CarteraAtisResponse {
        
        /// <remarks/>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public System.Data.DataSet CarteraAtisResult;
        
        /// <remarks/>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public string error;
        
        public CarteraAtisResponse() {
        }
        
        public CarteraAtisResponse(System.Data.DataSet CarteraAtisResult, string error) {
            this.CarteraAtisResult = CarteraAtisResult;
            this.error = error;
        }
    }
    
    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class WSCarteraClient : System.ServiceModel.ClientBase<IWSCartera>, IWSCartera {
        
        public WSCarteraClient() {
        }
        
        public WSCarteraClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public WSCarteraClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public WSCarteraClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public WSCarteraClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        CarteraSCLResponse IWSCartera.CarteraSCL(CarteraSCLRequest request) {
            return base.Channel.CarteraSCL(request);
        }
        
        public System.Data.DataSet CarteraSCL(ref string error, string nit, string key) {
            CarteraSCLRequest inValue = new CarteraSCLRequest();
            inValue.error = error;
            inValue.nit = nit;
            inValue.key = key;
            CarteraSCLResponse retVal = ((IWSCartera)(this)).CarteraSCL(inValue);
            error = retVal.error;
            return retVal.CarteraSCLResult;
        }
        
        public System.Threading.Tasks.Task<CarteraSCLResponse> CarteraSCLAsync(CarteraSCLRequest request) {
            return base.Channel.CarteraSCLAsync(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        CarteraDavoxResponse IWSCartera.CarteraDavox(CarteraDavoxRequest request) {
            return base.Channel.CarteraDavox(request);
        }
        
        public System.Data.DataSet CarteraDavox(ref string error, string nit, string key) {
            CarteraDavoxRequest inValue = new CarteraDavoxRequest();
            inValue.error = error;
            inValue.nit = nit;
            inValue.key = key;
            CarteraDavoxResponse retVal = ((IWSCartera)(this)).CarteraDavox(inValue);
            error = retVal.error;
            return retVal.CarteraDavoxResult;
        }
        
        public System.Threading.Tasks.Task<CarteraDavoxResponse> CarteraDavoxAsync(CarteraDavoxRequest request) {
            return base.Channel.CarteraDavoxAsync(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        CarteraAtisResponse IWSCartera.CarteraAtis(CarteraAtisRequest request) {
            return base.Channel.CarteraAtis(request);
        }
        
        public System.Data.DataSet CarteraAtis(ref string error, string nit, string key) {
            CarteraAtisRequest inValue = new CarteraAtisRequest();
            inValue.error = error;
            inValue.nit = nit;
            inValue.key = key;
            CarteraAtisResponse retVal = ((IWSCartera)(this)).CarteraAtis(inValue);
            error = retVal.error;
            return retVal.CarteraAtisResult;
        }
        
        public System.Threading.Tasks.Task<CarteraAtisResponse> CarteraAtisAsync(CarteraAtisRequest request) {
            return base.Channel.CarteraAtisAsync(request);
        }
    }
}

namespace WebServices.CaptchaSer {
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="Captcha", Namespace="http://schemas.datacontract.org/2004/07/SuperCapcha")]
    public partial class Captcha : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ValorCaptchaField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private byte[] imagenField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ValorCaptcha {
            get {
                return this.ValorCaptchaField;
            }
            set {
                if ((object.ReferenceEquals(this.ValorCaptchaField, value) != true)) {
                    this.ValorCaptchaField = value;
                    this.RaisePropertyChanged("ValorCaptcha");
                }
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public byte[] imagen {
            get {
                return this.imagenField;
            }
            set {
                if ((object.ReferenceEquals(this.imagenField, value) != true)) {
                    this.imagenField = value;
                    this.RaisePropertyChanged("imagen");
                }
            }
        }
        
        /// <remarks/>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetCaptcha", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class GetCaptchaRequest {
        
        /// <remarks/>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public string sender;
        
        /// <remarks/>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public string sError;
        
        public GetCaptchaRequest() {
        }
        
        public GetCaptchaRequest(string sender, string sError) {
            this.sender = sender;
            this.sError = sError;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetCaptchaResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class GetCaptchaResponse {
        
        /// <remarks/>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public WebServices.CaptchaSer.Captcha GetCaptchaResult;
        
        /// <remarks/>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public string sError;
        
        public GetCaptchaResponse() {
        }
        
        public GetCaptchaResponse(WebServices.CaptchaSer.Captcha GetCaptchaResult, string sError) {
            this.GetCaptchaResult = GetCaptchaResult;
            this.sError = sError;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class SupercatchClient : System.ServiceModel.ClientBase<ISupercatch>, ISupercatch {
        
        public SupercatchClient() {
        }
        
        public SupercatchClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public SupercatchClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public SupercatchClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public SupercatchClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public string GetData(int value) {
            return base.Channel.GetData(value);
        }
        
        public System.Threading.Tasks.Task<string> GetDataAsync(int value) {
            return base.Channel.GetDataAsync(value);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        WebServices.CaptchaSer.GetCaptchaResponse WebServices.CaptchaSer.ISupercatch.GetCaptcha(WebServices.CaptchaSer.GetCaptchaRequest request) {
            return base.Channel.GetCaptcha(request);
        }
        
        public WebServices.CaptchaSer.Captcha GetCaptcha(string sender, ref string sError) {
            GetCaptchaRequest inValue = new GetCaptchaRequest();
            inValue.sender = sender;
            inValue.sError = sError;
            GetCaptchaResponse retVal = ((WebServices.CaptchaSer.ISupercatch)(this)).GetCaptcha(inValue);
            sError = retVal.sError;
            return retVal.GetCaptchaResult;
        }
        
        public System.Threading.Tasks.Task<WebServices.CaptchaSer.GetCaptchaResponse> GetCaptchaAsync(WebServices.CaptchaSer.GetCaptchaRequest request) {
            return base.Channel.GetCaptchaAsync(request);
        }
    }
}

namespace WebServices.CaptchaSer {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="CaptchaSer.ISupercatch")]
    public interface ISupercatch {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISupercatch/GetData", ReplyAction="http://tempuri.org/ISupercatch/GetDataResponse")]
        string GetData(int value);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISupercatch/GetData", ReplyAction="http://tempuri.org/ISupercatch/GetDataResponse")]
        System.Threading.Tasks.Task<string> GetDataAsync(int value);
        
        // CODEGEN: Generating message contract since the operation has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISupercatch/GetCaptcha", ReplyAction="http://tempuri.org/ISupercatch/GetCaptchaResponse")]
        WebServices.CaptchaSer.GetCaptchaResponse GetCaptcha(WebServices.CaptchaSer.GetCaptchaRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISupercatch/GetCaptcha", ReplyAction="http://tempuri.org/ISupercatch/GetCaptchaResponse")]
        System.Threading.Tasks.Task<WebServices.CaptchaSer.GetCaptchaResponse> GetCaptchaAsync(WebServices.CaptchaSer.GetCaptchaRequest request);
    }
}

namespace WebServices.CarteraClientesCorp {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="CarteraClientesCorp.IWSCartera")]
    public interface IWSCartera {
        
        // CODEGEN: Generating message contract since the wrapper name (CarteraSCL) of message CarteraSCL does not match the default value (CarteraSCL2)
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IWSCartera/CarteraSCL", ReplyAction="http://tempuri.org/IWSCartera/CarteraSCLResponse")]
        CarteraSCLResponse CarteraSCL(CarteraSCLRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IWSCartera/CarteraSCL", ReplyAction="http://tempuri.org/IWSCartera/CarteraSCLResponse")]
        System.Threading.Tasks.Task<CarteraSCLResponse> CarteraSCLAsync(CarteraSCLRequest request);
        
        // CODEGEN: Generating message contract since the wrapper name (CarteraDavox) of message CarteraDavox does not match the default value (CarteraDavox2)
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IWSCartera/CarteraDavox", ReplyAction="http://tempuri.org/IWSCartera/CarteraDavoxResponse")]
        CarteraDavoxResponse CarteraDavox(CarteraDavoxRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IWSCartera/CarteraDavox", ReplyAction="http://tempuri.org/IWSCartera/CarteraDavoxResponse")]
        System.Threading.Tasks.Task<CarteraDavoxResponse> CarteraDavoxAsync(CarteraDavoxRequest request);
        
        // CODEGEN: Generating message contract since the wrapper name (CarteraAtis) of message CarteraAtis does not match the default value (CarteraAtis2)
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IWSCartera/CarteraAtis", ReplyAction="http://tempuri.org/IWSCartera/CarteraAtisResponse")]
        CarteraAtisResponse CarteraAtis(CarteraAtisRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IWSCartera/CarteraAtis", ReplyAction="http://tempuri.org/IWSCartera/CarteraAtisResponse")]
        System.Threading.Tasks.Task<CarteraAtisResponse> CarteraAtisAsync(CarteraAtisRequest request);
    }
}

#pragma warning restore 1591

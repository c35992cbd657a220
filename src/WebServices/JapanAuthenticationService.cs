/*
 * Client proxy for a SOAP RPC authentication service, built on SoapHttpClientProtocol. Each
 * operation has a blocking method plus a Begin/End pair for the asynchronous pattern. The blocking
 * and Begin methods pass their arguments, in parameter order, to Invoke or BeginInvoke under an
 * operation name. The framework serializes that array as an RPC request, sends it to Url and
 * returns the response parts in an object array whose slot 0 holds the return value, which each
 * method casts to its declared type. The overloads of getToken and of renewToken are told apart by
 * MessageName.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;
using System.Net.Cache;

namespace WebServices
{
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name = "authenticationSoapBinding", Namespace = "http://gisondemand.jp/authentication")]
    public partial class JapanAuthenticationService : System.Web.Services.Protocols.SoapHttpClientProtocol
    {
        /// <summary>
        /// The endpoint is set only at construction. Assign Url afterwards to target another one,
        /// since every call reads the current Url.
        /// </summary>
        public JapanAuthenticationService()
        {
            this.Url = "https://gisondemand.jp/godserver/services/authentication";
        }

        /// <summary>
        /// The return attribute names getTokenReturn as the response element that holds the value.
        /// The empty first argument of SoapRpcMethod gives the call an empty SOAPAction.
        /// </summary>
        [return: System.Xml.Serialization.SoapElementAttribute("getTokenReturn")]
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace = "http://gisondemand.jp/authentication", ResponseNamespace = "http://gisondemand.jp/authentication")]
        public string getToken(string in0, string in1, int in2)
        {
            // The RPC request is built positionally from this array, so the elements must stay in
            // the order of the method's parameters.
            object[] results = this.Invoke("getToken", new object[] {
            in0,
            in1,
            in2});
            // Slot 0 is the return value. The cast throws if the response carries a value of
            // another type.
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// Starts the same three-argument call without blocking. The callback runs when the call
        /// completes, and asyncState comes back through the IAsyncResult.
        /// </summary>
        public System.IAsyncResult BegingetToken(string in0, string in1, int in2, System.AsyncCallback callback, object asyncState)
        {
            return this.BeginInvoke("getToken", new object[] {
            in0,
            in1,
            in2}, callback, asyncState);
        }

        /// <summary>
        /// Takes the IAsyncResult from BegingetToken and waits if the call has not finished. Any
        /// SOAP fault or transport error from the call is thrown here rather than in BegingetToken.
        /// </summary>
        public string EndgetToken(System.IAsyncResult asyncResult)
        {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }

        /// <summary>
        /// MessageName gives this two-argument overload its own operation key, getToken1, which
        /// Invoke and BeginInvoke name below. Without it, both getToken overloads would collide
        /// under one key.
        /// </summary>
        [return: System.Xml.Serialization.SoapElementAttribute("getTokenReturn")]
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace = "http://gisondemand.jp/authentication", ResponseNamespace = "http://gisondemand.jp/authentication")]
        [System.Web.Services.WebMethodAttribute(MessageName = "getToken1")]
        public string getToken(string in0, string in1)
        {
            object[] results = this.Invoke("getToken1", new object[] {
            in0,
            in1});
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// The name is BegingetToken1 rather than an overload, which keeps each overload's async
        /// pair distinct. It must be paired with EndgetToken1, not EndgetToken.
        /// </summary>
        public System.IAsyncResult BegingetToken1(string in0, string in1, System.AsyncCallback callback, object asyncState)
        {
            return this.BeginInvoke("getToken1", new object[] {
            in0,
            in1}, callback, asyncState);
        }
        
        public string EndgetToken1(System.IAsyncResult asyncResult)
        {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        [return: System.Xml.Serialization.SoapElementAttribute("isTokenValidReturn")]
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace = "http://gisondemand.jp/authentication", ResponseNamespace = "http://gisondemand.jp/authentication")]
        public bool isTokenValid(string in0)
        {
            object[] results = this.Invoke("isTokenValid", new object[] {
            in0});
            // The value is unboxed to bool, so a missing or non-bool return ends in an exception
            // rather than false.
            return ((bool)(results[0]));
        }
        
        public System.IAsyncResult BeginisTokenValid(string in0, System.AsyncCallback callback, object asyncState)
        {
            return this.BeginInvoke("isTokenValid", new object[] {
            in0}, callback, asyncState);
        }
        
        public bool EndisTokenValid(System.IAsyncResult asyncResult)
        {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        /// <summary>
        /// This has the same shape as isTokenValid but sends two string parts, in order.
        /// </summary>
        [return: System.Xml.Serialization.SoapElementAttribute("existUserReturn")]
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace = "http://gisondemand.jp/authentication", ResponseNamespace = "http://gisondemand.jp/authentication")]
        public bool existUser(string in0, string in1)
        {
            object[] results = this.Invoke("existUser", new object[] {
            in0,
            in1});
            return ((bool)(results[0]));
        }
        
        public System.IAsyncResult BeginexistUser(string in0, string in1, System.AsyncCallback callback, object asyncState)
        {
            return this.BeginInvoke("existUser", new object[] {
            in0,
            in1}, callback, asyncState);
        }

        public bool EndexistUser(System.IAsyncResult asyncResult)
        {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }

        [return: System.Xml.Serialization.SoapElementAttribute("getRemainTimeSecReturn")]
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace = "http://gisondemand.jp/authentication", ResponseNamespace = "http://gisondemand.jp/authentication")]
        public int getRemainTimeSec(string in0)
        {
            object[] results = this.Invoke("getRemainTimeSec", new object[] {
            in0});
            // The result is unboxed to int exactly as received; no conversion happens here.
            return ((int)(results[0]));
        }
        
        public System.IAsyncResult BegingetRemainTimeSec(string in0, System.AsyncCallback callback, object asyncState)
        {
            return this.BeginInvoke("getRemainTimeSec", new object[] {
            in0}, callback, asyncState);
        }
        
        public int EndgetRemainTimeSec(System.IAsyncResult asyncResult)
        {
            object[] results = this.EndInvoke(asyncResult);
            return ((int)(results[0]));
        }
        
        [return: System.Xml.Serialization.SoapElementAttribute("renewTokenReturn")]
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace = "http://gisondemand.jp/authentication", ResponseNamespace = "http://gisondemand.jp/authentication")]
        public string renewToken(string in0, int in1)
        {
            object[] results = this.Invoke("renewToken", new object[] {
            in0,
            in1});
            return ((string)(results[0]));
        }
        
        public System.IAsyncResult BeginrenewToken(string in0, int in1, System.AsyncCallback callback, object asyncState)
        {
            return this.BeginInvoke("renewToken", new object[] {
            in0,
            in1}, callback, asyncState);
        }
        
        public string EndrenewToken(System.IAsyncResult asyncResult)
        {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// This overload reads the same renewTokenReturn response element as the two-argument
        /// renewToken, but it runs under its own operation key, renewToken1, set by MessageName.
        /// </summary>
        [return: System.Xml.Serialization.SoapElementAttribute("renewTokenReturn")]
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace = "http://gisondemand.jp/authentication", ResponseNamespace = "http://gisondemand.jp/authentication")]
        [System.Web.Services.WebMethodAttribute(MessageName = "renewToken1")]
        public string renewToken(string in0)
        {
            // The request holds a single part; nothing here supplies the int that the other
            // renewToken overload sends.
            object[] results = this.Invoke("renewToken1", new object[] {
            in0});
            return ((string)(results[0]));
        }
        
        public System.IAsyncResult BeginrenewToken1(string in0, System.AsyncCallback callback, object asyncState)
        {
            return this.BeginInvoke("renewToken1", new object[] {
            in0}, callback, asyncState);
        }
        
        public string EndrenewToken1(System.IAsyncResult asyncResult)
        {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        [return: System.Xml.Serialization.SoapElementAttribute("getVersionReturn")]
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace = "http://gisondemand.jp/authentication", ResponseNamespace = "http://gisondemand.jp/authentication")]
        public string getVersion()
        {
            // The operation takes no parameters, so an empty array is passed rather than null.
            object[] results = this.Invoke("getVersion", new object[0]);
            return ((string)(results[0]));
        }
        
        public System.IAsyncResult BegingetVersion(System.AsyncCallback callback, object asyncState)
        {
            return this.BeginInvoke("getVersion", new object[0], callback, asyncState);
        }

        /// <summary>
        /// This pairs only with BegingetVersion; the IAsyncResult identifies which pending call to
        /// finish.
        /// </summary>
        public string EndgetVersion(System.IAsyncResult asyncResult)
        {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
    }
}

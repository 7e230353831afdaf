namespace MyBuilder.RUI.ServiceFreemium {
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    public class ProfilPortTypeClient : System.ServiceModel.ClientBase<ProfilPortType>, ProfilPortType {
        
        public ProfilPortTypeClient() : 
                base(ProfilPortTypeClient.GetDefaultBinding(), ProfilPortTypeClient.GetDefaultEndpointAddress()) {
            this.Endpoint.Name = EndpointConfiguration.ProfilPort.ToString();
        }
        
        public ProfilPortTypeClient(EndpointConfiguration endpointConfiguration) : 
                base(ProfilPortTypeClient.GetBindingForEndpoint(endpointConfiguration), ProfilPortTypeClient.GetEndpointAddress(endpointConfiguration)) {
            this.Endpoint.Name = endpointConfiguration.ToString();
        }
        
        public ProfilPortTypeClient(EndpointConfiguration endpointConfiguration, string remoteAddress) : 
                base(ProfilPortTypeClient.GetBindingForEndpoint(endpointConfiguration), new System.ServiceModel.EndpointAddress(remoteAddress)) {
            this.Endpoint.Name = endpointConfiguration.ToString();
        }
        
        public ProfilPortTypeClient(EndpointConfiguration endpointConfiguration, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(ProfilPortTypeClient.GetBindingForEndpoint(endpointConfiguration), remoteAddress) {
            this.Endpoint.Name = endpointConfiguration.ToString();
        }
        
        public ProfilPortTypeClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<HelloWorldResponse> ProfilPortType.HelloWorldAsync(HelloWorldRequest request)
        {
            return base.Channel.HelloWorldAsync(request);
        }
        
        public System.Threading.Tasks.Task<HelloWorldResponse> HelloWorldAsync(string nom, string prenom) {
            HelloWorldRequest inValue = new HelloWorldRequest();
            inValue.nom = nom;
            inValue.prenom = prenom;
            return ((ProfilPortType)(this)).HelloWorldAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<FreemiumVerifyMailResponse> ProfilPortType.FreemiumVerifyMailAsync(FreemiumVerifyMailRequest request)
        {
            return base.Channel.FreemiumVerifyMailAsync(request);
        }
        
        public System.Threading.Tasks.Task<FreemiumVerifyMailResponse> FreemiumVerifyMailAsync(string params_crypt, string version) {
            FreemiumVerifyMailRequest inValue = new FreemiumVerifyMailRequest();
            inValue.params_crypt = params_crypt;
            inValue.version = version;
            return ((ProfilPortType)(this)).FreemiumVerifyMailAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<FreemiumValidCodeResponse> ProfilPortType.FreemiumValidCodeAsync(FreemiumValidCodeRequest request)
        {
            return base.Channel.FreemiumValidCodeAsync(request);
        }
        
        public System.Threading.Tasks.Task<FreemiumValidCodeResponse> FreemiumValidCodeAsync(string params_crypt, string version) {
            FreemiumValidCodeRequest inValue = new FreemiumValidCodeRequest();
            inValue.params_crypt = params_crypt;
            inValue.version = version;
            return ((ProfilPortType)(this)).FreemiumValidCodeAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<FreemiumTrackingResponse> ProfilPortType.FreemiumTrackingAsync(FreemiumTrackingRequest request)
        {
            return base.Channel.FreemiumTrackingAsync(request);
        }
        
        public System.Threading.Tasks.Task<FreemiumTrackingResponse> FreemiumTrackingAsync(string params_crypt, string version) {
            FreemiumTrackingRequest inValue = new FreemiumTrackingRequest();
            inValue.params_crypt = params_crypt;
            inValue.version = version;
            return ((ProfilPortType)(this)).FreemiumTrackingAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<GetDistributorNameByIdResponse> ProfilPortType.GetDistributorNameByIdAsync(GetDistributorNameByIdRequest request)
        {
            return base.Channel.GetDistributorNameByIdAsync(request);
        }
        
        public System.Threading.Tasks.Task<GetDistributorNameByIdResponse> GetDistributorNameByIdAsync(string params_crypt, string version) {
            GetDistributorNameByIdRequest inValue = new GetDistributorNameByIdRequest();
            inValue.params_crypt = params_crypt;
            inValue.version = version;
            return ((ProfilPortType)(this)).GetDistributorNameByIdAsync(inValue);
        }
        
        /// <summary>
        /// Méthode d'assistance basée sur le modèle asynchrone pour invoquer l'opération OpenAsync.
        /// </summary>
        public virtual System.Threading.Tasks.Task OpenAsync() {
            return System.Threading.Tasks.Task.Factory.FromAsync(((System.ServiceModel.ICommunicationObject)(this)).BeginOpen(null, null), new System.Action<System.IAsyncResult>(((System.ServiceModel.ICommunicationObject)(this)).EndOpen));
        }
        
        private static System.ServiceModel.Channels.Binding GetBindingForEndpoint(EndpointConfiguration endpointConfiguration) {
            if ((endpointConfiguration == EndpointConfiguration.ProfilPort)) {
                System.ServiceModel.BasicHttpBinding result = new System.ServiceModel.BasicHttpBinding();
                result.MaxBufferSize = int.MaxValue;
                result.ReaderQuotas = System.Xml.XmlDictionaryReaderQuotas.Max;
                result.MaxReceivedMessageSize = 2147483647;
                result.AllowCookies = true;
                result.Security.Mode = System.ServiceModel.BasicHttpSecurityMode.Transport;
                return result;
            }
            throw new System.InvalidOperationException(string.Format(ResourceStrings.GetString(-1113804256), endpointConfiguration));
        }
        
        private static System.ServiceModel.EndpointAddress GetEndpointAddress(EndpointConfiguration endpointConfiguration) {
            if ((endpointConfiguration == EndpointConfiguration.ProfilPort)) {
                return new System.ServiceModel.EndpointAddress(ResourceStrings.GetString(-1113804197));
            }
            throw new System.InvalidOperationException(string.Format(ResourceStrings.GetString(-1113804256), endpointConfiguration));
        }
        
        private static System.ServiceModel.Channels.Binding GetDefaultBinding() {
            return ProfilPortTypeClient.GetBindingForEndpoint(EndpointConfiguration.ProfilPort);
        }
        
        private static System.ServiceModel.EndpointAddress GetDefaultEndpointAddress() {
            return ProfilPortTypeClient.GetEndpointAddress(EndpointConfiguration.ProfilPort);
        }
        
        public enum EndpointConfiguration {
            
            ProfilPort,
        }
    }
}

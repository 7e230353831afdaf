namespace ServiceSerialisation {
    using System;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.3")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="HelloWorld", WrapperNamespace="https://serial.licensing.example/", IsWrapped=true)]
    public class HelloWorldRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=0)]
        public string nom;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=1)]
        public string prenom;
        
        public HelloWorldRequest() {
        }
        
        public HelloWorldRequest(string nom, string prenom) {
            this.nom = nom;
            this.prenom = prenom;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.3")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="HelloWorldResponse", WrapperNamespace="https://serial.licensing.example/", IsWrapped=true)]
    public class HelloWorldResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=0)]
        public string @return;
        
        public HelloWorldResponse() {
        }
        
        public HelloWorldResponse(string @return) {
            this.@return = @return;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.3")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetAccountInfo", WrapperNamespace="https://serial.licensing.example/", IsWrapped=true)]
    public class GetAccountInfoRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=0)]
        public string params_crypt;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=1)]
        public string version;
        
        public GetAccountInfoRequest() {
        }
        
        public GetAccountInfoRequest(string params_crypt, string version) {
            this.params_crypt = params_crypt;
            this.version = version;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.3")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetAccountInfoResponse", WrapperNamespace="https://serial.licensing.example/", IsWrapped=true)]
    public class GetAccountInfoResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=0)]
        public string @return;
        
        public GetAccountInfoResponse() {
        }
        
        public GetAccountInfoResponse(string @return) {
            this.@return = @return;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.3")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateLicenseVersion", WrapperNamespace="https://serial.licensing.example/", IsWrapped=true)]
    public class UpdateLicenseVersionRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=0)]
        public string params_crypt;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=1)]
        public string version;
        
        public UpdateLicenseVersionRequest() {
        }
        
        public UpdateLicenseVersionRequest(string params_crypt, string version) {
            this.params_crypt = params_crypt;
            this.version = version;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.3")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="UpdateLicenseVersionResponse", WrapperNamespace="https://serial.licensing.example/", IsWrapped=true)]
    public class UpdateLicenseVersionResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=0)]
        public string @return;
        
        public UpdateLicenseVersionResponse() {
        }
        
        public UpdateLicenseVersionResponse(string @return) {
            this.@return = @return;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.3")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetLocativeEndRentDate", WrapperNamespace="https://serial.licensing.example/", IsWrapped=true)]
    public class GetLocativeEndRentDateRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=0)]
        public string params_crypt;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=1)]
        public string version;
        
        public GetLocativeEndRentDateRequest() {
        }
        
        public GetLocativeEndRentDateRequest(string params_crypt, string version) {
            this.params_crypt = params_crypt;
            this.version = version;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.3")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetLocativeEndRentDateResponse", WrapperNamespace="https://serial.licensing.example/", IsWrapped=true)]
    public class GetLocativeEndRentDateResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=0)]
        public string @return;
        
        public GetLocativeEndRentDateResponse() {
        }
        
        public GetLocativeEndRentDateResponse(string @return) {
            this.@return = @return;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.3")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="PreActivateLocativeLicense", WrapperNamespace="https://serial.licensing.example/", IsWrapped=true)]
    public class PreActivateLocativeLicenseRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=0)]
        public string params_crypt;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=1)]
        public string version;
        
        public PreActivateLocativeLicenseRequest() {
        }
        
        public PreActivateLocativeLicenseRequest(string params_crypt, string version) {
            this.params_crypt = params_crypt;
            this.version = version;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.3")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="PreActivateLocativeLicenseResponse", WrapperNamespace="https://serial.licensing.example/", IsWrapped=true)]
    public class PreActivateLocativeLicenseResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=0)]
        public string @return;
        
        public PreActivateLocativeLicenseResponse() {
        }
        
        public PreActivateLocativeLicenseResponse(string @return) {
            this.@return = @return;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.3")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="VerifProductKey", WrapperNamespace="https://serial.licensing.example/", IsWrapped=true)]
    public class VerifProductKeyRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=0)]
        public string params_crypt;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=1)]
        public string version;
        
        public VerifProductKeyRequest() {
        }
        
        public VerifProductKeyRequest(string params_crypt, string version) {
            this.params_crypt = params_crypt;
            this.version = version;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.3")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="VerifProductKeyResponse", WrapperNamespace="https://serial.licensing.example/", IsWrapped=true)]
    public class VerifProductKeyResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=0)]
        public string @return;
        
        public VerifProductKeyResponse() {
        }
        
        public VerifProductKeyResponse(string @return) {
            this.@return = @return;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.3")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetCountLicenses", WrapperNamespace="https://serial.licensing.example/", IsWrapped=true)]
    public class GetCountLicensesRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=0)]
        public string params_crypt;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=1)]
        public string version;
        
        public GetCountLicensesRequest() {
        }
        
        public GetCountLicensesRequest(string params_crypt, string version) {
            this.params_crypt = params_crypt;
            this.version = version;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.3")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetCountLicensesResponse", WrapperNamespace="https://serial.licensing.example/", IsWrapped=true)]
    public class GetCountLicensesResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=0)]
        public string @return;
        
        public GetCountLicensesResponse() {
        }
        
        public GetCountLicensesResponse(string @return) {
            this.@return = @return;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.3")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetAccountAndLicensesInfo", WrapperNamespace="https://serial.licensing.example/", IsWrapped=true)]
    public class GetAccountAndLicensesInfoRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=0)]
        public string params_crypt;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=1)]
        public string version;
        
        public GetAccountAndLicensesInfoRequest() {
        }
        
        public GetAccountAndLicensesInfoRequest(string params_crypt, string version) {
            this.params_crypt = params_crypt;
            this.version = version;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.3")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetAccountAndLicensesInfoResponse", WrapperNamespace="https://serial.licensing.example/", IsWrapped=true)]
    public class GetAccountAndLicensesInfoResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=0)]
        public string @return;
        
        public GetAccountAndLicensesInfoResponse() {
        }
        
        public GetAccountAndLicensesInfoResponse(string @return) {
            this.@return = @return;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.3")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="ProcessLicenses", WrapperNamespace="https://serial.licensing.example/", IsWrapped=true)]
    public class ProcessLicensesRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=0)]
        public string params_crypt;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=1)]
        public string version;
        
        public ProcessLicensesRequest() {
        }
        
        public ProcessLicensesRequest(string params_crypt, string version) {
            this.params_crypt = params_crypt;
            this.version = version;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.3")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="ProcessLicensesResponse", WrapperNamespace="https://serial.licensing.example/", IsWrapped=true)]
    public class ProcessLicensesResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=0)]
        public string @return;
        
        public ProcessLicensesResponse() {
        }
        
        public ProcessLicensesResponse(string @return) {
            this.@return = @return;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.3")]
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
        
        public HelloWorldResponse HelloWorld(HelloWorldRequest request) {
            return base.Channel.HelloWorld(request);
        }
        
        public System.Threading.Tasks.Task<HelloWorldResponse> HelloWorldAsync(HelloWorldRequest request) {
            return base.Channel.HelloWorldAsync(request);
        }
        
        public GetAccountInfoResponse GetAccountInfo(GetAccountInfoRequest request) {
            return base.Channel.GetAccountInfo(request);
        }
        
        public System.Threading.Tasks.Task<GetAccountInfoResponse> GetAccountInfoAsync(GetAccountInfoRequest request) {
            return base.Channel.GetAccountInfoAsync(request);
        }
        
        public ActivateLicenseResponse ActivateLicense(ActivateLicenseRequest request) {
            return base.Channel.ActivateLicense(request);
        }
        
        public System.Threading.Tasks.Task<ActivateLicenseResponse> ActivateLicenseAsync(ActivateLicenseRequest request) {
            return base.Channel.ActivateLicenseAsync(request);
        }
        
        public DeactivateLicenseResponse DeactivateLicense(DeactivateLicenseRequest request) {
            return base.Channel.DeactivateLicense(request);
        }
        
        public System.Threading.Tasks.Task<DeactivateLicenseResponse> DeactivateLicenseAsync(DeactivateLicenseRequest request) {
            return base.Channel.DeactivateLicenseAsync(request);
        }
        
        public UpdateLicenseVersionResponse UpdateLicenseVersion(UpdateLicenseVersionRequest request) {
            return base.Channel.UpdateLicenseVersion(request);
        }
        
        public System.Threading.Tasks.Task<UpdateLicenseVersionResponse> UpdateLicenseVersionAsync(UpdateLicenseVersionRequest request) {
            return base.Channel.UpdateLicenseVersionAsync(request);
        }
        
        public GetLocativeEndRentDateResponse GetLocativeEndRentDate(GetLocativeEndRentDateRequest request) {
            return base.Channel.GetLocativeEndRentDate(request);
        }
        
        public System.Threading.Tasks.Task<GetLocativeEndRentDateResponse> GetLocativeEndRentDateAsync(GetLocativeEndRentDateRequest request) {
            return base.Channel.GetLocativeEndRentDateAsync(request);
        }
        
        public PreActivateLocativeLicenseResponse PreActivateLocativeLicense(PreActivateLocativeLicenseRequest request) {
            return base.Channel.PreActivateLocativeLicense(request);
        }
        
        public System.Threading.Tasks.Task<PreActivateLocativeLicenseResponse> PreActivateLocativeLicenseAsync(PreActivateLocativeLicenseRequest request) {
            return base.Channel.PreActivateLocativeLicenseAsync(request);
        }
        
        public ActivateConnectorResponse ActivateConnector(ActivateConnectorRequest request) {
            return base.Channel.ActivateConnector(request);
        }
        
        public System.Threading.Tasks.Task<ActivateConnectorResponse> ActivateConnectorAsync(ActivateConnectorRequest request) {
            return base.Channel.ActivateConnectorAsync(request);
        }
        
        public DeactivateConnectorResponse DeactivateConnector(DeactivateConnectorRequest request) {
            return base.Channel.DeactivateConnector(request);
        }
        
        public System.Threading.Tasks.Task<DeactivateConnectorResponse> DeactivateConnectorAsync(DeactivateConnectorRequest request) {
            return base.Channel.DeactivateConnectorAsync(request);
        }
        
        public VerifProductKeyResponse VerifProductKey(VerifProductKeyRequest request) {
            return base.Channel.VerifProductKey(request);
        }
        
        public System.Threading.Tasks.Task<VerifProductKeyResponse> VerifProductKeyAsync(VerifProductKeyRequest request) {
            return base.Channel.VerifProductKeyAsync(request);
        }
        
        public GetCountLicensesResponse GetCountLicenses(GetCountLicensesRequest request) {
            return base.Channel.GetCountLicenses(request);
        }
        
        public System.Threading.Tasks.Task<GetCountLicensesResponse> GetCountLicensesAsync(GetCountLicensesRequest request) {
            return base.Channel.GetCountLicensesAsync(request);
        }
        
        public GetAccountAndLicensesInfoResponse GetAccountAndLicensesInfo(GetAccountAndLicensesInfoRequest request) {
            return base.Channel.GetAccountAndLicensesInfo(request);
        }
        
        public System.Threading.Tasks.Task<GetAccountAndLicensesInfoResponse> GetAccountAndLicensesInfoAsync(GetAccountAndLicensesInfoRequest request) {
            return base.Channel.GetAccountAndLicensesInfoAsync(request);
        }
        
        public ProcessLicensesResponse ProcessLicenses(ProcessLicensesRequest request) {
            return base.Channel.ProcessLicenses(request);
        }
        
        public System.Threading.Tasks.Task<ProcessLicensesResponse> ProcessLicensesAsync(ProcessLicensesRequest request) {
            return base.Channel.ProcessLicensesAsync(request);
        }

        public CheckConnectorExportResponse CheckConnectorExport(CheckConnectorExportRequest request) {
            return base.Channel.CheckConnectorExport(request);
        }

        public System.Threading.Tasks.Task<CheckConnectorExportResponse> CheckConnectorExportAsync(CheckConnectorExportRequest request) {
            return base.Channel.CheckConnectorExportAsync(request);
        }

        public virtual System.Threading.Tasks.Task OpenAsync() {
            return System.Threading.Tasks.Task.Factory.FromAsync(((System.ServiceModel.ICommunicationObject)(this)).BeginOpen(null, null), new System.Action<System.IAsyncResult>(((System.ServiceModel.ICommunicationObject)(this)).EndOpen));
        }
        
        public virtual System.Threading.Tasks.Task CloseAsync() {
            return System.Threading.Tasks.Task.Factory.FromAsync(((System.ServiceModel.ICommunicationObject)(this)).BeginClose(null, null), new System.Action<System.IAsyncResult>(((System.ServiceModel.ICommunicationObject)(this)).EndClose));
        }
        
        private static System.ServiceModel.Channels.Binding GetBindingForEndpoint(EndpointConfiguration endpointConfiguration) {
            if ((endpointConfiguration == EndpointConfiguration.ProfilPort)) {
                System.ServiceModel.BasicHttpBinding result = new System.ServiceModel.BasicHttpBinding();
                result.MaxBufferSize = int.MaxValue;
                result.ReaderQuotas = System.Xml.XmlDictionaryReaderQuotas.Max;
                result.MaxReceivedMessageSize = 2147483647;
                result.AllowCookies = true;
                return result;
            }
            throw new System.InvalidOperationException(string.Format(StringTable.uc(116318137), endpointConfiguration));
        }
        
        private static System.ServiceModel.EndpointAddress GetEndpointAddress(EndpointConfiguration endpointConfiguration) {
            if ((endpointConfiguration == EndpointConfiguration.ProfilPort)) {
                return new System.ServiceModel.EndpointAddress(StringTable.uc(116297702));
            }
            throw new System.InvalidOperationException(string.Format(StringTable.uc(116318137), endpointConfiguration));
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

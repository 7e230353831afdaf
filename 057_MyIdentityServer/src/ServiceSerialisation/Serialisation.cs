using MyIdentity.BI.DTO;
using System.Security.Cryptography;
using System.ServiceModel;

namespace ServiceSerialisation
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.3")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName = "CheckConnectorExport", WrapperNamespace = "https://serial.licensing.example/", IsWrapped = true)]
    public partial class CheckConnectorExportRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = "", Order = 0)]
        public string? params_crypt;

        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = "", Order = 1)]
        public string? version;

        public CheckConnectorExportRequest()
        {
        }

        public CheckConnectorExportRequest(string params_crypt, string version)
        {
            this.params_crypt = params_crypt;
            this.version = version;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.3")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName = "CheckConnectorExportResponse", WrapperNamespace = "https://serial.licensing.example/", IsWrapped = true)]
    public partial class CheckConnectorExportResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = "", Order = 0)]
        public string? @return;

        public CheckConnectorExportResponse()
        {
        }

        public CheckConnectorExportResponse(string @return)
        {
            this.@return = @return;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.3")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName = "ActivateLicense", WrapperNamespace = "https://serial.licensing.example/", IsWrapped = true)]
    public partial class ActivateLicenseRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = "", Order = 0)]
        public string? params_crypt;

        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = "", Order = 1)]
        public string? version;

        public ActivateLicenseRequest()
        {
        }

        public ActivateLicenseRequest(string params_crypt, string version)
        {
            this.params_crypt = params_crypt;
            this.version = version;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.3")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName = "ActivateLicenseResponse", WrapperNamespace = "https://serial.licensing.example/", IsWrapped = true)]
    public partial class ActivateLicenseResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = "", Order = 0)]
        public string? @return;

        public ActivateLicenseResponse()
        {
        }

        public ActivateLicenseResponse(string @return)
        {
            this.@return = @return;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.3")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName = "ActivateConnector", WrapperNamespace = "https://serial.licensing.example/", IsWrapped = true)]
    public partial class ActivateConnectorRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = "", Order = 0)]
        public string? params_crypt;

        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = "", Order = 1)]
        public string? version;

        public ActivateConnectorRequest()
        {
        }

        public ActivateConnectorRequest(string params_crypt, string version)
        {
            this.params_crypt = params_crypt;
            this.version = version;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.3")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName = "ActivateConnectorResponse", WrapperNamespace = "https://serial.licensing.example/", IsWrapped = true)]
    public partial class ActivateConnectorResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = "", Order = 0)]
        public string? @return;

        public ActivateConnectorResponse()
        {
        }

        public ActivateConnectorResponse(string @return)
        {
            this.@return = @return;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.3")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName = "DeactivateLicense", WrapperNamespace = "https://serial.licensing.example/", IsWrapped = true)]
    public partial class DeactivateLicenseRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = "", Order = 0)]
        public string? params_crypt;

        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = "", Order = 1)]
        public string? version;

        public DeactivateLicenseRequest()
        {
        }

        public DeactivateLicenseRequest(string params_crypt, string version)
        {
            this.params_crypt = params_crypt;
            this.version = version;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.3")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName = "DeactivateLicenseResponse", WrapperNamespace = "https://serial.licensing.example/", IsWrapped = true)]
    public partial class DeactivateLicenseResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = "", Order = 0)]
        public string? @return;

        public DeactivateLicenseResponse()
        {
        }

        public DeactivateLicenseResponse(string @return)
        {
            this.@return = @return;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.3")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName = "DeactivateConnector", WrapperNamespace = "https://serial.licensing.example/", IsWrapped = true)]
    public partial class DeactivateConnectorRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = "", Order = 0)]
        public string? params_crypt;

        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = "", Order = 1)]
        public string? version;

        public DeactivateConnectorRequest()
        {
        }

        public DeactivateConnectorRequest(string params_crypt, string version)
        {
            this.params_crypt = params_crypt;
            this.version = version;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.3")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName = "DeactivateConnectorResponse", WrapperNamespace = "https://serial.licensing.example/", IsWrapped = true)]
    public partial class DeactivateConnectorResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = "", Order = 0)]
        public string? @return;

        public DeactivateConnectorResponse()
        {
        }

        public DeactivateConnectorResponse(string @return)
        {
            this.@return = @return;
        }
    }
}

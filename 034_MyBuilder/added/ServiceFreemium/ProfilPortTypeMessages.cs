// The message contracts of the freemium profile service (ProfilPortType): each request wraps its
// call's parameters, each response the single value the service returns.
namespace MyBuilder.RUI.ServiceFreemium
{
    [System.ServiceModel.MessageContractAttribute(WrapperName = "HelloWorld", WrapperNamespace = "https://profil.example/webservice/", IsWrapped = true)]
    public class HelloWorldRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = "", Order = 0)]
        public string nom;

        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = "", Order = 1)]
        public string prenom;
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName = "HelloWorldResponse", WrapperNamespace = "https://profil.example/webservice/", IsWrapped = true)]
    public class HelloWorldResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = "", Order = 0)]
        public string @return;
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName = "FreemiumVerifyMail", WrapperNamespace = "https://profil.example/webservice/", IsWrapped = true)]
    public class FreemiumVerifyMailRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = "", Order = 0)]
        public string params_crypt;

        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = "", Order = 1)]
        public string version;
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName = "FreemiumVerifyMailResponse", WrapperNamespace = "https://profil.example/webservice/", IsWrapped = true)]
    public class FreemiumVerifyMailResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = "", Order = 0)]
        public string @return;
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName = "FreemiumValidCode", WrapperNamespace = "https://profil.example/webservice/", IsWrapped = true)]
    public class FreemiumValidCodeRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = "", Order = 0)]
        public string params_crypt;

        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = "", Order = 1)]
        public string version;
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName = "FreemiumValidCodeResponse", WrapperNamespace = "https://profil.example/webservice/", IsWrapped = true)]
    public class FreemiumValidCodeResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = "", Order = 0)]
        public string @return;
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName = "FreemiumTracking", WrapperNamespace = "https://profil.example/webservice/", IsWrapped = true)]
    public class FreemiumTrackingRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = "", Order = 0)]
        public string params_crypt;

        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = "", Order = 1)]
        public string version;
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName = "FreemiumTrackingResponse", WrapperNamespace = "https://profil.example/webservice/", IsWrapped = true)]
    public class FreemiumTrackingResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = "", Order = 0)]
        public string @return;
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName = "GetDistributorNameById", WrapperNamespace = "https://profil.example/webservice/", IsWrapped = true)]
    public class GetDistributorNameByIdRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = "", Order = 0)]
        public string params_crypt;

        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = "", Order = 1)]
        public string version;
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName = "GetDistributorNameByIdResponse", WrapperNamespace = "https://profil.example/webservice/", IsWrapped = true)]
    public class GetDistributorNameByIdResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = "", Order = 0)]
        public string @return;
    }
}

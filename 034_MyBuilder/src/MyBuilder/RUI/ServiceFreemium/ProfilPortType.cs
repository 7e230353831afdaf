namespace MyBuilder.RUI.ServiceFreemium
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="https://profil.example/webservice/", ConfigurationName="MyBuilder.RUI.ServiceFreemium.ProfilPortType")]
    public interface ProfilPortType
    {
        
        [System.ServiceModel.OperationContractAttribute(Action="https://profil.example/webservice/freemium.php/HelloWorld", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(Style=System.ServiceModel.OperationFormatStyle.Rpc, SupportFaults=true, Use=System.ServiceModel.OperationFormatUse.Encoded)]
        System.Threading.Tasks.Task<MyBuilder.RUI.ServiceFreemium.HelloWorldResponse> HelloWorldAsync(MyBuilder.RUI.ServiceFreemium.HelloWorldRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://profil.example/webservice/freemium.php/FreemiumVerifyMail", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(Style=System.ServiceModel.OperationFormatStyle.Rpc, SupportFaults=true, Use=System.ServiceModel.OperationFormatUse.Encoded)]
        System.Threading.Tasks.Task<MyBuilder.RUI.ServiceFreemium.FreemiumVerifyMailResponse> FreemiumVerifyMailAsync(MyBuilder.RUI.ServiceFreemium.FreemiumVerifyMailRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://profil.example/webservice/freemium.php/FreemiumValidCode", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(Style=System.ServiceModel.OperationFormatStyle.Rpc, SupportFaults=true, Use=System.ServiceModel.OperationFormatUse.Encoded)]
        System.Threading.Tasks.Task<MyBuilder.RUI.ServiceFreemium.FreemiumValidCodeResponse> FreemiumValidCodeAsync(MyBuilder.RUI.ServiceFreemium.FreemiumValidCodeRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://profil.example/webservice/freemium.php/FreemiumTracking", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(Style=System.ServiceModel.OperationFormatStyle.Rpc, SupportFaults=true, Use=System.ServiceModel.OperationFormatUse.Encoded)]
        System.Threading.Tasks.Task<MyBuilder.RUI.ServiceFreemium.FreemiumTrackingResponse> FreemiumTrackingAsync(MyBuilder.RUI.ServiceFreemium.FreemiumTrackingRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://profil.example/webservice/freemium.php/GetDistributorNameById", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(Style=System.ServiceModel.OperationFormatStyle.Rpc, SupportFaults=true, Use=System.ServiceModel.OperationFormatUse.Encoded)]
        System.Threading.Tasks.Task<MyBuilder.RUI.ServiceFreemium.GetDistributorNameByIdResponse> GetDistributorNameByIdAsync(MyBuilder.RUI.ServiceFreemium.GetDistributorNameByIdRequest request);
    }
}

namespace ServiceSerialisation
{
    using System.Xml.Serialization;
    using System;
    using System.ServiceModel;
    using System.Threading.Tasks;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.3")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="https://licences.vendor.example/webservice/", ConfigurationName="ServiceSerialisation.ProfilPortType")]
    public interface ProfilPortType
    {
        [System.ServiceModel.OperationContractAttribute(Action="https://licences.vendor.example/webservice/licenses-be.php/HelloWorld", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(Style=System.ServiceModel.OperationFormatStyle.Rpc, SupportFaults=true, Use=System.ServiceModel.OperationFormatUse.Encoded)]
        HelloWorldResponse HelloWorld(HelloWorldRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="https://licences.vendor.example/webservice/licenses-be.php/HelloWorld", ReplyAction="*")]
        System.Threading.Tasks.Task<HelloWorldResponse> HelloWorldAsync(HelloWorldRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="https://licences.vendor.example/webservice/licenses-be.php/GetAccountInfo", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(Style=System.ServiceModel.OperationFormatStyle.Rpc, SupportFaults=true, Use=System.ServiceModel.OperationFormatUse.Encoded)]
        GetAccountInfoResponse GetAccountInfo(GetAccountInfoRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="https://licences.vendor.example/webservice/licenses-be.php/GetAccountInfo", ReplyAction="*")]
        System.Threading.Tasks.Task<GetAccountInfoResponse> GetAccountInfoAsync(GetAccountInfoRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="https://licences.vendor.example/webservice/licenses-be.php/ActivateLicense", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(Style=System.ServiceModel.OperationFormatStyle.Rpc, SupportFaults=true, Use=System.ServiceModel.OperationFormatUse.Encoded)]
        ActivateLicenseResponse ActivateLicense(ActivateLicenseRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="https://licences.vendor.example/webservice/licenses-be.php/ActivateLicense", ReplyAction="*")]
        System.Threading.Tasks.Task<ActivateLicenseResponse> ActivateLicenseAsync(ActivateLicenseRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="https://licences.vendor.example/webservice/licenses-be.php/DeactivateLicense", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(Style=System.ServiceModel.OperationFormatStyle.Rpc, SupportFaults=true, Use=System.ServiceModel.OperationFormatUse.Encoded)]
        DeactivateLicenseResponse DeactivateLicense(DeactivateLicenseRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="https://licences.vendor.example/webservice/licenses-be.php/DeactivateLicense", ReplyAction="*")]
        System.Threading.Tasks.Task<DeactivateLicenseResponse> DeactivateLicenseAsync(DeactivateLicenseRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="https://licences.vendor.example/webservice/licenses-be.php/UpdateLicenseVersion", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(Style=System.ServiceModel.OperationFormatStyle.Rpc, SupportFaults=true, Use=System.ServiceModel.OperationFormatUse.Encoded)]
        UpdateLicenseVersionResponse UpdateLicenseVersion(UpdateLicenseVersionRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="https://licences.vendor.example/webservice/licenses-be.php/UpdateLicenseVersion", ReplyAction="*")]
        System.Threading.Tasks.Task<UpdateLicenseVersionResponse> UpdateLicenseVersionAsync(UpdateLicenseVersionRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="https://licences.vendor.example/webservice/licenses-be.php/GetLocativeEndRentDate", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(Style=System.ServiceModel.OperationFormatStyle.Rpc, SupportFaults=true, Use=System.ServiceModel.OperationFormatUse.Encoded)]
        GetLocativeEndRentDateResponse GetLocativeEndRentDate(GetLocativeEndRentDateRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="https://licences.vendor.example/webservice/licenses-be.php/GetLocativeEndRentDate", ReplyAction="*")]
        System.Threading.Tasks.Task<GetLocativeEndRentDateResponse> GetLocativeEndRentDateAsync(GetLocativeEndRentDateRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="https://licences.vendor.example/webservice/licenses-be.php/PreActivateLocativeLicense", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(Style=System.ServiceModel.OperationFormatStyle.Rpc, SupportFaults=true, Use=System.ServiceModel.OperationFormatUse.Encoded)]
        PreActivateLocativeLicenseResponse PreActivateLocativeLicense(PreActivateLocativeLicenseRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="https://licences.vendor.example/webservice/licenses-be.php/PreActivateLocativeLicense", ReplyAction="*")]
        System.Threading.Tasks.Task<PreActivateLocativeLicenseResponse> PreActivateLocativeLicenseAsync(PreActivateLocativeLicenseRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="https://licences.vendor.example/webservice/licenses-be.php/ActivateConnector", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(Style=System.ServiceModel.OperationFormatStyle.Rpc, SupportFaults=true, Use=System.ServiceModel.OperationFormatUse.Encoded)]
        ActivateConnectorResponse ActivateConnector(ActivateConnectorRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="https://licences.vendor.example/webservice/licenses-be.php/ActivateConnector", ReplyAction="*")]
        System.Threading.Tasks.Task<ActivateConnectorResponse> ActivateConnectorAsync(ActivateConnectorRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="https://licences.vendor.example/webservice/licenses-be.php/DeactivateConnector", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(Style=System.ServiceModel.OperationFormatStyle.Rpc, SupportFaults=true, Use=System.ServiceModel.OperationFormatUse.Encoded)]
        DeactivateConnectorResponse DeactivateConnector(DeactivateConnectorRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="https://licences.vendor.example/webservice/licenses-be.php/DeactivateConnector", ReplyAction="*")]
        System.Threading.Tasks.Task<DeactivateConnectorResponse> DeactivateConnectorAsync(DeactivateConnectorRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="https://licences.vendor.example/webservice/licenses-be.php/VerifProductKey", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(Style=System.ServiceModel.OperationFormatStyle.Rpc, SupportFaults=true, Use=System.ServiceModel.OperationFormatUse.Encoded)]
        VerifProductKeyResponse VerifProductKey(VerifProductKeyRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="https://licences.vendor.example/webservice/licenses-be.php/VerifProductKey", ReplyAction="*")]
        System.Threading.Tasks.Task<VerifProductKeyResponse> VerifProductKeyAsync(VerifProductKeyRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="https://licences.vendor.example/webservice/licenses-be.php/GetCountlicenses", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(Style=System.ServiceModel.OperationFormatStyle.Rpc, SupportFaults=true, Use=System.ServiceModel.OperationFormatUse.Encoded)]
        GetCountLicensesResponse GetCountLicenses(GetCountLicensesRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="https://licences.vendor.example/webservice/licenses-be.php/GetCountlicenses", ReplyAction="*")]
        System.Threading.Tasks.Task<GetCountLicensesResponse> GetCountLicensesAsync(GetCountLicensesRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="https://licences.vendor.example/webservice/licenses-be.php/GetAccountAndLicensesInfo", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(Style=System.ServiceModel.OperationFormatStyle.Rpc, SupportFaults=true, Use=System.ServiceModel.OperationFormatUse.Encoded)]
        GetAccountAndLicensesInfoResponse GetAccountAndLicensesInfo(GetAccountAndLicensesInfoRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="https://licences.vendor.example/webservice/licenses-be.php/GetAccountAndLicensesInfo", ReplyAction="*")]
        System.Threading.Tasks.Task<GetAccountAndLicensesInfoResponse> GetAccountAndLicensesInfoAsync(GetAccountAndLicensesInfoRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="https://licences.vendor.example/webservice/licenses-be.php/ProcessLicenses", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(Style=System.ServiceModel.OperationFormatStyle.Rpc, SupportFaults=true, Use=System.ServiceModel.OperationFormatUse.Encoded)]
        ProcessLicensesResponse ProcessLicenses(ProcessLicensesRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="https://licences.vendor.example/webservice/licenses-be.php/ProcessLicenses", ReplyAction="*")]
        System.Threading.Tasks.Task<ProcessLicensesResponse> ProcessLicensesAsync(ProcessLicensesRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="https://licences.vendor.example/webservice/licenses-be.php/CheckConnectorExport", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(Style=System.ServiceModel.OperationFormatStyle.Rpc, SupportFaults=true, Use=System.ServiceModel.OperationFormatUse.Encoded)]
        CheckConnectorExportResponse CheckConnectorExport(CheckConnectorExportRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="https://licences.vendor.example/webservice/licenses-be.php/CheckConnectorExport", ReplyAction="*")]
        System.Threading.Tasks.Task<CheckConnectorExportResponse> CheckConnectorExportAsync(CheckConnectorExportRequest request);
    }
}

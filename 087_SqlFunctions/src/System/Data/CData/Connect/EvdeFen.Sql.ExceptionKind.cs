/*
 * Groups errors by cause under fixed codes 0 through 8. OtherError is 0, so it is the enum's
 * default value.
 */
namespace System.Data.CData.Connect
{
    public enum ExceptionKind
    {
        OtherError=0, 
        ConfigurationError=1, 
        AuthenticationError=2, 
        SqlSyntaxError=3, 
        NetworkError=4, 
        PermissionsError=5, 
        ApiLimitError=6, 
        CertValidation=7, 
        DynamicsSQL=8
    }
}

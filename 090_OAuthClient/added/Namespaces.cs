// Namespaces that files of the REST provider import and that hold no type the provider uses; they
// are declared here so that the imports resolve.
namespace EvdeFen.Sql.MIROREL
{
}

namespace MelmeTro.providers
{
}

namespace CData
{
}

namespace System.Data.CData.REST.Auth.Credentials.AzureManagedServiceIdentity
{
}

namespace System.Data.CData.REST.Auth.Credentials.AzureServiceBusSAS
{
}

namespace System.Data.CData.REST.Auth.Credentials.AzureServicePrincipalCert
{
}

namespace System.Data.CData.REST.Auth.Credentials.AzureServicePrincipalSecret
{
}

namespace System.Data.CData.REST.Auth.Credentials.JWT
{
}

namespace System.Data.CData.REST.Auth.Credentials.Kerberos
{
}

namespace System.Data.CData.REST.Auth.Credentials.OAuth
{
}

namespace System.Data.CData.REST.Auth.Credentials.SAML
{
}

namespace System.Data.CData.REST.Auth.Credentials.Token
{
}

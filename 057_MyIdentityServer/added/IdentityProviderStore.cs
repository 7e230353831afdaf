// The identity-provider pieces that the licence store's helpers (SQLiteLicenceHelper.LicencesAndCompteLoading.cs and .UsersAndGroups.cs) call and no part holds.
using MyIdentity.BI.MyEnum;
using MyIdentity.Server.EntityFramework;
using MyIdentity.Server.Helper;
using MyIdentityProvider.Abstraction.Classe;
using MyIdentityProvider.Abstraction.Interface;
using MyIdentityProvider.Abstraction.MyEnum;

namespace MyIdentity.Server.ServicePersistanceLicence
{
    /// <summary>
    /// The identity-provider configuration that a stored provider's parameter rows describe: the inverse of
    /// IdentityProviderEFHelper.GetParametreEF (the Active Directory domain, login and password stand under the
    /// ClientId, TenantId and ClientSecret keys, its first-level flag as TenantName = False).
    /// </summary>
    internal static class ConfigurationIdentityProviderHelper
    {
        internal static IConfigurationIdentityProvider FromClientSerial(IdentityProviderEF identityProvider)
        {
            if (identityProvider is null)
                return FabriqueConfigurationIdentityProvider.Fabriquer();

            string Valeur(string cle) => identityProvider.Parametres.FirstOrDefault(p => p.Key == cle)?.Value ?? string.Empty;

            return FabriqueConfigurationIdentityProvider.Fabriquer(identityProvider.IdentityProviderType,
                Valeur(EnumParameterKeys.ClientId), Valeur(EnumParameterKeys.TenantId), Valeur(EnumParameterKeys.ClientSecret),
                Valeur(EnumParameterKeys.TenantName) == EnumParameterKeys.False,
                Valeur(EnumParameterKeys.TenantName), Valeur(EnumParameterKeys.TenantId), Valeur(EnumParameterKeys.ClientId), Valeur(EnumParameterKeys.ClientSecret),
                Valeur(EnumParameterKeys.DomainName), Valeur(EnumParameterKeys.LoginPolicy), Valeur(EnumParameterKeys.RopcPolicy));
        }

        /// <summary>Same provider type and same settings.</summary>
        internal static bool IsParametrageEgale(this IConfigurationIdentityProvider configuration, IConfigurationIdentityProvider autre)
            => configuration.Equals(autre);

        internal static IConfigurationIdentityProvider ToConfigurationIdentityProvider(this IdentityProviderEF identityProvider)
            => FromClientSerial(identityProvider);
    }

    /// <summary>Puts a configuration's settings on an account's identity provider, as parameter rows.</summary>
    internal static class IdentityProviderHelper
    {
        internal static void MapProperty(CompteEF compteEF, IConfigurationIdentityProvider configuration)
        {
            var parametres = configuration switch
            {
                ConfigurationAzureActiveDirectory entra => entra.GetParametreEF(),
                ConfigurationIdPActiveDirectory activeDirectory => activeDirectory.GetParametreEF(),
                ConfigurationAzureB2C b2c => b2c.GetParametreEF(),
                _ => [],
            };

            compteEF.IdentityProvider.Parametres.Clear();
            compteEF.IdentityProvider.Parametres.AddRange(parametres);
        }
    }
}

namespace MyIdentityProvider.Service.Abstraction.Http.MyIdentity.BI.Sortie.BI.DTO
{
    /// <summary>The profile of an account that the identity provider returns for a licence key (LoadCompteAsync).</summary>
    public sealed class ProfilDTO
    {
        public string Login { get; set; }

        public string NomCompte { get; set; }

        public EnumEditionProduit Edition { get; set; }

        public int IdIdentityProvider { get; set; }
    }
}

namespace MyIdentityProvider.Abstraction.Interface.Http.BI.Entree
{
    /// <summary>The request for the profile of the account that a licence key opens.</summary>
    public sealed record PostResultatConnexionUtilisateurEntree(string CleLicence, string CleCompte, EnumEditionProduit Edition);
}

namespace MyIdentityProvider.Abstraction.Interface.Http.BI.Sortie.BI
{
    public sealed class PostResultatConnexionUtilisateurSortie
    {
        public MyIdentityProvider.Service.Abstraction.Http.MyIdentity.BI.Sortie.BI.DTO.ProfilDTO ProfilDTO { get; set; }
    }
}

namespace GalroVik.FW.Http.MyIdentity
{
    /// <summary>Routes of the vendor's identity service.</summary>
    internal static class HttpMyIdentityHelper
    {
        internal const string PostResultatConnexionUtilisateurUrl = "PostResultatConnexionUtilisateur";
    }
}

namespace MyCipher.Server
{
    // Stand-in of the vendor's request keys: CipherHelper.v and .k are values that can't be read off the code; they
    // give "" (see README, hidden strings).
    internal static class CipherHelper
    {
        internal static string v => string.Empty;

        internal static string k => string.Empty;
    }
}

namespace MyIdentityProvider.Abstraction
{
    /// <summary>
    /// Stand-in of the client of the vendor's identity and licensing service, which is not rebuilt here: every
    /// request is refused, so no account is opened by a licence key.
    /// </summary>
    internal static class MyRequestHelper
    {
        internal static Task<MyException.FW.Classe.RetourAvecErreur<TResultat>> GetResultRequestAsync<TEntree, TSortie, TResultat>(
            string url, TEntree entree, string v, string k, IConfigurationIdentityProvider configuration, Func<TSortie, TResultat> selecteur)
            => Task.FromResult(new MyException.FW.Classe.RetourAvecErreur<TResultat>(default(TResultat), false, MyTranslation.FW.Traduction.rs_ImpossibleDeCharger));
    }
}

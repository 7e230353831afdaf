using System.Security.Claims;
using Microsoft.AspNetCore.Mvc;
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyIdentity.BI.Classe;
using MyIdentity.BI.DTO;
using Newtonsoft.Json;
using VelmeRex.BI.Classe;
using VelmeRex.BI.Classe.DTO;
using VelmeRex.BI.Classe.DTO.Enum;
using ServerCenter.DTO;
using ServerCenter.DTO.DashboardIndex;

namespace ServerCenter.Classe
{
    /// <summary>The HTTP status that a Center result answers with.</summary>
    public enum EnumStatusCode
    {
        Ok = 200,
        MauvaiseRequete = 400,
        NonAutorise = 401,
        Interdit = 403,
        NonTrouve = 404,
        ErreurInterne = 500
    }

    /// <summary>A result with the HTTP status of its error.</summary>
    public sealed class RetourAvecErreurStatusCode<T> : RetourAvecErreur<T>
    {
        public RetourAvecErreurStatusCode(T retour) : base(retour) => StatusCode = EnumStatusCode.Ok;

        public RetourAvecErreurStatusCode(IRetourAvecErreur retourAvecErreur, EnumStatusCode statusCode) : base(retourAvecErreur) => StatusCode = statusCode;

        public RetourAvecErreurStatusCode(string messageErreur, EnumStatusCode statusCode) : base(messageErreur) => StatusCode = statusCode;

        public EnumStatusCode StatusCode { get; }

        public static implicit operator RetourAvecErreurStatusCode<T>(T retour) => new(retour);
    }

    /// <summary>The claims of the Center's tokens and what a dashboard request takes from them.</summary>
    public static class ConstantesServerCenter
    {
        public const string UserName = ConstantesEmbedded.LOGIN_KEY;
        public const string VersionName = ConstantesEmbedded.USER_LICENSE_KEY;

        /// <summary>
        /// The project, dashboard, user, licence and attributes of a dashboard request. An embedded request takes its
        /// project and dashboard from the token (project_read, dashboard_read) with its embedded dashboard and client;
        /// a user without login or licence claim is refused with 401.
        /// </summary>
        public static RetourAvecErreurStatusCode<(string ProjectIdName, string Id, string UserName, string VersionName, List<AttributDTO> Membership, bool IsRoot, string EnumIdApplicationsGarreZo, string ClientId)>
            FetchAuthClaim(List<Claim> claims, string projectName, string dashboardId, bool embedded)
        {
            string Lire(string type) => claims.FirstOrDefault(c => c.Type == type)?.Value;

            string userName = Lire(UserName);
            string versionName = Lire(VersionName);
            if (userName is null || versionName is null)
            {
                return new(rsa.Rs_Retour_Erreur_param_connexion, EnumStatusCode.NonAutorise);
            }

            List<AttributDTO> attributs = claims.Where(c => c.Type == ConstantesEmbedded.ATTRIBUTES_KEY)
                .SelectMany(c => JsonConvert.DeserializeObject<List<AttributDTO>>(c.Value) ?? []).ToList();

            if (!embedded)
            {
                return (projectName, dashboardId, userName, versionName, attributs, false, string.Empty, string.Empty);
            }

            string projet = Lire(ConstantesEmbedded.PROJECT_READ_KEY);
            string dashboard = Lire(ConstantesEmbedded.DASHBOARD_READ_KEY);
            if (projet is null || dashboard is null)
            {
                return new(rsa.Rs_Retour_Erreur_param_connexion, EnumStatusCode.Interdit);
            }

            return (projet, dashboard, userName, versionName, attributs, true, Lire(ConstantesEmbedded.DASHBOARD_GUID_KEY) ?? string.Empty,
                Lire(ConstantesEmbedded.CLIENT_ID_KEY) ?? string.Empty);
        }
    }

    /// <summary>The HTTP answers of the Center's failed results and exceptions.</summary>
    public static class ControllerBaseHelper
    {
        public static ActionResult GenererErreur(IRetourAvecErreur retour, ControllerBase controller, EnumStatusCode statusCode)
            => controller.StatusCode((int)statusCode, retour.MessageErreur);

        public static ActionResult GenererErreurInterne(Exception ex, ControllerBase controller)
            => controller.StatusCode((int)EnumStatusCode.ErreurInterne, ex.Message);

        /// <summary>A numeric code that names a status answers with it; any other code with parDefaut.</summary>
        public static EnumStatusCode ToEnumStatusCode(this string codeErreur, EnumStatusCode parDefaut = EnumStatusCode.ErreurInterne)
            => int.TryParse(codeErreur, out int code) && Enum.IsDefined(typeof(EnumStatusCode), code) ? (EnumStatusCode)code : parDefaut;

        public static ActionResult ToStatusCode<T>(this RetourAvecErreurStatusCode<T> retour, ControllerBase controller)
            => GenererErreur(retour, controller, retour.StatusCode);

        public static ActionResult ToStatusCode(this IRetourAvecCodeErreur retour, ControllerBase controller, EnumStatusCode parDefaut)
            => GenererErreur(retour, controller, retour.CodeErreur.ToEnumStatusCode(parDefaut));

        public static ActionResult ToStatusCodeCenter(this IRetourAvecCodeErreur retour, ControllerBase controller)
            => retour.ToStatusCode(controller, EnumStatusCode.ErreurInterne);

        public static ActionResult ToStatusCode(this Exception ex, ControllerBase controller) => GenererErreurInterne(ex, controller);

        /// <summary>The answers of EngineController: a failed Center result's (ToStatusCodeCenter) and an exception's.</summary>
        public static ActionResult ToActionResult(this IRetourAvecCodeErreur retour, ControllerBase controller) => retour.ToStatusCodeCenter(controller);

        public static ActionResult ToActionResult(this Exception ex, ControllerBase controller) => ex.ToStatusCode(controller);

        /// <summary>The folders, dashboards and distributions of the user's root folder, as the index lists them.</summary>
        public static void Remplir(this RootIndexDTO index, DossierCenterDTO dossier) => index.Items.AddRange(Elements(dossier));

        private static IEnumerable<ElementIndexDTOBase> Elements(DossierCenterDTO dossier)
        {
            foreach (DossierCenterDTO sousDossier in dossier.DossiersCenter ?? [])
            {
                var element = new DossierIndexDTO { Name = sousDossier.Name, Id = sousDossier.Id, InfoExtension = sousDossier.InfoExtension, IsFavori = sousDossier.IsFavori };
                element.Liste.AddRange(Elements(sousDossier));
                yield return element;
            }

            foreach (DashboardDTO d in dossier.Dashboards ?? [])
            {
                yield return new DashboardIndexDTO
                {
                    Name = d.Name, Id = d.Id, InfoExtension = d.InfoExtension, IsFavori = d.IsFavori, Description = d.Description,
                    Proprietaires = d.Proprietaires, StartPublication = d.StartPublication, EndPublication = d.EndPublication,
                    IconeTableauDeBord = d.Theme?.IconeTableauDeBord, LastDateETLOk = d.DateDernierMiseAJourDonnees, EtatHorodatageReport = d.EtatHorodatageReport
                };
            }

            foreach (var diffusion in dossier.Diffusions ?? [])
            {
                var element = new DistributionIndexDTO { Name = diffusion.Nom, Id = diffusion.Id, Description = diffusion.Description, IsFavori = diffusion.IsFavori, Createurs = diffusion.Createurs ?? [] };
                element.Versions.AddRange((diffusion.FileExecutionsDTO ?? []).GroupBy(f => f.Version)
                    .Select(v => new DistributionVersionDTO { Name = v.Key, Description = v.First().Description }));
                yield return element;
            }
        }
    }
}

namespace ServerCenter.DTO
{
    /// <summary>The product rights of a user in a project.</summary>
    [System.Runtime.Serialization.DataContract]
    public sealed class AutorisationsProduitDTO
    {
        public AutorisationsProduitDTO(RetourAvecErreur<List<AutorisationProduitDTO>> retour)
        {
            IsOperationReussie = retour.IsOperationReussie;
            MessageErreur = retour.MessageErreur;
            Autorisations = retour.Retour ?? [];
        }

        [System.Runtime.Serialization.DataMember(Name = "success")]
        public bool IsOperationReussie { get; }

        [System.Runtime.Serialization.DataMember(Name = "errorMessage")]
        public string MessageErreur { get; }

        [System.Runtime.Serialization.DataMember(Name = "authorizations")]
        public List<AutorisationProduitDTO> Autorisations { get; }
    }

    /// <summary>The product rights of a user on a dashboard, and whether the user may modify it.</summary>
    [System.Runtime.Serialization.DataContract]
    public sealed class AutorisationsProduitDashboardDTO
    {
        public AutorisationsProduitDashboardDTO(RetourAvecErreur<(List<AutorisationProduitDTO> autorisations, bool isAuthorisationModification)> retour)
        {
            IsOperationReussie = retour.IsOperationReussie;
            MessageErreur = retour.MessageErreur;
            Autorisations = retour.Retour.autorisations ?? [];
            IsAutorisationModification = retour.Retour.isAuthorisationModification;
        }

        [System.Runtime.Serialization.DataMember(Name = "success")]
        public bool IsOperationReussie { get; }

        [System.Runtime.Serialization.DataMember(Name = "errorMessage")]
        public string MessageErreur { get; }

        [System.Runtime.Serialization.DataMember(Name = "authorizations")]
        public List<AutorisationProduitDTO> Autorisations { get; }

        [System.Runtime.Serialization.DataMember(Name = "isAuthorizationModification")]
        public bool IsAutorisationModification { get; }
    }
}

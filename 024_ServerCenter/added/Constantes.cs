using System.Collections.Concurrent;
using GalroVik.FW.Helper;
using GalroVik.FW.Classe;
using Microsoft.Extensions.Configuration;
using MyIdentity.BI.MyEditeur;
using ServerCenter.DTO;

namespace ServerCenter
{
    /// <summary>
    /// The Center server's setting keys, route patterns and fixed names.
    /// </summary>
    public static class Constantes
    {
        /// <summary>Setting key of the identity server's address.</summary>
        public const string NAME_URL_CENTER_IDENTITE = "UrlCenterIdentite";
        public const string NAME_FORWARDED_HEADERS_ENABLED = "ForwardedHeadersEnabled";

        public const string NOM_HTTP_CLIENT_ACTEUR = "acteur";
        public const string HEADER_ECHO_KEY = "echo";
        public const string HEADER_ECHO_VALUE = "ServerCenter";

        public const string URL_SWAGGER_ENDPOINT = "/swagger/v1/swagger.json";
        public const string URL_SWAGGER_ROUTE_PREFIX = "swagger";
        public const string NAME_ENDPOINT_API_IDENTIFY = "api";
        public const string URL_ENDPOINT_API_IDENTIFY = "api/{controller}/{action}";

        public const string NAME_COMPANY = "Editeur";
        public const string NAME_SERVEUR_CENTER_INSTALL = "ServerCenter";
        public const string NAME_SERVEUR_CENTER_ADM_INSTALL = "ServerCenterAdm";

        /// <summary>The identity server's address without its trailing slash.</summary>
        public static string GetUrlIdentity(string url) => url.TrimEnd('/');
    }

    /// <summary>The address of the identity server, as the settings give it.</summary>
    public static class ApplicationDefinition
    {
        private static string _urlIdentite = string.Empty;

        public static void Initialiser(IConfiguration configuration)
            => _urlIdentite = Constantes.GetUrlIdentity(configuration[Constantes.NAME_URL_CENTER_IDENTITE] ?? string.Empty);

        public static string GetURLServeurIdentification() => _urlIdentite;
    }

    /// <summary>Registers what the Center's controllers read from the settings.</summary>
    public static class InjecteurDependanceCenter
    {
        public static void Initialiser(IConfiguration configuration)
        {
            ApplicationDefinition.Initialiser(configuration);
            Parametres.Initialiser(configuration);
        }
    }

    /// <summary>The Center server's log: its start is written to the Journal.</summary>
    public static class LoggerHelper
    {
        public static void AddLoggerCenter()
            => Journal.EcrireJournal(Editeur.GetLibelle(MyIdentity.BI.MyEditeur.MyEnum.EnumProduit.ServerCenter) + " " + Editeur.VersionComplete, EnumLog.Information);
    }

    /// <summary>
    /// The revision codes of the projects and of their dashboards: a client keeps a page while its code stays the same.
    /// A code is made on its first read and dropped when the cache of its page or project is cleared.
    /// </summary>
    public static class Revision
    {
        private static readonly ConcurrentDictionary<string, string> _codes = new();

        private static string Cle(string projet, string dashboardId) => dashboardId == null ? projet + "/" : projet + "/" + dashboardId;

        public static RevisionDTO GetRevisionCode(string projet, string dashboardId = null)
            => new(_codes.GetOrAdd(Cle(projet, dashboardId), _ => Guid.NewGuid().ToString("N")));

        internal static void Supprimer(string projet, string dashboardId)
        {
            _codes.TryRemove(Cle(projet, null), out _);
            foreach (string cle in _codes.Keys.Where(c => dashboardId == null ? c.StartsWith(projet + "/", StringComparison.Ordinal) : c == Cle(projet, dashboardId)))
                _codes.TryRemove(cle, out _);
        }
    }

    /// <summary>The pages cache of the Center: clearing it gives the project (or the dashboard) a new revision.</summary>
    public static class PageService
    {
        public static void SupprimerCacheProjet(string projet) => Revision.Supprimer(projet, null);

        public static void SupprimerCacheProjet(string projet, string dashboardId) => Revision.Supprimer(projet, dashboardId);
    }

    /// <summary>The Center server's texts.</summary>
    public static class rsa
    {
        public const string Rs_Retour_Erreur_param_connexion = "Paramètres de connexion absents du jeton";
    }
}

// Namespaces that the Center server imports and uses nothing from.
namespace GlobalResources { }
namespace ServerCenter.Helper.Properties { }
namespace MyIdentity.BI.DTO.Project { }

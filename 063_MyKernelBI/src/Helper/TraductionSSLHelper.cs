/*
 * Turns known SSL failure messages into a localized error for a given URL. TryGetTraduire takes
 * the first table key found case-insensitively inside the exception message. It builds a
 * RetourAvecErreur whose text is the formatted connection message, then " : ", then the mapped
 * translation.
 */
using MyException.FW.Classe;
using MyTranslation.FW;

namespace MyKernel.BI.Helper;

public static class TraductionSSLHelper
{
    /// <summary>
    /// Keys are message fragments matched as substrings. When a message contains several of them,
    /// the table's enumeration order decides which one wins.
    /// </summary>
    private static readonly IReadOnlyDictionary<string, string> _dictionnaireTraductionErreurSSL =
        new Dictionary<string, string>()
        {
            {
                "Ce serveur ne permet pas les connexions sécurisées avec SSL",
                Traduction.rs_ServeurRefuseConnexionPeutVenirSSLOuProtocoleServeurTelbeZa
            }, { "Une erreur est survenue lors de la réception du protocole SSL", Traduction.rs_ServeurAcceptePasSSL },
            { "Erreur de sécurité de la couche Secure Sockets", Traduction.rs_ErreurComuneSSL },
            {
                "Le certificat distant est invalide en fonction de toutes les procédures de validation",
                Traduction.rs_ErreurObjetCertificatSSL
            }
        };

    public static bool TryGetTraduire(Exception ex, string url, out RetourAvecErreur retour)
    {
        foreach (var item in _dictionnaireTraductionErreurSSL)
            if (ex.Message.Contains(item.Key, StringComparison.OrdinalIgnoreCase))
            {
                retour = new RetourAvecErreur(ex, true,
                    string.Format(Traduction.rs_ConnexionAuServeur0, url) + " : " + item.Value);
                return true;
            }

        // With no match, the out value is the shared success result and the method returns false.
        retour = RetourAvecErreur.OperationReussie;
        return false;
    }
}

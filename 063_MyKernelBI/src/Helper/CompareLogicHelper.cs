/*
 * Supports an automated persistence comparison test controlled by a constant flag. While the flag
 * is false, TestPersistanceClasseAutomatized returns null. VerifierImplementationSpecifique
 * changes user-related objects in place. It recurses through a user manager's users and groups,
 * replaces a null Sid with an empty string and rebuilds a group's member ids. It also tidies
 * attribute dictionaries so that a user keeps a Login attribute and no value list stays null.
 */
using KellermanSoftware.CompareNetObjects;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Securite.Classe;
using MyPersistance.FW.Persistance.Interface;

namespace MyKernel.BI.Helper;

public static class CompareLogicHelper
{
    /// <summary>
    /// Because this is a const, changing it needs a rebuild; while it is false the test method does
    /// nothing.
    /// </summary>
    public const bool TEST_PERSISTANCE_CLASSE_AUTOMATIZED = false;
    public static ComparisonResult? TestPersistanceClasseAutomatized<T>(T objetIEnregistrable, EnumEnregistrerArgs args = EnumEnregistrerArgs.Defaut, Func<T>? instancier = null, Action<T>? completerChargement = null) where T : class, IEnregistrable, new()
    {
        if (!TEST_PERSISTANCE_CLASSE_AUTOMATIZED)
            return null;
    }

    static void VerifierImplementationSpecifique<T>(T parE) where T : class, IEnregistrable
    {
        // A user manager is not itself a user, so only its members are normalised, by recursion.
        if (parE is GestionUtilisateurs gestionUtilisateurs)
        {
            foreach (var elementUtilisateur in gestionUtilisateurs.Utilisateurs)
                VerifierImplementationSpecifique(elementUtilisateur);
            foreach (var elementGrp in gestionUtilisateurs.Groupes)
                VerifierImplementationSpecifique(elementGrp);
        }
        if (parE is Utilisateur utilisateurSid && utilisateurSid.Sid == null)
            utilisateurSid.Sid = string.Empty;

        // Ids are rebuilt only when the counts differ. For example, users with identifiers a, b, a
        // and ids [a] give [a, b], because of Distinct.
        if (parE is UtilisateurGroupe utilisateurGroupeCatalogue && utilisateurGroupeCatalogue.IdUtilisateursDuGroupe.Count != utilisateurGroupeCatalogue.Utilisateurs.Count)
        {
            utilisateurGroupeCatalogue.IdUtilisateursDuGroupe.Clear();
            utilisateurGroupeCatalogue.IdUtilisateursDuGroupe.AddRange(utilisateurGroupeCatalogue.Utilisateurs.Select(utilisateur => utilisateur.Identifiant).Distinct().ToList());
        }

        if (parE is UtilisateurBase utilisateurBase)
        {
            bool identifiantUtilisateurPresent = false;
            foreach (var elementAttribut in utilisateurBase.Attributs)
            {
                // Empty value lists are removed, except Login on a user that is not a group; that
                // one is kept and filled from the Login property just below.
                if (elementAttribut.Value?.Count == 0)
                {
                    if (elementAttribut.Key.Nom != nameof(Utilisateur.Login) || parE is UtilisateurGroupe)
                        utilisateurBase.Attributs.Remove(elementAttribut.Key);
                }
                if (elementAttribut.Key.Nom == nameof(Utilisateur.Login))
                {
                    identifiantUtilisateurPresent = true;
                    if (parE is Utilisateur utilisateur && elementAttribut.Value?.Count == 0)
                    {
                        elementAttribut.Value.Add(new ValeurAttribut(utilisateur.Login));
                    }
                }
                if (elementAttribut.Value == null)
                    utilisateurBase.Attributs[elementAttribut.Key] = new List<ValeurAttribut>();
            }
            // If a user has no Login attribute, one is added with the user's Login as its only
            // value; groups get none.
            if (!identifiantUtilisateurPresent)
            {
                if (parE is Utilisateur utilisateur)
                {
                    utilisateurBase.Attributs.Add(new BI.Classe.Attribut(nameof(Utilisateur.Login)),
                        new List<ValeurAttribut>
                        {
                                new ValeurAttribut(utilisateur.Login)
                        });
                }
            }
        }
    }
}

using MyException.FW.Classe;
using MyIdentity.BI.DTO;
using MyIdentityProvider.Abstraction.Interface;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MyAdministrator.BI.Classe
{
    /// <summary>
    /// Les deux appels que les imports font au service :
    /// l'ajout ou le retrait d'un utilisateur dans un groupe (ImportGroupeLicenceHelper) et la création des utilisateurs
    /// d'un fichier (ImportUsersLicence), qui met aussi à jour les existants quand l'import est une mise à jour.
    /// </summary>
    public sealed partial class ServiceSerialisationClient
    {
        public RetourAvecErreur IsUserIntoGroupe(int idUser, int idGroupe, bool valeur)
        {
            return _serialisationSimple.AjouterRetirerGroupeUtilisateur(idUser, idGroupe, valeur);
        }

        public Task<RetourAvecErreur<string>> CreerUtilisateursLicenceAsync(List<UserDTO> users, bool isMettreAJourExistants, IConfigurationIdentityProvider configurationIdentityProvider)
        {
            return _serialisationSimple.ImporterUtilisateurs(users, isMettreAJourExistants, configurationIdentityProvider);
        }
    }
}

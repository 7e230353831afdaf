using MyException.FW.Classe;
using MyIdentity.BI.DTO;
using System.Collections.Generic;

namespace MyIdentity.BI.Service.Interface
{
    public interface IUtilisateurLicenceSimple
    {
        /// <summary>
        /// Retourne l'objet UtilisateurLicence contenant toutes les valeurs du ou de la UtilisateurLicence de l'application
        /// </summary>
        /// <returns>Objet UtilisateurLicence ou exception</returns>
        RetourAvecErreur<UserLicenceDTO> GetInformationUtilisateurFromLicence(int idUtilisateurLicence);

        /// <summary>
        /// Returns the licensed users of one account, given by its id.
        /// </summary>
        RetourAvecErreur<List<UserLicenceDTO>> GetUsersLicenseByAccount(int idAccount);

        RetourAvecErreur Fermer();
    }
}

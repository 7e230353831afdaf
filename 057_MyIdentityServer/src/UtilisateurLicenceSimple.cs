/*
 * Reads licence users through a persistence object made by FabriquePersistanceLicence. A new
 * object is made for each call and disposed when the call ends. Results come back as
 * RetourAvecErreur values.
 */
using MyIdentity.BI.DTO;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using MyTranslation.FW;
using MyException.FW.Helper;
using MyIdentity.Server.ServicePersistanceLicence;
using System.ServiceModel;
using MyException.FW.Classe;
using MyIdentity.BI.Service.Interface;


namespace MyIdentity.Server
{
    public sealed class UtilisateurLicenceSimple :  IUtilisateurLicenceSimple
    {
        #region Lifetime

        public UtilisateurLicenceSimple()
        {

        }

        #endregion

        public RetourAvecErreur<UserLicenceDTO> GetInformationUtilisateurFromLicence(int idUtilisateurLicence)
        {
            using (IPersistanceLicenceSimple persistance = FabriquePersistanceLicence.Fabriquer())
            {
                RetourAvecErreur<UserLicenceDTO> resultatInformationGetById = persistance.GetUserById(idUtilisateurLicence);
                // The failure is passed on through ToRetour with the target type, and Retour is
                // not read.
                if (resultatInformationGetById.IsOperationReussie == false)
                    return resultatInformationGetById.ToRetour<UserLicenceDTO>();

                return resultatInformationGetById.Retour!;
            }
        }

        public MyException.FW.Classe.RetourAvecErreur<List<UserLicenceDTO>?> GetUsersLicenseByAccount(int idAccount)
        {
            using (IPersistanceLicenceSimple persistance = FabriquePersistanceLicence.Fabriquer())
            {
                var resultatInformationsGetById = persistance.GetUserAndGroupLicenceByAccountId(idAccount);
                // The persistence error is dropped and replaced by the translated "licence
                // database not found" message.
                if (resultatInformationsGetById.IsOperationReussie == false)
                    return new RetourAvecErreur<List<UserLicenceDTO>?>(null, Traduction.rs_BDDLicencesIntrouvable);

                // Keeps users whose IsConnectorSynchronizer is null or false. For example, users
                // flagged null, true and false give two results.
                return new RetourAvecErreur<List<UserLicenceDTO>?>(resultatInformationsGetById.Retour!
                        .ToList()
                        .Where(x=>x.IsConnectorSynchronizer==null || x.IsConnectorSynchronizer==false )
                        .ToList());
            }
        }

        public MyException.FW.Classe.RetourAvecErreur Fermer()
        {
            return RetourAvecErreur.OperationReussie;
           
        }
    }
}

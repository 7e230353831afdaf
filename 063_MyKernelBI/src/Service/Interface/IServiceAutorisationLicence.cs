/*
 * Asks whether a starter licence allows crossing the listed models within a project, as an
 * error-carrying boolean; Fermer closes the client.
 */
using MyPersistance.FW.Persistance.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Moteur.MyEnum;
using System.ServiceModel;
using System.Collections.Generic;
using MyException.FW.Classe;

namespace MyKernel.BI.Service.Interface
{
    public interface IServiceAutorisationLicence
    {
        RetourAvecErreur<bool> GetAutorisationCroisementModeleFromLicenceStarter(List<string> modelesId, string nomProjet);
        void Fermer();
    }
}

/*
 * Client that asks whether an ETL is running for a project and model id, with version and close
 * calls.
 */
using MyPersistance.FW.Persistance.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Moteur.MyEnum;
using System.ServiceModel;
using MyException.FW.Classe;

namespace MyKernel.BI.Service.Interface
{
    public interface IETLEnCoursSimple
    {
        string GetVersion();
        RetourAvecErreur<bool> IsETLEnCours(string nomProjet, string idModele);

        void Fermer();
    }
}

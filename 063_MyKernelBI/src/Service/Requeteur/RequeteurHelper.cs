using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW.Classe;
using GalroVik.FW.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Classe;
using MyPersistance.FW.Persistance.Classe;
using System;
using System.Collections.Generic;

namespace MyKernel.BI.Service.Requeteur;

public static class RequeteurHelper
{
    /// <summary>
    /// Crée le requeteur Client
    /// </summary>
    public static RequeteurClientBase CreerRequeteur(ConfigurationServeur configuration, EnumTypeRequeteur requeteur, TimeSpan? timeOut = null)
    {
        // Maps each query type to its client; all clients receive the same configuration and
        // optional timeout.
        switch (requeteur)
        {
            case EnumTypeRequeteur.SQL:

                return new RequeteurClientSQL(configuration, timeOut);

            case EnumTypeRequeteur.Excel:

                return new RequeteurClientExcel(configuration, timeOut);

            case EnumTypeRequeteur.Texte:

                return new RequeteurClientTexte(configuration, timeOut);

            case EnumTypeRequeteur.WebService:
                return new RequeteurClientWebService(configuration, timeOut);
            default:
                // Throws instead of returning null, so callers always get a client or an
                // exception.
                throw new MyCore.FW.Classe.InterneException
                    ($"Le type de requeteur : {requeteur} n'est pas pris en charge par l'application");
        }
    }

    /// <summary>
    /// The isDemandeAnnuler callback is never read, so cancellation has to come from the page
    /// loop's own end conditions.
    /// </summary>
    public static IEnumerable<RetourAvecListErreur<Enregistrement>> EnumererRequeteur(RequeteurClientBase requeteur, Func<bool> isDemandeAnnuler)
    {
        // Repeats RequeteurClientWebService.EnumererEnregistrement for any client: a failed or
        // logically ended page stops before being yielded, and the last page is yielded before the
        // loop stops.
        for (int noPage = requeteur.DefinirNoPremierePage(); noPage < int.MaxValue; noPage++)
        {
            RetourAvecErreurBase<List<List<Enregistrement>>> pageRetour = requeteur.GetTablePretraiteParCoeur(noPage);
            if (!pageRetour.IsOperationReussie || requeteur.Configuration.OptionsRequetageWS.IsFinLogiqueFichier(pageRetour.Retour, requeteur.TimeOutExecutionMax))
            {
                break;
            }

            foreach (List<Enregistrement> item in pageRetour.Retour)
            {
                MyDebugHelper.ReporterException(item.ToRetourAvecErreur());
            }
            yield return pageRetour.ToRetourAvecListErreur();

            if (requeteur.Configuration.OptionsRequetageWS.IsPageDerniere(pageRetour.Retour))
            {
                break;
            }
        }
    }
}

/*
 * Chooses the client querier for a querier type, and wraps a client's record enumeration with a
 * cancellation check. The two static methods share no state.
 */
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
        // Each supported type gets its own client, built from the same configuration and timeout.
        // Any other value, including an undefined number cast to the enum, throws.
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
                throw new MyCore.FW.Classe.InterneException
                    ($"Le type de requeteur : {requeteur} n'est pas pris en charge par l'application");
        }
    }

    /// <summary>
    /// The client's records, read until isDemandeAnnuler asks to stop; a failed page ends the
    /// enumeration as a last item in error.
    /// </summary>
    public static IEnumerable<RetourAvecListErreur<Enregistrement>> EnumererRequeteur(RequeteurClientBase requeteur, Func<bool> isDemandeAnnuler)
    {
        // Records are pulled from the client one at a time as the caller iterates, and nothing
        // runs before the first MoveNext.
        foreach (RetourAvecListErreur<Enregistrement> enregistrement in requeteur.EnumererEnregistrement())
        {
            // The check comes after a record is fetched and before it is yielded, so the record
            // read when stopping is asked is dropped. A null delegate never stops.
            if (isDemandeAnnuler?.Invoke() == true)
            {
                yield break;
            }

            yield return enregistrement;
        }
    }
}

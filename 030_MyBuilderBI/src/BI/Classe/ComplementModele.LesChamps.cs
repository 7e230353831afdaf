/*
 * Lists the calculated fields of this model complement as a lazy sequence of ChampBase.
 */
using System.Collections.Generic;
using MyBuilder.Engine.MyEnum;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW.Classe;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.MyManager.Classe;
using MyPersistance.FW.Persistance.Classe;
using MyTableur.FW.FW.Classe;
using MyTableur.FW.FW.Interface;
using MyTableur.FW.FW.MyEnum;

namespace MyBuilder.BI.BI.Classe;

public sealed partial class ComplementModele : IGestionnaireChamp
{
    #region Méthodes internes et protected

    protected IEnumerable<ChampBase> GetInternalLesChamps()
    {
        // With no calculated-field holder the sequence is simply empty. The check runs at
        // enumeration time, so callers can iterate without testing for null.
        if (MesChampsCalculed == null)
        {
            yield break;
        }

        foreach (var champ in MesChampsCalculed.ChampsCalculed)
        {
            yield return champ;
        }
    }
    #endregion
}

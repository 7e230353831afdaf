/*
 * Streams records from requeteur and passes each record's values, with the _Champs field list, to
 * ConvertirValeursToTypeChamp before yielding that record to the caller.
 */
using MyKernel.BI.Execution.Classe;
using MyKernel.BI.Execution.DataWarehouse;
using MyKernel.BI.Execution.Entities;
using MyException.FW.Classe;
using MyKernel.BI.BI.Interface;
using GalroVik.FW.Events;
using MyKernel.BI.Execution.Helper;
using GalroVik.FW.Helper;
using MyTranslation.FW;
using MyCore.FW.Helper;
using MyKernel.Engine.Moteur.Helper;
using MyException.FW;

namespace MyETL.Engine.Moteur;

public abstract partial class SortieETLDatawarehouseBase : IDatawarehouseWriter
{
    public IEnumerable<RetourAvecListErreur<Enregistrement>> GetEnregistrements()
    {
        // Iteration is lazy, so nothing is read from requeteur until the caller enumerates, and a
        // caller that stops early leaves the remaining records unread.
        foreach (var condition in requeteur.GetEnregistrements())
        {
            MyKernel.Engine.Moteur.Helper.EnregistrementHelper.ConvertirValeursToTypeChamp(condition.Retour, _Champs);
            yield return condition;
        }
    }
}

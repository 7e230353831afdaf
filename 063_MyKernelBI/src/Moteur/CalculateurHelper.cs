/*
 * Evaluates one formula outside any data set. It builds a single record with one empty slot and
 * one field at index 0, runs Calculateur on them and returns slot 0. The calculation happens when
 * First pulls the first record from the lazy result.
 */
using System.Linq;
using MyException.FW.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Execution.Classe;
using MyKernel.BI.Execution.Interface;

namespace MyKernel.BI.Moteur
{
    public static class CalculateurHelper
    {
        public static object CalculerValeur(IFormuleExecutionBI<IFormuleBI> couple, string nomCalculateur = "Calculer Valeur")
        {
            var enregistrementCalcul = new System.Collections.Generic.List<RetourAvecListErreur<Enregistrement>> { new RetourAvecListErreur<Enregistrement>(new Enregistrement(new object[1])) };
            var calculateur = new Calculateur(false,nomCalculateur);
            var enregistrementsCalcule = calculateur.Calculer(enregistrementCalcul,new System.Collections.Generic.List<ChampCalculateur> {  new ChampCalculateur(couple,couple.FormuleBI,true,couple.Name) });
            return enregistrementsCalcule.First().Retour[0];
        }
    }
}

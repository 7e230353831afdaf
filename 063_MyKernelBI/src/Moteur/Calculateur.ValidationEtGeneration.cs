#region Using(s)
using MyException.FW.Classe;
using GalroVik.FW.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Classe;
using MyKernel.BI.Execution.Helper;
using MyKernel.BI.Moteur.Interface;
using System.Collections.Generic;
using GalroVik.FW.Diagnostics;
using MyKernel.BI.BI.Helper;
#endregion

namespace MyKernel.BI.Moteur
{
    /// <summary>
    ///     <para>Classe interne du <see cref="Processeur" />, permettant le calcul des formules,</para>
    ///     <para>les vérifications des contraintes ainsi que le passage des données dans le <see cref="Processeur" /></para>
    /// </summary>
    public sealed partial class Calculateur : ICalculateurContexte
    {
        #region Méthode(s)
        #region fonction(s)
        /// <summary>
        ///     Itérateur récupérant l'état des vérifications et le report des enregistrements
        /// </summary>
        /// <param name="filtreCondition">Le groupe de filtres servant de condition</param>
        /// <param name="isConditionApres">Indicateur transmis à la création de la formule de condition</param>
        /// <param name="champs">Les champs à initialiser</param>
        /// <param name="enregistrements">Les enregistrements à traiter</param>
        /// <param name="isConstanteAEvaluer">Indique si les résultats des champs doivent être invalidés à chaque enregistrement</param>
        /// <param name="conditionApresEvalExerreur">Indique si l'échec de l'évaluation de la condition est renvoyé en erreur</param>
        /// <returns>
        ///     <para>
        ///         Un état sur la vérification des paramètres et l'enregistrement traité
        ///     </para>
        /// </returns>
        /// <inheritdoc cref="Processeur.GenererFichier"></inheritdoc>
        public IEnumerable<RetourAvecListErreur<Enregistrement>> IterationValidationEtGenererEnrResultats(IFiltreGroupeExecution? filtreCondition, bool isConditionApres, IReadOnlyList<Champ> champs, IEnumerable<RetourAvecListErreur<Enregistrement>> enregistrements, bool isConstanteAEvaluer, bool conditionApresEvalExerreur)
        {
            // The condition formula and the field initialisation are built once, before any record
            // is read, and are reused for every record.
            var formuleCondition = CreerFormuleFiltre(filtreCondition, isConditionApres);
            InitialiserChamps(champs, false);
            // The level counts processed records starting at 1 and is incremented for every
            // record, including records that are rejected or in error.
            currentNiveau = 1;
            currentEnregistrement = null;
            foreach (RetourAvecListErreur<Enregistrement> enregistrement in enregistrements)
            {
                currentRetour = enregistrement;
                bool isEnvoyerEnregistrement = true;

                var eRetour = currentRetour;

                // When constants must be evaluated, every calculated field is invalidated before
                // each record so no result carries over from the previous record.
                if (isConstanteAEvaluer)
                {
                    foreach (ChampCalculateur champ in champsCalcules)
                    {
                        // On invalide le résultat precédemment calculé
                        champ.ResetDernierResultatCalcul(false);
                    }
                }

                // Fields and the condition are evaluated only for successful records; failed
                // records skip both and are still passed on unchanged.
                if (currentRetour.IsOperationReussie)
                {
                    foreach (ChampCalculateur champCalculateur in champsCalcules)
                    {
                        // Only fields reporting that they need updating are recalculated, in the
                        // order of the field list, so a field can use fields calculated before it.
                        if (champCalculateur.IsCalculUpdate())
                        {

                            CalculerChamp(champCalculateur, currentRetour);
                        }
                    }
                    if (formuleCondition != null)
                    {
                        var eTest = formuleCondition.ParseBoolean(this);
                        // A condition that cannot be evaluated either turns the record into an
                        // error, when the flag is set, or silently drops the record.
                        if (eTest.IsOperationReussie == false)
                        {
                            if (conditionApresEvalExerreur)
                            {
                                eRetour = new RetourAvecListErreur<Enregistrement>(RetourAvecErreurHelper.ToRetourAvecErreur(eTest));
                            }
                            else
                            {
                                isEnvoyerEnregistrement = false;
                            }
                        }
                        else
                        {
                            bool? bRetourTest = eTest.Retour;
                            // A null condition result counts as false, so the record is dropped.
                            isEnvoyerEnregistrement = bRetourTest.HasValue ? bRetourTest.Value : false;
                        }
                    }
                }



                // The previous record is set after evaluation, so during the calculations it still
                // refers to the record before the current one.
                currentEnregistrement = currentRetour.Retour != null ? new(currentRetour.Retour) : null;
                currentNiveau++;
                if (isEnvoyerEnregistrement)
                {
                    yield return eRetour;
                }
            }
        }
        #endregion
        #endregion
    }
}

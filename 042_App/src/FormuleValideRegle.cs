/*
 * Checks a formula, but only while the formula flag is on. The check first translates the
 * formula's field identifiers into field names, then parses the result with the interpreter. Last,
 * it tests whether the parsed formula can run entirely as SQL. The flag and the text come from
 * delegates, so each verification reads their current values, not the values at construction time.
 */
using System;
using MyException.FW.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.RUI.VueModele;
using MyTranslation.FW;
using MyTranslation.FW.MyEnum;
using MyKernel.BI.Execution;
using MyKernel.BI.KBBase.Parametre;
using MyKernel.BI.Moteur;
using MyKernel.BI.Execution.Helper;
using MyKernel.BI.Moteur.MyEnum;
using MyException.FW.Interface;
using MyKernel.BI.Execution.Formule;
using MyKernel.BI.KBBase.Container;

internal sealed class FormuleValideRegle : RegleBase
{
    private readonly Func<bool> _IsFormule;
    private readonly Func<string> _Formule;
    private readonly EnumLangue _LangueSelectionnee;
    private readonly Modele _Modele;

    internal FormuleValideRegle(Func<bool> pIsFormule, Func<string> pFormule, EnumLangue pLangueSelectionnee, Modele pModele)
    {
        _IsFormule = pIsFormule;
        _Formule = pFormule;
        _LangueSelectionnee = pLangueSelectionnee;
        _Modele = pModele;
    }
    
    /// <inheritdoc />
    protected override void InternalVerifier()
    {
        // Resets the state on every run, so a failure from an earlier verification does not carry
        // over when the formula is now valid or no longer a formula.
        base.IsRespected = true;
        base.Description = string.Empty;
        if (_IsFormule())
        {
            // The interpreter receives the name-based text produced here, not the raw
            // identifier-based formula. Error messages still quote the raw text from the delegate.
            string lFormuleTraduite = MoteurTraductionChampFormule.TraduireIdentifiantEtNom(new TexteFormule(_Formule(), _LangueSelectionnee), new ContainerGenerateurIdentifiantChamp(_Modele), EnumSensTraductionChamp.IdentifiantVersNom, _Modele.GetProjet());

            // Regional number and date formats are only available for file models. Any other model
            // passes null for both.
            ModeleFichier? lModeleFichier = _Modele as ModeleFichier;
            IRetourAvecErreur<FormuleBase> lRetour = Interpreteur.Interpreter(lFormuleTraduite, _LangueSelectionnee, true, new ContainerGenerateurIdentifiantChamp(_Modele), _Modele, null,
                lModeleFichier is not null ? OptionRegionaleHelper.GetNumberFormatInfo(lModeleFichier) : null,
                lModeleFichier is not null ? OptionRegionaleHelper.GetDateTimeFormatInfo(lModeleFichier) : null);

            if (!lRetour.IsOperationReussie)
            {
                IsRespected = false;
                Description = string.Format(Traduction.rs_FormuleInvalide0, _Formule()) + Environment.NewLine + lRetour.MessageErreur;
                // Returning here skips the SQL check, which needs a successfully parsed formula in
                // lRetour.Retour.
                return;
            }
            
            // The second argument tells the check whether this model can translate to SQL for
            // project execution.
            if (!lRetour.Retour.IsFormuleEntierementCompatibleSQL(EnumTypeExecution.Projet, _Modele.IsTraductionSQLPossible(EnumTypeExecution.Projet)))
            {
                IsRespected = false;
                Description = string.Format(Traduction.rs_FormuleIncompatibleSQL, _Formule());
            }
        }
    }
}

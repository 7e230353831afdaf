/*
 * Checks report field formulas, and fills filter values for a report. ReportFormuleChampValidator
 * adds report checks on top of the base formula check: referenced report fields must be active,
 * referenced fields must exist in the owner, and Excel formulas may only name report fields.
 * ReportFilterValueVM refreshes a field's possible values from a ReportExecutableBase. It prepares
 * formulas, attributes, variables, correspondence tables and spreadsheet zones in a shared value
 * retriever. Multi-reports go to the builder generator, and all other reports fall back to the
 * base refresh. It also builds the context filter from the report's where filter, and a group of
 * the earlier AND-sibling filters.
 */
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.MyEnum;
using MyBuilder.BI.MyPreference.Classe;
using MyBuilder.Engine.Moteur;
using MyBuilder.Engine.Moteur.Helper;
using MyBuilder.Engine.MyEnum;
using MyBuilder.RUI.Module.Interne;
using MyBuilder.RUI.UndoRedo;
using MyBuilder.RUI.View.Control.FormaterNombreConfiguration.Structure;
using MyBuilder.RUI.View.ListeReport;
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyException.FW.MyEnum;
using GalroVik.FW.Helper;
using GalroVik.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Caracteristique;
using MyKernel.BI.Execution;
using MyKernel.BI.Execution.Classe;
using MyKernel.BI.Execution.Formule;
using MyKernel.BI.Execution.Generateur;
using MyKernel.BI.Execution.Helper;
using MyKernel.BI.Execution.Interface;
using MyKernel.BI.Execution.Regex;
using MyKernel.BI.Moteur.MyEnum;
using MyKernel.BI.MyPreference;
using MyKernel.BI.Securite.Classe;
using MyKernel.Engine.Execution;
using MyKernel.Engine.Execution.Interface;
using MyKernel.Engine.Moteur.Classe;
using MyKernel.Engine.Moteur.Helper;
using MyKernel.RUI;
using MyKernel.RUI.Commun;
using MyKernel.RUI.Commun.Dictionnaire;
using MyKernel.RUI.Commun.EventArg;
using MyKernel.RUI.Commun.Helper;
using MyKernel.RUI.Commun.InterneRUI.Helper;
using MyKernel.RUI.Commun.Module;
using MyKernel.RUI.Commun.Regle;
using MyKernel.RUI.Interface;
using MyKernel.RUI.OutilsChamp.AffichageConfiguration;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using MyTableur.FW.FW.Classe;
using MyTableur.FW.FW.Interface;
using MyTableur.FW.FW.MyEnum;
using MyTableur.FW.FW.Struct;
using MyTranslation.FW;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Validates formulas of report fields in the execution mode that uses a spreadsheet.
/// </summary>
internal sealed class ReportFormuleChampValidator : FormuleValide<ChampReport>
{
    public ReportFormuleChampValidator(IProprieteChampCalculedVM<ChampReport> vueModeleParent, ContainerGenerateurIdentifiantChamp container,
                                       Boolean useLesAutresChampsDuFiltreCourrant)
       : base(vueModeleParent, container, null, useLesAutresChampsDuFiltreCourrant, EnumTypeExecution.AvecTableuir)
    {
    }



    /// <summary>
    /// Stops at the first failing check and returns its error, so at most one problem is reported
    /// per call.
    /// </summary>
    protected override IRetourAvecErreur VerifierFormuleChamp(Champ c)
    {
        // A field that is not active passes without any check of its formula.
        if (!_Parent.ObjetBinded.IsActif)
        {
            return RetourAvecErreur.OperationReussie;
        }

        IRetourAvecErreur controle = base.VerifierFormuleChamp(c);
        if (!controle.IsOperationReussie)
        {
            return controle;
        }

        // The formula is interpreted against the field provider and the field's owner; an
        // interpretation failure is returned as is.
        var retour = Interpreteur.Interpreter(c.TexteFormule, false, _FournisseurChamp, c.Owner, null, null, null);
        if (!retour.IsOperationReussie)
        {
            return retour;
        }

        // Collects every field referenced anywhere in the interpreted formula.
        List<Champ> champList = retour.Retour.EnumererFormulesChamp().Select(p => p.Champ).ToList();
        // Only referenced fields that are ChampReport are checked for being active; other field
        // types pass this test.
        if (champList.OfType<ChampReport>().Any(p => p.IsActif == false))
        {
            return new RetourAvecErreur(false, Traduction.rs_TousLesChampsDuReportUtilisesNeSontPasActifs);
        }

        // A referenced field is missing when its identifier does not resolve in the owner of the
        // field being validated; the error names that first missing field.
        Champ? introuvableChamp = champList.FirstOrDefault(p => c.Owner.GetChampByIdentifiant<Champ>(p.Identifiant) is null);
        if (introuvableChamp is not null)
        {
            return new RetourAvecErreur(false, string.Format(Traduction.rs_ChpIntrouvable, introuvableChamp.Nom));
        }

        // The owner of the bound object must be a ReportExecutableBase, or the cast throws; the
        // list holds the names of its report fields.
        List<string> champReportList = ((ReportExecutableBase)_Parent.ObjetBinded.Owner).GetChampsReport(true, false, true).Select(p => p.Nom).ToList();
        foreach (FormuleExcel formuleExcel in retour.Retour.EnumererFormuleUniquementExcel().OfType<FormuleExcel>())
        {
            // Each field name found in the Excel text must equal a report field name exactly. For
            // example, if the report has only "Quantite", a reference to "Prix" fails. The error
            // names the validated field, not the missing reference.
            foreach (string champTableur in RegexHelper.GetChampPourTableur(formuleExcel.TexteFormuleExcel).ToList())
            {
                if (champReportList.All(p => p != champTableur))
                {
                    return new RetourAvecErreur(false, string.Format(Traduction.rs_FormuleExcelChampXInvalideTousChampsFormuleDoiventEtrPresentsDansReport, c.Nom));
                }
            }
        }

        return RetourAvecErreur.OperationReussie;
    }
}

internal sealed partial class ReportFilterValueVM : FiltreValeurVM
{
    /// <summary>
    /// The report whose source, users, type and sub-reports drive all the overrides below.
    /// </summary>
    private readonly ReportExecutableBase _ReportExecutableBase;

    /// <summary>
    /// The server configuration passed to the base is null unless the report source is a
    /// SourceReportProjetBase.
    /// </summary>
    public ReportFilterValueVM(Filtre vueModele,
                               FiltreReportVM2 parent,
                               ContainerGenerateurIdentifiantChamp container,
                               PreferenceBase preferences,
                               WorkerManager workerManager,
                               Boolean isTenirCompteFiltrePrecedent,
                               ReportExecutableBase reportExecutableBase)
       : base(vueModele, parent, container, preferences, workerManager, isTenirCompteFiltrePrecedent, (reportExecutableBase.Source as SourceReportProjetBase)?.GetConfigurationServeur(), reportExecutableBase.Gestionnaire, EnumTypeExecution.AvecTableuir, reportExecutableBase.Source.GetGestionUtilisateurs(), reportExecutableBase.Source.GetUtilisateurLogged())
    {
        _ReportExecutableBase = reportExecutableBase;
    }


    /// <summary>
    /// Works on a one-field list, so every retriever step below fills values for that single field
    /// only.
    /// </summary>
    protected override RetourAvecErreur<IEnumerable<RetourAvecListErreur<Enregistrement>>> RafraichirValeurChamp(RecuperateurValeurs recuperateurValeur, IModeleSource source, BaseDeDonnee bdd, Champ champ, FiltreGroupe filtreGroupe, ContainerGenerateurIdentifiantChamp container)
    {
        #region Traitement fonctionnement Builder

        IReadOnlyTableCorrespondanceOwner projet = source.GetProjet();
        GestionUtilisateurs gestion = _ReportExecutableBase.Source.GetGestionUtilisateurs();
        Utilisateur utilisateur = _ReportExecutableBase.Source.GetUtilisateurLogged();

        //Générer les formules nécessaires
        ExecutionHelper.GenererFormuleFiltreGroupe(filtreGroupe, container, source, projet, true, source.IsTraductionSQLPossible(EnumTypeExecution.AvecTableuir), EnumTypeExecution.AvecTableuir);
        // Formulas for the filter group and the calculated field must exist before the retriever
        // is filled.
        ExecutionHelper.GenererFormulesChampsCalculed(champ, true, true, source, _ReportExecutableBase.IsMultiReport, projet, source.IsTraductionSQLPossible(EnumTypeExecution.AvecTableuir), EnumTypeExecution.AvecTableuir, true);

        List<Champ> listeChamps = new List<Champ>()
        {
            champ
        };

        // Attributes, variables, database name and correspondence tables are loaded only for a
        // project source; each fill step runs before its matching assignment.
        if (_ReportExecutableBase.Source is SourceReportProjetBase sourceProjet)
        {
            //Remplir le récupérateur des zones
            recuperateurValeur.RemplirRecuperateurValeursAttributs(utilisateur, listeChamps, filtreGroupe, null);
            recuperateurValeur.AffecterValeursAttributs(filtreGroupe, null, listeChamps);
            recuperateurValeur.RemplirRecuperateurValeursVariables(listeChamps, bdd, filtreGroupe, null);
            recuperateurValeur.AffecterValeursVariables(filtreGroupe, null, listeChamps);
            RecuperateurValeursNomBaseDeDonneeUtilisationHelper.RecupererValeursNomBaseDeDonnee(bdd?.Nom, filtreGroupe, null, listeChamps);

            // A correspondence table load failure ends the refresh with that error, converted to
            // the return type.
            RetourAvecErreur controleTableCorres = PersistanceProjetHelper.ChargerTableDeCorrespondance(listeChamps, filtreGroupe, null, sourceProjet.GetPersistance().GetPersistance());
            if (!controleTableCorres.IsOperationReussie)
            {
                return controleTableCorres.ToRetour<IEnumerable<RetourAvecListErreur<Enregistrement>>>();
            }

            recuperateurValeur.RemplirTableDeCorrespondances(listeChamps, filtreGroupe, null);
        }

        // The spreadsheet connection is disposed when the block ends, including on the early
        // returns inside it.
        using (var tableur = FabriqueTableur.SeConnecter(TableurRUI.TableurPourExecution, EnumFiger.ToutDansFormule, false, true))
        {
            if (!tableur.IsOperationReussie)
            {
                return tableur.ToRetour<IEnumerable<RetourAvecListErreur<Enregistrement>>>();
            }

            // Hands back the connection already opened above, so the factory given to the zone
            // fill does not open another one.
            RetourAvecErreurDisposable<TableurBase> controleFabricationTableur() => tableur;

            // One zone formula for each field in the list, with no sort.
            IEnumerable<FormuleExecutionValeursZone> listeFormuleZone = listeChamps.Select(p => new FormuleExecutionValeursZone(p.Calcul, p.Type, p.Agregation, p.Identifiant, p.FormuleTelbeZa, null, EnumTri.Aucun, null, false, null));
            // The nomenclature flag is true only when the report type is Nomenclature.
            RetourAvecErreur generateurRecuperateurZone = recuperateurValeur.RemplirRecuperateurValeursZonesReport(MemoiseurHelper.Memoiser<RetourAvecErreurDisposable<TableurBase>>(controleFabricationTableur), tableur.Retour.GetCelluleActiveAvanced(), _ReportExecutableBase.TypeReport == EnumTypeReport.Nomenclature, filtreGroupe, null, listeFormuleZone);
            if (!generateurRecuperateurZone.IsOperationReussie)
            {
                return generateurRecuperateurZone.ToRetour<IEnumerable<RetourAvecListErreur<Enregistrement>>>();
            }
            // The last flag is false, and the Excel flag is true only when the execution
            // spreadsheet is Excel.
            recuperateurValeur.AffecterValeursZonesReport(filtreGroupe, null, listeChamps, TableurRUI.TableurPourExecution == EnumTableur.Excel, false);
            //Pour builder, on vient ajouter le traitement de formule pour supporter les architectureChampGlobale

            if (_ReportExecutableBase.IsMultiReport)
            {
                // The active cell is taken once and shared by every sub-report's formula
                // generation.
                IMyRange currentRange = tableur.Retour.GetCelluleActiveAvanced();

                // Model-field formulas for all sub-reports are generated before any sub-report
                // fills the retriever with its own where and having filters.
                var creationFormuleReport = GenerateurFormuleReportHelper.GenererToutesLesFormulesChampsModeles(recuperateurValeur, true, _ReportExecutableBase.SousReportList.ToArray());
                if (!creationFormuleReport.IsOperationReussie)
                {
                    return creationFormuleReport.ToRetour<IEnumerable<RetourAvecListErreur<Enregistrement>>>();
                }

                // Sub-reports are processed in list order, and the first failure stops the loop.
                foreach (ReportExecutableBase sousReport in _ReportExecutableBase.SousReportList)
                {
                    var generateurFormuleSousReport = GenerateurFormuleReportHelper.GenererToutesLesFormules_AvecRemplirRecuperateur(sousReport, recuperateurValeur, gestion, utilisateur, sousReport.FiltreWhere, sousReport.FiltreHaving, false, tableur.Retour, currentRange, TableurRUI.TableurPourExecution == EnumTableur.Excel);
                    if (!generateurFormuleSousReport.IsOperationReussie)
                    {
                        return generateurFormuleSousReport.ToRetour<IEnumerable<RetourAvecListErreur<Enregistrement>>>();
                    }
                }

                // The preferences must be a PreferenceBuilder, or the cast throws.
                int _MaxAllowedMemory = ((PreferenceBuilder)_Preferences).MaxAllowedMemory;
                // Returns inside the using block, so the spreadsheet is disposed only after the
                // builder refresh finishes.
                return GenerateurRafraichirValeurChampBuilder.RafraichirValeursChamp(recuperateurValeur, _ReportExecutableBase, champ, filtreGroupe, false, _Configuration, gestion, utilisateur, _MaxAllowedMemory);
            }
        }
        #endregion Traitement fonctionnement Builder

        // Single reports reach the base refresh after the preparation above, once the spreadsheet
        // has already been disposed.
        return base.RafraichirValeurChamp(recuperateurValeur, source, bdd, champ, filtreGroupe, container);
    }

    protected override FiltreGroupe GetFiltreContexte()
    {
        GestionUtilisateurs gestionUtilisateurs = _ReportExecutableBase.Source.GetGestionUtilisateurs();
        Utilisateur utilisateur = _ReportExecutableBase.Source.GetUtilisateurLogged();

        // A fresh group, filled with the report's where filter for the logged user.
        FiltreGroupe contexteFiltre = new FiltreGroupe("Filtre contexte", null);
        _ReportExecutableBase.RemplirFiltreWherePourExecution(contexteFiltre, false, gestionUtilisateurs, utilisateur);

        return contexteFiltre;
    }

    protected override FiltreGroupe GetFiltresPrecedent()
    {
        //on remplie les précédents filtres
        FiltreGroupe groupe = new FiltreGroupe();

        // The group stays empty unless previous filters count, a parent group exists, and that
        // group combines its filters with AND.
        if (base.IsTenirCompteFiltrePrecedent && _GroupeParent is not null && _GroupeParent.Operateur == EnumOperateurLogique.Et)
        {
            // Zone header names from the spreadsheet; if the connection fails, the list stays
            // empty and the filters are still added.
            List<string> enteteList = new List<string>();
            using (var tableur = FabriqueTableur.SeConnecter(TableurRUI.TableurPourExecution, EnumFiger.ToutDansFormule, false, false))
            {
                if (tableur.IsOperationReussie)
                {
                    enteteList.AddRange(tableur.Retour.GetZones().Select(p => p.Nom));
                }
            }

            // Takes the filters that come before this one in the parent list. For example, with A,
            // B (this one), C, only A is taken. If the identifier is not found, every filter is
            // taken.
            foreach (FiltreBase? controleFiltre in _GroupeParent.Liste.TakeWhile(p => p.Identifiant != _Identifiant).ToList())
            {
                // Adds each earlier filter to the group, using the zone header names.
                FiltreHaving(groupe, controleFiltre, enteteList);
            }
        }

        return groupe;
    }
}

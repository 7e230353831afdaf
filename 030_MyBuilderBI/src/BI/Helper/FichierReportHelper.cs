/*
 * Turns the text stored for a report file into a loaded report object. The text is parsed into a
 * persisted group, a report is built from the group's key, and the group is loaded into it.
 * Reports that depend on a model then need a source and a model, and their model complement is
 * loaded through the project manager. Detail reports also have their Where and Having filters
 * emptied. Each failure is returned as an error result instead of being thrown.
 */
using System;
using System.Linq;
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.Persistance.Classe;
using MyBuilder.BI.Persistance.Fabrique;
using MyBuilder.Engine.MyEnum;
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyKernel.BI.Persistance.Helper;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyTableur.FW.FW.Classe;
using MyTranslation.FW;

namespace MyBuilder.BI.BI.Helper
{
    public static class FichierReportHelper
    {
        public const string EXTENSION_MREX = ".mrex";

        public const string EXTENSION_MRE = ".mre";

        public const string FILE_DIALOG_EXTENSIONS_MREX = ".mre;.mrex";

        /// <summary>
        /// The translated label is joined directly to ".mre;.mrex", with no separator added here.
        /// </summary>
        public static string FileDialogFiltreFichierMrex => Traduction.rs_FichierReport + FILE_DIALOG_EXTENSIONS_MREX;

        private static RetourAvecErreur<GroupePersistantDico> CreerGroupeDicoDepuisCommentaire(string contenuMr)
        {
            // The parse result pairs the group with a flag; only the group is kept, and a failed
            // parse is forwarded with its errors.
            RetourAvecErreur<Tuple<GroupePersistantDico,bool>> retourGroupe =
                PersistanceReport.CreerGroupeDicoDepuisCommentaireStatic(contenuMr, false);
            if (!retourGroupe.IsOperationReussie)
                return new RetourAvecErreur<GroupePersistantDico>(null, retourGroupe);
            
            return retourGroupe.Retour.Item1;
        }

        public static RetourAvecErreur<ReportExecutableBase> StringMrFileVersReport(string stringMrFile, ManagerProjetBuilderBase managerConfiguration)
        {
            RetourAvecErreur<GroupePersistantDico> retourGroupe = CreerGroupeDicoDepuisCommentaire(stringMrFile);
            if (!retourGroupe.IsOperationReussie)
                return new RetourAvecErreur<ReportExecutableBase>(null, retourGroupe);
            
            return GroupeDicoReportVersReport(retourGroupe.Retour, managerConfiguration);
        }

        private static RetourAvecErreur<ReportExecutableBase> GroupeDicoReportVersReport(GroupePersistantDico groupePersistantRapport, ManagerProjetBuilderBase managerConfiguration)
        {
            ReportExecutableBase.IsGroupeMultiReport(groupePersistantRapport);
            
            // A group without a "Nom" key is loaded as the main report.
            bool isReportPrincipal = !groupePersistantRapport.Contains("Nom");

            // A missing type defaults to ReportTable, and the stored value goes through the
            // converter given by StructureTableau.
            EnumTypeReport typeReport =
                groupePersistantRapport.GetPropriete("TypeReport", "", EnumTypeReport.ReportTable,
                    StructureTableau.ConvertEnumTypeReportGrey);
            // Reports that use the model as the report skip the source, model and filter steps
            // below.
            bool isNonParametree = typeReport == EnumTypeReport.ModeleCommeRapport;
            ReportExecutableBase report = FabriqueReportAndCo.Fabriquer<ReportExecutableBase>(managerConfiguration, string.Empty, groupePersistantRapport.Cle);
            RetourAvecListErreur retour = report.Charger(groupePersistantRapport, EnumEnregistrerArgs.TousSauvesEnregistrerValeurEnDur, isReportPrincipal);
            if (!retour.IsOperationReussie)
            {
                // Without a call stack, the error messages are joined one per line under a
                // translated title; otherwise the whole failed result is forwarded.
                if (retour.PileAppel == null)
                {
                    return new RetourAvecErreur<ReportExecutableBase>(Traduction.rs_RapportPasImportedErreursSurvenuesLorsChargement, 
                        string.Join(Environment.NewLine, retour.Erreurs.Select(e => e.MsgErreur)));

                }
                return new RetourAvecErreur<ReportExecutableBase>(null, retour);
            }

            if (!isNonParametree)
            {
                // A report that depends on a model but has loaded without a source or a model is
                // rejected with a fixed message.
                if (report.Source == null || report.Modele is null)
                    return new RetourAvecErreur<ReportExecutableBase>((string)null, "Fichier rapport corrompu");

                // The complement is taken from the source for the report's model, and it must load
                // before the report is returned.
                ComplementModele complementSource = report.Source.GetComplementModele(report.Modele);
                IRetourAvecErreur retourVCharge = managerConfiguration.ChargerComplementModele(complementSource, report.Source.GetSource());
                if (!retourVCharge.IsOperationReussie)
                    return new RetourAvecErreur<ReportExecutableBase>(null, retourVCharge);

                // Detail reports come back with empty Where and Having filter lists, whatever the
                // file stored.
                if (report.ProprieteGenerale.IsDetail)
                {
                    report.FiltreWhere.Liste.Clear();
                    report.FiltreHaving.Liste.Clear();
                }
            }

            return new RetourAvecErreur<ReportExecutableBase>(report);
        }
    }
}

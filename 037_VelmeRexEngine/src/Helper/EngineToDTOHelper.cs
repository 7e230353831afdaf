/*
 * Converts engine results into DTOs tagged with a request id: KPI results, generic chart results,
 * condition value lists and default values, map results and text results. Chart and map data both
 * go through one private conversion that maps fields and records, and ToRecordDTO turns each
 * record into a RecordDTO tree by recursing into its nested other-group details. Alert handling
 * can run only in the generic chart path, and only for the last data set, while the map path
 * always turns it off. The condition helpers pick the first active field of a report center and
 * read that column from each record.
 */
using MyBuilder.BI.BI.Classe;
using VelmeRex.BI;
using VelmeRex.BI.Classe;
using VelmeRex.BI.Interface.Theme;
using VelmeRex.Engine.Moteur;
using VelmeRex.Engine.Result;
using GalroVik.FW.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Execution.Classe;
using MyKernel.BI.Securite.Classe;
using MyKernel.Engine.Moteur.Classe;
using MyKernel.Engine.Moteur.Interface;
using System.Linq;

namespace VelmeRex.Engine.Helper
{
    public static partial class EngineToDTOHelper
    {
        /// <summary>
        /// The main value is converted without a null check, so it must be present; a null main
        /// value fails inside the private value conversion.
        /// </summary>
        public static BI.Classe.DTO.ResultEngineKPIDTO ToDTO(this ResultEngineKPI kpi, string requestId)
        {
            var kpiDTO = new BI.Classe.DTO.ResultEngineKPIDTO(requestId, kpi.Titre)
            {
                ValeurPrincipale = kpi.ValeurPrincipale.ToDTO()
            };

            // Each optional comparison part is converted only when present; an absent part leaves
            // the DTO property at whatever its constructor set.
            if (kpi.Comparaison1Valeur != null)
                kpiDTO.Comparaison1Valeur = kpi.Comparaison1Valeur.ToDTO();

            if (kpi.Comparaison1Ecart != null)
                kpiDTO.Comparaison1Ecart = kpi.Comparaison1Ecart.ToDTO();

            if (kpi.Comparaison1Variation != null)
                kpiDTO.Comparaison1Variation = kpi.Comparaison1Variation.ToDTO();

            if (kpi.Comparaison1Completion != null)
                kpiDTO.Comparaison1Completion = kpi.Comparaison1Completion.ToDTO();

            if (kpi.Comparaison2Valeur != null)
                kpiDTO.Comparaison2Valeur = kpi.Comparaison2Valeur.ToDTO();

            if (kpi.Comparaison2Ecart != null)
                kpiDTO.Comparaison2Ecart = kpi.Comparaison2Ecart.ToDTO();

            if (kpi.Comparaison2Variation != null)
                kpiDTO.Comparaison2Variation = kpi.Comparaison2Variation.ToDTO();

            if (kpi.Comparaison2Completion != null)
                kpiDTO.Comparaison2Completion = kpi.Comparaison2Completion.ToDTO();

            kpiDTO.TendanceSymbole = kpi.TendanceSymbole;

            // Formatting and the trend symbol are copied as they are; the per-comparison trend
            // formats land in the Comparateur1 and Comparateur2 properties.
            kpiDTO.MiseEnFormePrincipale = kpi.MiseEnFormePrincipale;
            kpiDTO.MiseEnFormeTendanceComparateur1 = kpi.Comparaison1MiseEnFormeTendance;
            kpiDTO.MiseEnFormeTendanceComparateur2 = kpi.Comparaison2MiseEnFormeTendance;

            return kpiDTO;
        }

        private static BI.Classe.DTO.ResultValueDTO ToDTO(this ResultValue valeur)
        {
            return new BI.Classe.DTO.ResultValueDTO()
            {
                Valeur = valeur.Valeur,
                Type = valeur.Type,
                Masque = valeur.Masque
            };
        }

        public static BI.Classe.DTO.ResultGenericDTO ToResultGenericDTO(this ResultEngine valeurs, string requestId, bool isGererAlertes, IReadOnlyRecuperateurValeursUtilisation recuperateurValeurs, IThemeDashboard themeDashboard = null)
        {
            return new BI.Classe.DTO.ResultGenericDTO
                (
                    valeurs.ResultChart.Select((d, i) => ToDTO(d, isGererAlertes && i == valeurs.ResultChart.Count - 1, themeDashboard, recuperateurValeurs)).ToList(),
                    valeurs.Titre,
                    requestId
                );
        }

        private static BI.Classe.DTO.ResultGenericDataDTO ToDTO(ResultEngineData data, bool isGererAlertes, IThemeDashboard themeDashboard, IReadOnlyRecuperateurValeursUtilisation recuperateurValeurs)
        {
            var champs = data.Champs.Select(c => c.ToDTO()).ToList();

            // With alerts on, the records returned by MoteurAlertesCenter.GererAlertes are
            // converted instead of the raw ones; both branches convert each record through
            // ToRecordDTO.
            var enregistrements = isGererAlertes ? MoteurAlertesCenter.GererAlertes(ChampsAlertes(data.Champs), data.Enregistrements, themeDashboard, recuperateurValeurs).Select(x => ToRecordDTO(x)).ToList() : data.Enregistrements.Select(x => ToRecordDTO(x)).ToList();

            return new BI.Classe.DTO.ResultGenericDataDTO(champs, enregistrements);
        }

        public static BI.Classe.DTO.ResultEngineConditionDTO ToConditionDTO(ReportCenter condition, System.Collections.Generic.IEnumerable<Enregistrement> enregistrements, string requestId, bool afficherTout, BI.Classe.DTO.Enum.EnumSorter sorter, RecuperateurValeurs recuperateurValeurs, Utilisateur utilisateur)
        {
            // Uses the first visible (active) field. First throws if none is active. The index is the
            // field's position in the list of active fields, which is also its column in each record.
            var champ = condition.GetChampsReport(true, true, true).EnumererAvecIndex().First();
            
            object[] resultats;

            // Descending reverses the incoming order and does not sort. Both skip null records.
            if (sorter == BI.Classe.DTO.Enum.EnumSorter.Desc)
                resultats = enregistrements.Where(e => e != null).Select(enr => enr[champ.Index]).Reverse().ToArray();
            else
                resultats = enregistrements.Where(e => e != null).Select(enr => enr[champ.Index]).ToArray();

            var plusObjets = false;

            var objets = new object[0];

            int nbPlusObjets = 0;

            if (afficherTout)
                objets = resultats;
            else
            {
                // Limits the list to NbOccurencesVisibles entries. With 12 values and a limit of 5
                // the DTO gets 5 values, plusObjets true and nbPlusObjets 7; with 3 values it gets
                // all 3, false and 0. When afficherTout is set, the flag and count stay false and
                // 0.
                objets = resultats.Take(condition.ProprieteConditionCenter.NbOccurencesVisibles).ToArray();
                plusObjets = resultats.Length > condition.ProprieteConditionCenter.NbOccurencesVisibles;
                nbPlusObjets = resultats.Length - objets.Length;
            }
            
            return new BI.Classe.DTO.ResultEngineConditionDTO(new BI.Classe.DTO.ResultEngineChampDTO(champ.Element.Identifiant, champ.Element.Type), objets, requestId, plusObjets, nbPlusObjets);
        }

        public static BI.Classe.DTO.ResultEngineConditionValeurParDefautDTO ToValeurParDefautDTO(ReportCenter condition, object valeurParDefaut, bool isDynamic, string requestId)
        {
            // Same rule as the condition list: the first visible (active) field, or an exception if
            // there is none.
            var champ = condition.GetChampsReport(true, true, true).EnumererAvecIndex().First();

            // The default value and the dynamic flag pass through unchanged.
            return new BI.Classe.DTO.ResultEngineConditionValeurParDefautDTO(new BI.Classe.DTO.ResultEngineChampDTO(champ.Element.Identifiant, champ.Element.Type), requestId, valeurParDefaut, isDynamic);
        }

        public static BI.Classe.DTO.ResultMapDTO ToResultMapDTO(this ResultMap resultMap, string requestId)
        {
            // Map data never gets alert handling: each entry is converted with alerts off and no
            // theme.
            return new BI.Classe.DTO.ResultMapDTO(resultMap.ResultMapData.Select(d => d.ToDTO(false, null)).ToList(), resultMap.Titre, requestId);
        }


        private static BI.Classe.DTO.ResultMapDataDTO ToDTO(this ResultMapData data, bool isGererAlertes,IThemeDashboard themeDashboard)
        {
            // Wraps the map's fields and records in a ResultEngineData to reuse the generic
            // conversion, with no value retriever; only its fields and values are copied into the
            // map DTO.
            var resultatChart = ToDTO(new ResultEngineData(data.Champs, data.Enregistrements), isGererAlertes, themeDashboard, null);

            BI.Classe.DTO.ResultGenericDataDTO resultatRegroupement = null;

            // The grouping set is optional and converted the same way; without it the DTO gets
            // null.
            if (data.Regroupement != null)
                resultatRegroupement = ToDTO(data.Regroupement, isGererAlertes, themeDashboard, null);

            return new BI.Classe.DTO.ResultMapDataDTO(resultatChart.Champs, resultatChart.Valeurs, resultatRegroupement);
        }

        public static BI.Classe.DTO.ResultTextDTO ToResultTextDTO(this ResultText resultText, string requestId)
        {
            return new BI.Classe.DTO.ResultTextDTO(resultText.Titre, resultText.ContenuHTML, requestId);
        }

        internal static BI.Classe.DTO.RecordDTO ToRecordDTO(IReadOnlyEnregistrement enregistrement)
        {
            var valeurs = enregistrement.Select(v => v).ToArray();
            // Nested other-group records are converted recursively into child RecordDTOs, to any
            // depth; when a record has none the list is null, not empty.
            var autreGroupe = enregistrement.DetailGroupeAutre?.Select(d => ToRecordDTO(d)).ToList();
            return new BI.Classe.DTO.RecordDTO(valeurs, autreGroupe);
        }
    }
}

using System.Collections.Generic;
using MyBuilder.Engine.MyEnum;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

namespace MyBuilder.BI.BI.Classe
{
    public abstract partial class ReportExecutableBase
    {
        /// <summary>The field lists under their keys (ProprieteAutomatized Cle, CleGray).</summary>
        private IEnumerable<(List<ChampReport> Liste, string Cle, string CleGray)> ListesChampPersistees(EnumEnregistrerArgs args)
        {
            yield return (ChampSegments, "FieldSlicers", null);
            yield return (ChampLignes, "FieldRows", "ChampLigneList");
            yield return (ChampColonnes, "FieldColumns", "ChampColonneList");
            yield return (ChampListings, "FieldListings", "ChampListingList");
            yield return (ChampCellules, "FieldCells", "ChampCelluleList");
            yield return (ChampSeuilBas, "FieldLowLimit", null);
            yield return (ChampSeuilHaut, "FieldHightLimit", null);
            yield return (ChampRuptures, "FieldBreakings", "ChampRuptureList");
            yield return (ChampListeDeroulantes, "FieldComboLists", "ChampComboList");
            yield return (ChampInvites, "FieldPrompts", "ChampPromptList");
            yield return (ChampIndicateurs, "FieldIndicators", "ChampIndicateurList");
            if (args == EnumEnregistrerArgs.ExecutionTCPIP)
            {
                yield return (ChampMaitre, "FieldMaster", null);
            }
        }

        /// <summary>The property groups that the report's kind carries (ProprieteAutomatized ConditionCharger / ConditionEnregistrer).</summary>
        private IEnumerable<IEnregistrable> ProprietesPersistees()
        {
            yield return ProprieteGenerale;
            if (TypeReport.IsIn(EnumTypeReport.Listing, EnumTypeReport.ListingTcd)) yield return ProprieteListing;
            if (TypeReport.IsIn(EnumTypeReport.TableauCroise, EnumTypeReport.TableauCroiseTcd, EnumTypeReport.Waterfall)) yield return ProprieteGraphique;
            if (TypeReport == EnumTypeReport.Cellule) yield return ProprieteJauge;
            if (TypeReport.IsIn(EnumTypeReport.TableauCroise, EnumTypeReport.TableauCroiseTcd)) yield return ProprieteTableauCroise;
            if (TypeReport.IsIn(EnumTypeReport.ListeDeroulante, EnumTypeReport.Invite, EnumTypeReport.Liste, EnumTypeReport.SaisieLibre)) yield return ProprieteListe;
        }

        /// <summary>
        /// Loads what Enregistrer writes, as [ClasseAutomatized] describes it: PreCharger (source, model, sub-reports), the
        /// persisted properties, then PostCharger (filters and the kind-dependent fix-ups).
        /// </summary>
        public override RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            var retour = base.Charger(groupe, args, isChargerDepuisGray);
            var retourSource = PreCharger(groupe, args, isChargerDepuisGray);
            if (!retourSource.IsOperationReussie)
            {
                retour.Add(retourSource);
                return retour;
            }
            TypeReport = groupe.GetProprieteAndRemove<EnumTypeReport>("TypeReport", "EtatType", TypeReport);
            IdentifiantTblCroiseDynamique = groupe.GetProprieteAndRemove("TcdId", null, "");
            IdentifiantGraphique = groupe.GetProprieteAndRemove("GraphicID", "NomGraphe", "");
            IdentifiantReelGraphique = groupe.GetProprieteAndRemove("RealGraphicName", null, "");
            DispositionEntete = groupe.GetProprieteAndRemove("DispositionHeader", "DispositionFiltreRupture", EnumDispositionEnteteTableau.Aucun, ConvertEnumDispositionEnteteTableauGrey);
            IsSousReport = groupe.GetProprieteAndRemove("IsSubReport", "IsSousReport", false);
            Nom = groupe.GetProprieteAndRemove("Name", "Nom", Nom);
            IsConsolidation = groupe.GetProprieteAndRemove("IsConsolidation", null, false);
            IsMultiReport = groupe.GetProprieteAndRemove("IsMultiReports", "IsMultiReport", false);
            foreach (var propriete in ProprietesPersistees())
            {
                retour.AddRange(groupe.ChargerIEnregistrable(isChargerDepuisGray, args, propriete));
            }
            foreach (var (liste, cle, cleGray) in ListesChampPersistees(args))
            {
                retour.AddRange(groupe.GetListAndRemove(liste, isChargerDepuisGray, args, cle, cleGray, _ => FabriqueChampReport.Fabriquer<ChampReport>(this)));
            }
            retour.AddRange(PostCharger(groupe, args, isChargerDepuisGray));
            return retour;
        }

        /// <summary>Writes the report: PreEnregistrer, the persisted properties, then PostEnregistrer.</summary>
        public override void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            base.Enregistrer(groupe, args);
            PreEnregistrer(groupe, args);
            groupe.AjouterValeur(TypeReport, "TypeReport");
            if (ProprieteGenerale.IsTcd)
            {
                groupe.AjouterValeur(IdentifiantTblCroiseDynamique, "TcdId", "");
            }
            groupe.AjouterValeur(IsExecuteAvecJauge, "IsExecuteWithGauge", false);
            groupe.AjouterValeur(IsExecuteAvecGraphe, "IsExecuteWithGraph", false);
            groupe.AjouterValeur(HasRupture, "HasRupture", false);
            groupe.AjouterValeur(HasRuptureLigne, "HasRuptureLigne", false);
            groupe.AjouterValeur(HasRuptureColonne, "HasRuptureColonne", false);
            groupe.AjouterValeur(HasRuptureFeuille, "HasRuptureFeuille", false);
            groupe.AjouterValeur(IdentifiantGraphique, "GraphicName", "");
            groupe.AjouterValeur(IdentifiantGraphique, "GraphicID", "");
            groupe.AjouterValeur(IdentifiantReelGraphique, "RealGraphicName", "");
            groupe.AjouterValeur(NomZoneReportPersistance, "NameReportZone", "");
            groupe.AjouterValeur(DispositionEntete, "DispositionHeader", EnumDispositionEnteteTableau.Aucun);
            groupe.AjouterValeur(IsSousReport, "IsSubReport", false);
            groupe.AjouterValeur(Nom, "Name");
            groupe.AjouterValeur(IsConsolidation, "IsConsolidation", false);
            groupe.AjouterValeur(IsMultiReport, "IsMultiReports", false);
            foreach (var propriete in ProprietesPersistees())
            {
                groupe.AjouterIEnregistrable(args, propriete);
            }
            if (IsMultiReport)
            {
                groupe.AjouterIEnregistrable(args, ProprieteMultiReport);
            }
            foreach (var (liste, cle, _) in ListesChampPersistees(args))
            {
                groupe.AjouterFromList(args, liste, cle);
            }
            PostEnregistrer(groupe, args);
        }
    }
}

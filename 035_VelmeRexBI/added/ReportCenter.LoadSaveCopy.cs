using System.Collections.Generic;
using System.Linq;
using MyBuilder.Engine.MyEnum;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

namespace VelmeRex.BI.Classe
{
    /// <summary>
    /// The members that ClasseAutomatized generates for ReportCenter (no part holds the generator), as its attributes
    /// define them: its properties' defaults, after which PostInitialiser runs; the load of each saved property under its
    /// key (an empty key is the property's own class key), each under its condition (the chart settings for a pie,
    /// chart or waterfall, the listing settings for a listing, the map settings for a map, the trend for a KPI), then
    /// PostCharger; the save, after PreEnregistrer, under the same keys and conditions; and the copy, which accepts any
    /// ReportExecutableBase (CopyAccepteBase) and copies its own properties, after PreCopy, only from another
    /// ReportCenter (the related reports and conditions are not copyable). Its class key is the base's.
    /// </summary>
    public partial class ReportCenter
    {
        private const string CleIsDetailVide = "IsDetailEmpty";
        private const string CleFormatTitre = "TitleFormat";
        private const string CleIdRelatedReports = "IdRelatedReports";
        private const string CleTendanceKPI = "Trend";

        private bool IsGraphiqueCenter => TypeReport.IsIn(EnumTypeReport.Camembert, EnumTypeReport.Graphique, EnumTypeReport.Waterfall);
        private bool IsListingCenter => TypeReport.IsIn(EnumTypeReport.Listing);
        private bool IsCarte => TypeReport.IsIn(EnumTypeReport.Carte);
        private bool IsTendanceKPI => EnumTypeReport.KPI == TypeReport;

        protected override void Initialiser()
        {
            base.Initialiser();
            ProprieteGraphiqueCenter = new ProprieteGraphiqueCenter();
            ProprieteListingCenter = new ProprieteListingCenter();
            ProprieteCarte = new ProprieteCarte();
            IsDetailVide = true;
            ProprieteConditionCenter = new ProprieteConditionCenter();
            FormatTitre = new FormatTitre();
            IdRelatedReports = new List<string>();
            FillRelatedReports = new List<ReportCenter>();
            ConditionsDuReport = new List<ReportCenter>();
            TendanceKPI = new TendanceKPI();
            PostInitialiser();
        }

        public override RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            var retour = base.Charger(groupe, args, isChargerDepuisGray);
            if (!retour.IsOperationReussie)
            {
                return retour;
            }
            if (IsGraphiqueCenter)
            {
                retour.AddRange(groupe.ChargerIEnregistrable(isChargerDepuisGray, args, ProprieteGraphiqueCenter));
            }
            if (IsListingCenter)
            {
                retour.AddRange(groupe.ChargerIEnregistrable(isChargerDepuisGray, args, ProprieteListingCenter));
            }
            if (IsCarte)
            {
                retour.AddRange(groupe.ChargerIEnregistrable(isChargerDepuisGray, args, ProprieteCarte));
            }
            IsDetailVide = groupe.GetProprieteAndRemove(CleIsDetailVide, null, true);
            retour.AddRange(groupe.ChargerIEnregistrable(isChargerDepuisGray, args, ProprieteConditionCenter));
            retour.AddRange(groupe.ChargerIEnregistrable(isChargerDepuisGray, args, FormatTitre, CleFormatTitre));
            IdRelatedReports = groupe.GetListAndRemove(CleIdRelatedReports) ?? new List<string>();
            if (IsTendanceKPI)
            {
                retour.AddRange(groupe.ChargerIEnregistrable(isChargerDepuisGray, args, TendanceKPI, CleTendanceKPI));
            }
            retour.AddRange(PostCharger());
            return retour;
        }

        public override void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            PreEnregistrer(args);
            base.Enregistrer(groupe, args);
            if (IsGraphiqueCenter)
            {
                groupe.AjouterIEnregistrable(args, ProprieteGraphiqueCenter);
            }
            if (IsListingCenter)
            {
                groupe.AjouterIEnregistrable(args, ProprieteListingCenter);
            }
            if (IsCarte)
            {
                groupe.AjouterIEnregistrable(args, ProprieteCarte);
            }
            groupe.AjouterValeur(IsDetailVide, CleIsDetailVide, true);
            groupe.AjouterIEnregistrable(args, ProprieteConditionCenter);
            groupe.AjouterIEnregistrable(args, FormatTitre, false, CleFormatTitre);
            groupe.AjouterFromIList(IdRelatedReports, CleIdRelatedReports);
            if (IsTendanceKPI)
            {
                groupe.AjouterIEnregistrable(args, TendanceKPI, false, CleTendanceKPI);
            }
        }

        public override void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            if (elementACopier is ReportCenter source)
            {
                PreCopy(source);
            }
            base.Copy(elementACopier, copyArgs);
            if (elementACopier is not ReportCenter report)
            {
                return;
            }
            ProprieteGraphiqueCenter.Copy(report.ProprieteGraphiqueCenter, copyArgs);
            ProprieteListingCenter.Copy(report.ProprieteListingCenter, copyArgs);
            ProprieteCarte.Copy(report.ProprieteCarte, copyArgs);
            IsDetailVide = report.IsDetailVide;
            ProprieteConditionCenter.Copy(report.ProprieteConditionCenter, copyArgs);
            FormatTitre.Copy(report.FormatTitre, copyArgs);
            TendanceKPI.Copy(report.TendanceKPI, copyArgs);
        }
    }
}

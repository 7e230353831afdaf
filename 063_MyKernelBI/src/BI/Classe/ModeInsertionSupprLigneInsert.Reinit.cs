using System;
using MyCore.FW.Classe;
using MyException.FW.Classe;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

namespace MyKernel.BI.BI.Classe
{
    /// <summary>
    /// Le jour de la semaine où l'ETL en mise à jour réinitialise la table, quand il est choisi.
    /// </summary>
    public sealed partial class ModeInsertionSupprLigneInsert
    {
        private const string CleIsJourReinitETL = "IsJourReinitETL";
        private const string CleJourReinitETL = "JourReinitETL";

        public bool IsJourReinitETL { get; set; }

        public DayOfWeek JourReinitETL { get; set; }

        public override RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            IsJourReinitETL = groupe.GetProprieteAndRemove<bool>(CleIsJourReinitETL, null, false);
            JourReinitETL = (DayOfWeek)groupe.GetProprieteAndRemove<int>(CleJourReinitETL, null, (int)DayOfWeek.Monday);
            return base.Charger(groupe, args, isChargerDepuisGray);
        }

        public override void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            groupe.AjouterValeur(IsJourReinitETL, CleIsJourReinitETL, false);
            groupe.AjouterValeur((int)JourReinitETL, CleJourReinitETL, (int)DayOfWeek.Monday);
            base.Enregistrer(groupe, args);
        }

        public override void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            base.Copy(elementACopier, copyArgs);
            IsJourReinitETL = ((ModeInsertionSupprLigneInsert)elementACopier).IsJourReinitETL;
            JourReinitETL = ((ModeInsertionSupprLigneInsert)elementACopier).JourReinitETL;
        }
    }
}

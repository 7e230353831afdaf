/*
 * Holds one report or sub-report found in a workbook cell comment: its cell, its name, a display
 * label, and the server, source, folder and model settings read from its stored group. The static
 * factory reads those settings from a parsed group, fills in defaults where they are missing,
 * builds the label from the report title (or its type label), the cell location and the name, and
 * passes all of it to the constructor. The name, label, model id and sub-report flag cannot change
 * after construction. The server, source, folder, model name and cell stay settable.
 */
using System;
using MyBuilder.BI.Persistance.Helper;
using MyBuilder.BI.BI.Helper;
using MyBuilder.Engine.MyEnum;
using MyKernel.BI.Persistance.Helper;
using MyPersistance.FW.Persistance.Classe;
using MyTableur.FW.FW.Interface;
using MyTranslation.FW;

namespace MyBuilder.BI.BI.Classe
{
    public sealed class ItemModificationParLot
    {
        private string mNomServeur;
        
        private string mSource;
        
        private string mDossier;
        
        private readonly string mIdModele;
        
        private string mNomModele;

        private readonly string mLibelle;
        
        private readonly string mNom;

        private IMyRange mCellule;
        
        /// <summary>
        /// True when the item stands for one entry of a multi-report; the batch code then finds
        /// that entry again by matching Nom.
        /// </summary>
        private readonly bool mIsSousReport;

        /// <summary>
        /// No argument is checked here, so null values are stored as given; only the factory below
        /// needs a non-null cell.
        /// </summary>
        public ItemModificationParLot(bool isSousReport, IMyRange cellule, string nom, string libelle,
            string nomServeur, string source, string dossier, string idModele, string nomModele)
        {
            mIsSousReport = isSousReport;
            Cellule = cellule;
            mNom = nom;
            mLibelle = libelle;
            NomServeur = nomServeur;
            Source = source;
            Dossier = dossier;
            mIdModele = idModele;
            NomModele = nomModele;
        }

        public string NomServeur
        {
            get => mNomServeur;
            set => mNomServeur = value;
        }

        public string Source
        {
            get => mSource;
            set => mSource = value;
        }

        public string Dossier
        {
            get => mDossier;
            set => mDossier = value;
        }

        public string IdModele => mIdModele;

        public string NomModele
        {
            get => mNomModele;
            set => mNomModele = value;
        }

        public string Libelle => mLibelle;

        public string Nom => mNom;

        public IMyRange Cellule
        {
            get => mCellule;
            set => mCellule = value;
        }

        public bool IsSousReport => mIsSousReport;

        internal static ItemModificationParLot CreerDepuisGroupeReport(bool isSousReport,
            GroupePersistantDico groupeDetailReport, IMyRange cellule)
        {
            // A missing server property falls back to the translated local label, while the other
            // text properties fall back to an empty string.
            string nomServeur = groupeDetailReport.GetPropriete(GroupePersistantHelper.NOM_SERVEUR_SOURCE, null, Traduction.rs_Local);
            string source = groupeDetailReport.GetPropriete(GroupePersistantHelper.NOM_PROPRIETE_NOM,
                null, string.Empty);
            string dossier = groupeDetailReport.GetPropriete(GroupePersistantHelper.NOM_PROPRIETE_DOSSIER,
                null, string.Empty);
            string idModele = groupeDetailReport.GetPropriete(PersistanceReportHelper.NOM_PROPRIETE_ID_MODELE,
                null, string.Empty);
            string nomModele = groupeDetailReport.GetPropriete(PersistanceReportHelper.NOM_PROPRIETE_NOM_MODELE,
                null, string.Empty);
            // The report type matters only when no title text is found, because it then supplies
            // the label.
            EnumTypeReport typeReport = groupeDetailReport.GetPropriete("TypeReport", null, default(EnumTypeReport));
            string libelleReport = null;

            DonneePersistanteBase donnee;
            // A title may be stored as a nested group holding "Texte" or as a plain string
            // property; any other kind leaves the label null.
            if (groupeDetailReport.Contains("Titre"))
            {
                donnee = groupeDetailReport.GetDonnee("Titre");
                if (donnee is GroupePersistantDico groupeTitre)
                {
                    libelleReport = groupeTitre.GetPropriete("Texte", null);
                }
                else
                {
                    libelleReport = (donnee as ProprieteString)?.GetValeurString();
                }
            }
            // The name is read under "Name", with "Nom" passed as the second key, the same pair
            // the batch code uses to find sub-reports.
            string nom = groupeDetailReport.GetPropriete("Name", "Nom");
            // A null or empty title text falls back to the label of the report type.
            libelleReport = !string.IsNullOrEmpty(libelleReport)
                ? libelleReport
                : TypeReportHelper.GetLibelle(typeReport);
            // The cell must be non-null here. For example, the title "Ventes" on sheet "Feuil1" at
            // "B3" with the name "R1" gives "Ventes (Feuil1!B3) R1".
            libelleReport += " (" + cellule.NomFeuille + "!" + cellule.Adresse + ")";
            if (!string.IsNullOrEmpty(nom))
                libelleReport += " " + nom;
            return new ItemModificationParLot(isSousReport, cellule, nom, libelleReport, nomServeur,
                source, dossier, idModele, nomModele);
        }
    }
}

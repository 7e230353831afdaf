/*
 * Holds the formatting model of a TRP-type pivot table: a model name plus twenty-two Format
 * objects, one per pivot-table zone (row, column and indicator values, labels, sub-totals and
 * totals, two sparkline zones, break headers and the report title). The constructor fills every
 * slot with a fresh tagged Format, so the object is complete before Charger, Copy or GetFormat
 * touch it. Charger reads each Format from a GroupePersistantDico under a primary key and an
 * optional gray key, then realigns the sparkline borders on the indicator value format.
 * Enregistrer writes the same keys back, and Copy and CopierFormatTableauCroise duplicate the
 * zones one by one.
 */
#region Imports

using MyCore.FW.Classe;
using MyException.FW.Classe;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.Classe;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyTableur.FW.FW.MyEnum;
#endregion

namespace MyBuilder.BI.BI.Classe
{
    /// <summary>
    /// Paramaètres des tableaux croisés utilisateur de type TRP
    /// </summary>
    [ClasseAutomatized(Cle = ConstantePersistance.CLE_FORMAT_PIVOT_TABLE, HasPostCharger = true, InitialiserAuCharger = false)]
    public sealed class FormatTableauCroise: ICopyable, IEnregistrable
    {
        #region Members

        /// <summary>
        /// Model name. InitialiserSiNull sets it to DEFAULT_REPORT_FORMAT_NDQ, Charger falls back
        /// to that same constant when the key is absent, and Enregistrer writes it on every save.
        /// </summary>
        private string _nomModeleFormat;
        /// <summary>
        /// Row zone formats (value, sub-total, total, label), exposed through properties with
        /// private setters and persisted under the CLE_ROW_* keys with CLE_PIVOT_TABLE_ROW_* as the
        /// gray keys.
        /// </summary>
        private Format _ligneValeur;
        private Format _ligneSsTotal;
        private Format _ligneTotal;
        private Format _ligneLibelle;

        /// <summary>
        /// Column zone formats, the same four kinds as the rows, persisted under the CLE_COLUMN_*
        /// keys with CLE_PIVOT_TABLE_COLUMN_* as the gray keys.
        /// </summary>
        private Format _colonneValeur;
        private Format _colonneSsTotal;
        private Format _colonneTotal;
        private Format _colonneLibelle;

        /// <summary>
        /// Nine indicator formats: the plain value, then sub-totals and totals by row, by column
        /// and crossed, and totals of sub-totals. _indicValeur is also the border source that
        /// SetFormatSparkline copies onto both sparkline formats after a load.
        /// </summary>
        private Format _indicValeur;
        private Format _indicSsTotalLigne;
        private Format _indicSsTotalColonne;
        private Format _indicSsTotalCroise;
        private Format _indicTotalLigne;
        private Format _indicTotalColonne;
        private Format _indicTotalSsTotalLigne;
        private Format _indicTotalSsTotalColonne;
        private Format _indicTotalCroise;
        /// <summary>
        /// The two sparkline formats have no property, so the persistence attribute sits on the
        /// field and the rest of the class reads and writes these fields directly. Their
        /// ConditionEnregistrer goes with Enregistrer, which writes these two keys only for
        /// ExecutionTCPIP.
        /// </summary>
        [ProprieteAutomatized(Cle = ConstantePersistance.CLE_SPARKLINE_LINE, ValeurParDefaut = ConstantePersistance.NEW_FORMAT_SPARKLINE_LIGNE, TypeDeCopie = EnumCasDeCopie.TypeDObjet, ConditionEnregistrer = ConstantePersistance.CONDITION_SPARKLINE)]
        private Format _sparklineLine;
        [ProprieteAutomatized(Cle = ConstantePersistance.CLE_SPARKLINE_COLUMN, ValeurParDefaut = ConstantePersistance.NEW_FORMAT_SPARKLINE_COLONNE, TypeDeCopie = EnumCasDeCopie.TypeDObjet, ConditionEnregistrer = ConstantePersistance.CONDITION_SPARKLINE)]
        private Format _sparklineColumn;

        /// <summary>
        /// Label and value formats of the break (rupture) header, persisted under CLE_RUPTURE_*
        /// with CLE_PIVOT_TABLE_RUPTURE_* as the gray keys.
        /// </summary>
        private Format _libelleEntete;
        private Format _valeurEntete;

        /// <summary>
        /// Report title format. It is the only property-backed format with no gray key: its
        /// attribute has no CleGray and Charger passes null in its place.
        /// </summary>
        private Format _titreReport;
        #endregion

        #region Constructor


        /// <summary>
        /// Constructeur
        /// </summary>
        public FormatTableauCroise()
        {
            // Builds every Format up front, so the property getters never return null and Charger,
            // Copy and SetFormatSparkline can dereference them without checks.
            this.InitialiserSiNull();
        }
        #endregion

        #region Property

        /// <summary>
        /// Nom du format
        /// </summary>
        [ProprieteAutomatized(Cle = ConstantePersistance.CLE_FORMAT_NAME, ValeurParDefaut = ConstantePersistance.DEFAULT_REPORT_FORMAT_NDQ, IsToujoursEnregistrer = true)]
        public string NomModeleFormat
        {
            get
            {
                return this._nomModeleFormat;
            }
            set
            {
                // No validation: null or any string is stored as given and written as-is by
                // Enregistrer.
                this._nomModeleFormat = value;
            }
        }

        /// <summary>
        /// Format des valeurs
        /// </summary>
        [ProprieteAutomatized(Cle = ConstantePersistance.CLE_ROW_VALUE, CleGray = ConstantePersistance.CLE_PIVOT_TABLE_ROW_VALUE, ValeurParDefaut = ConstantePersistance.NEW_FORMAT_LIGNE_VALEUR, TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
        public Format LigneValeur
        {
            get
            {
                return this._ligneValeur;
            }

            // The setter is private, as on every Format property here. Only InitialiserSiNull and
            // the object initializer in CopierFormatTableauCroise replace the reference. Outside
            // code can only change the returned Format in place or copy into it through Copy.
            private set
            {
                this._ligneValeur = value;
            }
        }

        /// <summary>
        /// Format des sous-totaux sur les lignes
        /// </summary>
        [ProprieteAutomatized(Cle = ConstantePersistance.CLE_ROW_SUB_TOTAL, CleGray = ConstantePersistance.CLE_PIVOT_TABLE_ROW_SUB_TOTAL, ValeurParDefaut = ConstantePersistance.NEW_FORMAT_LIGNE_SUB_TOTAL, TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
        public Format LigneSsTotal
        {
            get
            {
                return this._ligneSsTotal;
            }

            private set
            {
                this._ligneSsTotal = value;
            }
        }

        /// <summary>
        /// Format des totaux sur les lignes
        /// </summary>
        [ProprieteAutomatized(Cle = ConstantePersistance.CLE_ROW_TOTAL, CleGray = ConstantePersistance.CLE_PIVOT_TABLE_ROW_TOTAL,ValeurParDefaut = ConstantePersistance.NEW_FORMAT_LIGNE_TOTAL, TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
        public Format LigneTotal
        {
            get
            {
                return this._ligneTotal;
            }

            private set
            {
                this._ligneTotal = value;
            }
        }

        /// <summary>
        /// Format des libellés sur les lignes
        /// </summary>
        [ProprieteAutomatized(Cle = ConstantePersistance.CLE_ROW_LABEL, CleGray = ConstantePersistance.CLE_PIVOT_TABLE_ROW_LABEL, ValeurParDefaut = ConstantePersistance.NEW_FORMAT_LIGNE_LIBELLE, TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
        public Format LigneLibelle
        {
            get
            {
                return this._ligneLibelle;
            }

            private set
            {
                this._ligneLibelle = value;
            }
        }   

        /// <summary>
        /// Format des valeurs
        /// </summary>
        [ProprieteAutomatized(Cle =  ConstantePersistance.CLE_COLUMN_VALUE,CleGray =  ConstantePersistance.CLE_PIVOT_TABLE_COLUMN_VALUE,ValeurParDefaut = ConstantePersistance.NEW_FORMAT_COLONNE_VALEUR,TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
        public Format ColonneValeur
        {
            get
            {
                return this._colonneValeur;
            }

            private set
            {
                this._colonneValeur = value;
            }
        }

        /// <summary>
        /// Format des sous-totaux sur les colonnes
        /// </summary>
        [ProprieteAutomatized(Cle = ConstantePersistance.CLE_COLUMN_SUB_TOTAL, CleGray = ConstantePersistance.CLE_PIVOT_TABLE_COLUMN_SUB_TOTAL, ValeurParDefaut = ConstantePersistance.NEW_FORMAT_COLONNE_SUB_TOTAL, TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
        public Format ColonneSsTotal
        {
            get
            {
                return this._colonneSsTotal;
            }

            private set
            {
                this._colonneSsTotal = value;
            }
        }
        
        /// <summary>
        /// Format des totaux sur les colonnes
        /// </summary>
        [ProprieteAutomatized(Cle = ConstantePersistance.CLE_COLUMN_TOTAL, CleGray = ConstantePersistance.CLE_PIVOT_TABLE_COLUMN_TOTAL, ValeurParDefaut = ConstantePersistance.NEW_FORMAT_COLONNE_TOTAL, TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
        public Format ColonneTotal
        {
            get
            {
                return this._colonneTotal;
            }

            private set
            {
                this._colonneTotal = value;
            }
        }

        /// <summary>
        /// Format des libellés sur les colonnes
        /// </summary>
        [ProprieteAutomatized(Cle = ConstantePersistance.CLE_COLUMN_LABEL, CleGray = ConstantePersistance.CLE_PIVOT_TABLE_COLUMN_LABEL, ValeurParDefaut = ConstantePersistance.NEW_FORMAT_COLONNE_LIBELLE, TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
        public Format ColonneLibelle
        {
            get
            {
                return this._colonneLibelle;
            }

            private set
            {
                this._colonneLibelle = value;
            }
        }
        
        /// <summary>
        /// Format valeur des indicateurs
        /// </summary>
        [ProprieteAutomatized(Cle = ConstantePersistance.CLE_INDIC_VALUE, CleGray = ConstantePersistance.CLE_PIVOT_TABLE_INDIC_VALUE, ValeurParDefaut = ConstantePersistance.NEW_FORMAT_INDIC_VALEUR, TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
        public Format IndicValeur
        {
            get
            {
                return this._indicValeur;
            }

            private set
            {
                this._indicValeur = value;
            }
        }

        /// <summary>
        /// Format des sous-totaux sur les indicateurs en ligne
        /// </summary>
        [ProprieteAutomatized(Cle = ConstantePersistance.CLE_INDIC_SUB_TOTAL_ROW, CleGray = ConstantePersistance.CLE_PIVOT_TABLE_INDIC_SUB_TOTAL_ROW, ValeurParDefaut = ConstantePersistance.NEW_FORMAT_INDIC_SUB_TOTAL_LIGNE, TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
        public Format IndicSsTotalLigne
        {
            get
            {
                return this._indicSsTotalLigne;
            }

            private set
            {
                this._indicSsTotalLigne = value;
            }
        }

        /// <summary>
        /// Format des sous-totaux sur les indicateurs en colonne
        /// </summary>
        [ProprieteAutomatized(Cle = ConstantePersistance.CLE_INDIC_SUB_TOTAL_COLUMN, CleGray = ConstantePersistance.CLE_PIVOT_TABLE_INDIC_SUB_TOTAL_COLUMN, ValeurParDefaut = ConstantePersistance.NEW_FORMAT_INDIC_SUB_TOTAL_COLONNE, TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
        public Format IndicSsTotalColonne
        {
            get
            {
                return this._indicSsTotalColonne;
            }

            private set
            {
                this._indicSsTotalColonne = value;
            }
        }

        /// <summary>
        /// Format des sous-totaux sur les indicateurs croisés
        /// </summary>
        [ProprieteAutomatized(Cle = ConstantePersistance.CLE_INDIC_SUB_TOTAL_CROSSED, CleGray = ConstantePersistance.CLE_PIVOT_TABLE_INDIC_SUB_TOTAL_CROSSED, ValeurParDefaut = ConstantePersistance.NEW_FORMAT_INDIC_SUB_TOTAL_CROISE, TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
        public Format IndicSsTotalCroise
        {
            get
            {
                return this._indicSsTotalCroise;
            }

            private set
            {
                this._indicSsTotalCroise = value;
            }
        }

        /// <summary>
        /// Format des totaux sur les indicateurs en ligne
        /// </summary>
        [ProprieteAutomatized(Cle = ConstantePersistance.CLE_INDIC_TOTAL_ROW, CleGray = ConstantePersistance.CLE_PIVOT_TABLE_INDIC_TOTAL_ROW, ValeurParDefaut = ConstantePersistance.NEW_FORMAT_INDIC_TOTAL_LIGNE, TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
        public Format IndicTotalLigne
        {
            get
            {
                return this._indicTotalLigne;
            }

            private set
            {
                this._indicTotalLigne = value;
            }
        }

        /// <summary>
        /// Format des totaux sur les indicateurs en colonne
        /// </summary>
        [ProprieteAutomatized(Cle = ConstantePersistance.CLE_INDIC_TOTAL_COLUMN, CleGray = ConstantePersistance.CLE_PIVOT_TABLE_INDIC_TOTAL_COLUMN, ValeurParDefaut = ConstantePersistance.NEW_FORMAT_INDIC_TOTAL_COLONNE, TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
        public Format IndicTotalColonne
        {
            get
            {
                return this._indicTotalColonne;
            }

            private set
            {
                this._indicTotalColonne = value;
            }
        }

        /// <summary>
        /// Format des sous-totaux sur les Totaux indicateurs en ligne
        /// </summary>
        [ProprieteAutomatized(Cle = ConstantePersistance.CLE_INDIC_TOTAL_SUB_TOTAL_ROW, CleGray = ConstantePersistance.CLE_PIVOT_TABLE_INDIC_TOTAL_SUB_TOTAL_ROW, ValeurParDefaut = ConstantePersistance.NEW_FORMAT_INDIC_TOTAL_SUB_TOTAL_LIGNE, TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
        public Format IndicTotalSsTotalLigne
        {
            get
            {
                return this._indicTotalSsTotalLigne;
            }

            private set
            {
                this._indicTotalSsTotalLigne = value;
            }
        }

        /// <summary>
        /// Format des sous-totaux sur les Totaux indicateurs en colonne
        /// </summary>
        [ProprieteAutomatized(Cle = ConstantePersistance.CLE_INDIC_TOTAL_SUB_TOTAL_COLUMN, CleGray = ConstantePersistance.CLE_PIVOT_TABLE_INDIC_TOTAL_SUB_TOTAL_COLUMN, ValeurParDefaut = ConstantePersistance.NEW_FORMAT_INDIC_TOTAL_SUB_TOTAL_COLONNE, TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
        public Format IndicTotalSsTotalColonne
        {
            get
            {
                return this._indicTotalSsTotalColonne;
            }

            private set
            {
                this._indicTotalSsTotalColonne = value;
            }
        }

        /// <summary>
        /// Format des totaux sur les Totaux indicateurs croisés
        /// </summary>
        [ProprieteAutomatized(Cle = ConstantePersistance.CLE_INDIC_TOTAL_CROSSED, CleGray = ConstantePersistance.CLE_PIVOT_TABLE_INDIC_TOTAL_CROSSED, ValeurParDefaut = ConstantePersistance.NEW_FORMAT_INDIC_TOTAL_CROISE, TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
        public Format IndicTotalCroise
        {
            get
            {
                return this._indicTotalCroise;
            }

            private set
            {
                this._indicTotalCroise = value;
            }
        }

        /// <summary>
        /// Format des liibelle entete filtre rupture 
        /// </summary>
        [ProprieteAutomatized(Cle = ConstantePersistance.CLE_RUPTURE_LABEL, CleGray = ConstantePersistance.CLE_PIVOT_TABLE_RUPTURE_LABEL, ValeurParDefaut = ConstantePersistance.NEW_FORMAT_LIBELLE_ENTETE, TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
        public Format LibelleEntete
        {
            get
            {
                return this._libelleEntete;
            }

            private set
            {
                this._libelleEntete = value;
            }
        }

        /// <summary>
        /// Format des valeurs entete filtre rupture 
        /// </summary>
        [ProprieteAutomatized(Cle = ConstantePersistance.CLE_RUPTURE_VALUE, CleGray = ConstantePersistance.CLE_PIVOT_TABLE_RUPTURE_VALUE, ValeurParDefaut = ConstantePersistance.NEW_FORMAT_VALEUR_ENTETE, TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
        public Format ValeurEntete
        {
            get
            {
                return this._valeurEntete;
            }

            private set
            {
                this._valeurEntete = value;
            }
        }

        /// <summary>
        /// Format du titre du report TRP
        /// </summary>
        [ProprieteAutomatized(Cle = ConstantePersistance.CLE_PIVOT_TABLE_TITLE, ValeurParDefaut = ConstantePersistance.NEW_FORMAT_TITRE,TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
        public Format TitreReport
        {
            get
            {
                return this._titreReport;
            }

            private set
            {
                this._titreReport = value;
            }
        }
        #endregion

        #region Public Method


        /// <summary>
        /// Permet d'obtenir le format correspondant au type passé en paramètre
        /// </summary>
        /// <param name="disposition">Type disposition</param>
        /// <returns>Le format correspondant</returns>
        public Format GetFormat(EnumDisposition disposition)
        {
            // Maps a layout zone to the Format that styles it. The returned object is the live
            // instance held by this model, not a copy, so changes a caller makes to it affect this
            // model and what Enregistrer later writes.
            switch (disposition)
            {
                case EnumDisposition.Ligne:
                    // The plain Ligne and Colonne cases return the label formats. Row and column
                    // values are reached through LigneValeur and ColonneValeur.
                    return this.LigneLibelle;

                case EnumDisposition.Colonne:
                    return this.ColonneLibelle;

                case EnumDisposition.LigneValeur:
                    return this.LigneValeur;

                case EnumDisposition.ColonneValeur:
                    return this.ColonneValeur;

                case EnumDisposition.IndicateurValeur:
                    return this.IndicValeur;

                case EnumDisposition.LigneSousTotal:
                    return this.LigneSsTotal;

                case EnumDisposition.ColonneSousTotal:
                    return this.ColonneSsTotal;

                case EnumDisposition.LigneTotal:
                    return this.LigneTotal;

                case EnumDisposition.ColonneTotal:
                    return this.ColonneTotal;

                case EnumDisposition.LigneIndicateurSousTotal:
                    return this.IndicSsTotalLigne;

                case EnumDisposition.ColonneIndicateurSousTotal:
                    return this.IndicSsTotalColonne;

                // IndicateurTotalCroise returns the crossed sub-total format (IndicSsTotalCroise).
                // The crossed total format IndicTotalCroise is reached through
                // IndicateurTotalTotalCroise further down.
                case EnumDisposition.IndicateurTotalCroise:
                    return this.IndicSsTotalCroise;

                case EnumDisposition.LigneIndicateurTotal:
                    return this.IndicTotalLigne;

                case EnumDisposition.ColonneIndicateurTotal:
                    return this.IndicTotalColonne;

                case EnumDisposition.LigneIndicateurSousTotalTotal:
                    return this.IndicTotalSsTotalLigne;

                case EnumDisposition.ColonneIndicateurSousTotalTotal:
                    return this.IndicTotalSsTotalColonne;

                case EnumDisposition.IndicateurTotalTotalCroise:
                    return this.IndicTotalCroise;

                case EnumDisposition.RuptureLibelle:
                    return this.LibelleEntete;

                case EnumDisposition.RuptureValeur:
                    return this.ValeurEntete;

                // The sparkline cases return the fields directly because the two sparkline formats
                // have no property.
                case EnumDisposition.LigneIndicateurSparkline:
                    return this._sparklineLine;
                case EnumDisposition.ColonneIndicateurSparkline:
                    return this._sparklineColumn;

                case EnumDisposition.Title:
                    return this.TitreReport;

                // Any EnumDisposition value not listed above gives null, so a caller passing an
                // unmapped zone must handle a null Format.
                default:
                    return null;
            }
        }

        /// <summary>
        /// Recupere une copie du format
        /// </summary>
        /// <returns>FormatTableauCroise</returns>
        internal static FormatTableauCroise CopierFormatTableauCroise(FormatTableauCroise formatTableauCroise, FormatTableauCroise formatTableauCroiseSource)
        {
            // The constructor first creates a full default instance, then the initializer replaces
            // every Format reference through the private setters and fields. The name comes only
            // from formatTableauCroise. For each zone, both arguments' Format is passed to
            // Format.CopierFormat, so neither argument may be null.
            return new FormatTableauCroise()
            {
                NomModeleFormat = formatTableauCroise.NomModeleFormat,
                LigneLibelle = Format.CopierFormat(formatTableauCroise.LigneLibelle, formatTableauCroiseSource.LigneLibelle),
                ColonneLibelle = Format.CopierFormat(formatTableauCroise.ColonneLibelle, formatTableauCroiseSource.ColonneLibelle),
                LigneValeur = Format.CopierFormat(formatTableauCroise.LigneValeur, formatTableauCroiseSource.LigneValeur),
                ColonneValeur = Format.CopierFormat(formatTableauCroise.ColonneValeur, formatTableauCroiseSource.ColonneValeur),
                IndicValeur = Format.CopierFormat(formatTableauCroise.IndicValeur, formatTableauCroiseSource.IndicValeur),
                LigneSsTotal = Format.CopierFormat(formatTableauCroise.LigneSsTotal, formatTableauCroiseSource.LigneSsTotal),
                ColonneSsTotal = Format.CopierFormat(formatTableauCroise.ColonneSsTotal, formatTableauCroiseSource.ColonneSsTotal),
                LigneTotal = Format.CopierFormat(formatTableauCroise.LigneTotal, formatTableauCroiseSource.LigneTotal),
                ColonneTotal = Format.CopierFormat(formatTableauCroise.ColonneTotal, formatTableauCroiseSource.ColonneTotal),
                IndicSsTotalLigne = Format.CopierFormat(formatTableauCroise.IndicSsTotalLigne, formatTableauCroiseSource.IndicSsTotalLigne),
                IndicSsTotalColonne = Format.CopierFormat(formatTableauCroise.IndicSsTotalColonne, formatTableauCroiseSource.IndicSsTotalColonne),
                IndicSsTotalCroise = Format.CopierFormat(formatTableauCroise.IndicSsTotalCroise, formatTableauCroiseSource.IndicSsTotalCroise),
                IndicTotalLigne = Format.CopierFormat(formatTableauCroise.IndicTotalLigne, formatTableauCroiseSource.IndicTotalLigne),
                IndicTotalColonne = Format.CopierFormat(formatTableauCroise.IndicTotalColonne, formatTableauCroiseSource.IndicTotalColonne),
                IndicTotalSsTotalLigne = Format.CopierFormat(formatTableauCroise.IndicTotalSsTotalLigne, formatTableauCroiseSource.IndicTotalSsTotalLigne),
                IndicTotalSsTotalColonne = Format.CopierFormat(formatTableauCroise.IndicTotalSsTotalColonne, formatTableauCroiseSource.IndicTotalSsTotalColonne),
                IndicTotalCroise = Format.CopierFormat(formatTableauCroise.IndicTotalCroise, formatTableauCroiseSource.IndicTotalCroise),
                LibelleEntete = Format.CopierFormat(formatTableauCroise.LibelleEntete, formatTableauCroiseSource.LibelleEntete),
                ValeurEntete = Format.CopierFormat(formatTableauCroise.ValeurEntete, formatTableauCroiseSource.ValeurEntete),
                _sparklineLine = Format.CopierFormat(formatTableauCroise._sparklineLine, formatTableauCroiseSource._sparklineLine),
                _sparklineColumn = Format.CopierFormat(formatTableauCroise._sparklineColumn, formatTableauCroiseSource._sparklineColumn),
                TitreReport = Format.CopierFormat(formatTableauCroise.TitreReport, formatTableauCroiseSource.TitreReport),
            };
        }

        /// <summary>
        /// Gives both sparkline formats the same border color and four border settings (BordB,
        /// BordH, BordD, BordG) as IndicValeur. Sparkline borders therefore always follow the
        /// indicator value cells, whatever was loaded for them.
        /// </summary>
        private void SetFormatSparkline()
        {
            // For example, if IndicValeur has a given BorderColor and BordB set after loading,
            // _sparklineColumn and then _sparklineLine get that same color and BordB. Their other
            // properties are left unchanged.
            this._sparklineColumn.BorderColor = this.IndicValeur.BorderColor;
            this._sparklineColumn.BordB = this.IndicValeur.BordB;
            this._sparklineColumn.BordH = this.IndicValeur.BordH;
            this._sparklineColumn.BordD = this.IndicValeur.BordD;
            this._sparklineColumn.BordG = this.IndicValeur.BordG;

            this._sparklineLine.BorderColor = this.IndicValeur.BorderColor;
            this._sparklineLine.BordB = this.IndicValeur.BordB;
            this._sparklineLine.BordH = this.IndicValeur.BordH;
            this._sparklineLine.BordD = this.IndicValeur.BordD;
            this._sparklineLine.BordG = this.IndicValeur.BordG;
        }
        #endregion

        #region Private Method

        /// <summary>
        /// Post-load hook run at the end of Charger. Its only work is the sparkline border
        /// alignment, and it returns a new RetourAvecListErreur with no errors added.
        /// </summary>
        private RetourAvecListErreur InitialisationPostChargement()
        {
            this.SetFormatSparkline();

            return new RetourAvecListErreur();
        }
        #endregion

        #region ICopyable

        /// <summary>
        /// Creer une nouvelle instance
        /// </summary>
        /// <returns>Nouvelle instance</returns>
        public ICopyable CreerInstance()
        {
            // Returns a fully defaulted instance built by the constructor, with the default name
            // and freshly tagged formats, not a copy of this one.
            return new FormatTableauCroise();
        }
        #endregion

        #region IEnregistrable

        /// <summary>
        /// Clé de l'élément
        /// </summary>
        public string Cle
        {
            get
            {
                // Same constant as the Cle given in the class attribute, so the element is stored
                // under one fixed key however many instances exist.
                return ConstantePersistance.CLE_FORMAT_PIVOT_TABLE;
            }
        }

        /// <summary>
        /// Charger l'élément IEnregistrable
        /// </summary>
        /// <param name="groupe">Groupe d'ou l'on charge les valeurs</param>
        /// <param name="args">Objet permettant d'avoir le contexte d'enregistrement</param>
        /// <param name="isChargerDepuisGray">Si on charge depuis un gray ou non</param>
        /// <returns>Erreur sur le chargement, si il y a une erreur</returns>
        public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            // Collects the errors returned to the caller. Only the post-load step can add to it,
            // because the ChargerIEnregistrable results are not captured.
            RetourAvecListErreur retour = new RetourAvecListErreur();

            // Reads the model name and removes it from the group, with DEFAULT_REPORT_FORMAT_NDQ
            // as the fallback value.
            this.NomModeleFormat = groupe.GetProprieteAndRemove(ConstantePersistance.CLE_FORMAT_NAME, null, ConstantePersistance.DEFAULT_REPORT_FORMAT_NDQ, null);
            // Each call loads into the Format object this instance already holds and does not
            // replace it. This relies on the constructor having created all formats. Each call
            // passes the zone's primary key and its CLE_PIVOT_TABLE_* key as the gray key, both
            // chosen with isChargerDepuisGray.
            groupe.ChargerIEnregistrable(isChargerDepuisGray, args, this.LigneValeur, ConstantePersistance.CLE_ROW_VALUE, ConstantePersistance.CLE_PIVOT_TABLE_ROW_VALUE);
            groupe.ChargerIEnregistrable(isChargerDepuisGray, args, this.LigneSsTotal, ConstantePersistance.CLE_ROW_SUB_TOTAL, ConstantePersistance.CLE_PIVOT_TABLE_ROW_SUB_TOTAL);
            groupe.ChargerIEnregistrable(isChargerDepuisGray, args, this.LigneTotal, ConstantePersistance.CLE_ROW_TOTAL, ConstantePersistance.CLE_PIVOT_TABLE_ROW_TOTAL);
            groupe.ChargerIEnregistrable(isChargerDepuisGray, args, this.LigneLibelle, ConstantePersistance.CLE_ROW_LABEL, ConstantePersistance.CLE_PIVOT_TABLE_ROW_LABEL);
              
            groupe.ChargerIEnregistrable(isChargerDepuisGray, args, this.ColonneValeur, ConstantePersistance.CLE_COLUMN_VALUE, ConstantePersistance.CLE_PIVOT_TABLE_COLUMN_VALUE);
            groupe.ChargerIEnregistrable(isChargerDepuisGray, args, this.ColonneSsTotal, ConstantePersistance.CLE_COLUMN_SUB_TOTAL, ConstantePersistance.CLE_PIVOT_TABLE_COLUMN_SUB_TOTAL);
            groupe.ChargerIEnregistrable(isChargerDepuisGray, args, this.ColonneTotal, ConstantePersistance.CLE_COLUMN_TOTAL, ConstantePersistance.CLE_PIVOT_TABLE_COLUMN_TOTAL);
            groupe.ChargerIEnregistrable(isChargerDepuisGray, args, this.ColonneLibelle, ConstantePersistance.CLE_COLUMN_LABEL, ConstantePersistance.CLE_PIVOT_TABLE_COLUMN_LABEL);
              
            // IndicValeur must be loaded before InitialisationPostChargement runs, because its
            // borders are then copied onto the sparkline formats.
            groupe.ChargerIEnregistrable(isChargerDepuisGray, args, this.IndicValeur, ConstantePersistance.CLE_INDIC_VALUE, ConstantePersistance.CLE_PIVOT_TABLE_INDIC_VALUE);
            groupe.ChargerIEnregistrable(isChargerDepuisGray, args, this.IndicSsTotalLigne, ConstantePersistance.CLE_INDIC_SUB_TOTAL_ROW, ConstantePersistance.CLE_PIVOT_TABLE_INDIC_SUB_TOTAL_ROW);
            groupe.ChargerIEnregistrable(isChargerDepuisGray, args, this.IndicSsTotalColonne, ConstantePersistance.CLE_INDIC_SUB_TOTAL_COLUMN, ConstantePersistance.CLE_PIVOT_TABLE_INDIC_SUB_TOTAL_COLUMN);
            groupe.ChargerIEnregistrable(isChargerDepuisGray, args, this.IndicSsTotalCroise, ConstantePersistance.CLE_INDIC_SUB_TOTAL_CROSSED, ConstantePersistance.CLE_PIVOT_TABLE_INDIC_SUB_TOTAL_CROSSED);
            groupe.ChargerIEnregistrable(isChargerDepuisGray, args, this.IndicTotalLigne, ConstantePersistance.CLE_INDIC_TOTAL_ROW, ConstantePersistance.CLE_PIVOT_TABLE_INDIC_TOTAL_ROW);
            groupe.ChargerIEnregistrable(isChargerDepuisGray, args, this.IndicTotalColonne, ConstantePersistance.CLE_INDIC_TOTAL_COLUMN, ConstantePersistance.CLE_PIVOT_TABLE_INDIC_TOTAL_COLUMN);
            groupe.ChargerIEnregistrable(isChargerDepuisGray, args, this.IndicTotalSsTotalLigne, ConstantePersistance.CLE_INDIC_TOTAL_SUB_TOTAL_ROW, ConstantePersistance.CLE_PIVOT_TABLE_INDIC_TOTAL_SUB_TOTAL_ROW);
            groupe.ChargerIEnregistrable(isChargerDepuisGray, args, this.IndicTotalSsTotalColonne, ConstantePersistance.CLE_INDIC_TOTAL_SUB_TOTAL_COLUMN, ConstantePersistance.CLE_PIVOT_TABLE_INDIC_TOTAL_SUB_TOTAL_COLUMN);
            groupe.ChargerIEnregistrable(isChargerDepuisGray, args, this.IndicTotalCroise, ConstantePersistance.CLE_INDIC_TOTAL_CROSSED, ConstantePersistance.CLE_PIVOT_TABLE_INDIC_TOTAL_CROSSED);
            // The sparkline formats have no gray key, so null is passed for it. These reads run on
            // every load, even though Enregistrer writes these keys only for ExecutionTCPIP.
            groupe.ChargerIEnregistrable(isChargerDepuisGray, args, this._sparklineLine, ConstantePersistance.CLE_SPARKLINE_LINE, null);
            groupe.ChargerIEnregistrable(isChargerDepuisGray, args, this._sparklineColumn, ConstantePersistance.CLE_SPARKLINE_COLUMN, null);
            groupe.ChargerIEnregistrable(isChargerDepuisGray, args, this.LibelleEntete, ConstantePersistance.CLE_RUPTURE_LABEL, ConstantePersistance.CLE_PIVOT_TABLE_RUPTURE_LABEL);
            groupe.ChargerIEnregistrable(isChargerDepuisGray, args, this.ValeurEntete, ConstantePersistance.CLE_RUPTURE_VALUE, ConstantePersistance.CLE_PIVOT_TABLE_RUPTURE_VALUE);
            // The title also loads with a null gray key, matching its attribute, which declares no
            // CleGray.
            groupe.ChargerIEnregistrable(isChargerDepuisGray, args, this.TitreReport, ConstantePersistance.CLE_PIVOT_TABLE_TITLE, null);

            // Must run after every format is loaded: run earlier, a later load of IndicValeur
            // would leave the sparkline borders out of step with it.
            RetourAvecListErreur resultat = this.InitialisationPostChargement();

            // Post-load errors are merged only when that step reports failure.
            if (!resultat.IsOperationReussie)
            {
                retour.AddRange(resultat);
            }

            return retour;
        }

        /// <summary>
        /// Enregistrer l'élément dans le groupe
        /// </summary>
        /// <param name="groupe">Groupe ou l'on met les valeurs</param>
        /// <param name="args">Objet permettant d'avoir le contexte d'enregistrement</param>
        public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            // The name is written on every save, matching IsToujoursEnregistrer on its attribute.
            groupe.AjouterValeur(this.NomModeleFormat, ConstantePersistance.CLE_FORMAT_NAME);
            // Every format is written under its primary key only, with the same false flag. The
            // gray keys are used only when loading.
            groupe.AjouterIEnregistrable(args, this.LigneValeur, false, ConstantePersistance.CLE_ROW_VALUE);
            groupe.AjouterIEnregistrable(args, this.LigneSsTotal, false, ConstantePersistance.CLE_ROW_SUB_TOTAL);
            groupe.AjouterIEnregistrable(args, this.LigneTotal, false, ConstantePersistance.CLE_ROW_TOTAL);
            groupe.AjouterIEnregistrable(args, this.LigneLibelle, false, ConstantePersistance.CLE_ROW_LABEL);
            groupe.AjouterIEnregistrable(args, this.ColonneValeur, false, ConstantePersistance.CLE_COLUMN_VALUE);
            groupe.AjouterIEnregistrable(args, this.ColonneSsTotal, false, ConstantePersistance.CLE_COLUMN_SUB_TOTAL);
            groupe.AjouterIEnregistrable(args, this.ColonneTotal, false, ConstantePersistance.CLE_COLUMN_TOTAL);
            groupe.AjouterIEnregistrable(args, this.ColonneLibelle, false, ConstantePersistance.CLE_COLUMN_LABEL);
            groupe.AjouterIEnregistrable(args, this.IndicValeur, false, ConstantePersistance.CLE_INDIC_VALUE);
            groupe.AjouterIEnregistrable(args, this.IndicSsTotalLigne, false, ConstantePersistance.CLE_INDIC_SUB_TOTAL_ROW);
            groupe.AjouterIEnregistrable(args, this.IndicSsTotalColonne, false, ConstantePersistance.CLE_INDIC_SUB_TOTAL_COLUMN);
            groupe.AjouterIEnregistrable(args, this.IndicSsTotalCroise, false, ConstantePersistance.CLE_INDIC_SUB_TOTAL_CROSSED);
            groupe.AjouterIEnregistrable(args, this.IndicTotalLigne, false, ConstantePersistance.CLE_INDIC_TOTAL_ROW);
            groupe.AjouterIEnregistrable(args, this.IndicTotalColonne, false, ConstantePersistance.CLE_INDIC_TOTAL_COLUMN);
            groupe.AjouterIEnregistrable(args, this.IndicTotalSsTotalLigne, false, ConstantePersistance.CLE_INDIC_TOTAL_SUB_TOTAL_ROW);
            groupe.AjouterIEnregistrable(args, this.IndicTotalSsTotalColonne, false, ConstantePersistance.CLE_INDIC_TOTAL_SUB_TOTAL_COLUMN);
            groupe.AjouterIEnregistrable(args, this.IndicTotalCroise, false, ConstantePersistance.CLE_INDIC_TOTAL_CROSSED);

            // The line sparkline format is written only for the ExecutionTCPIP context. In any
            // other context its key is absent from the group, and the sparkline borders are in any
            // case rebuilt from IndicValeur on the next load.
            if (args == EnumEnregistrerArgs.ExecutionTCPIP)
            {
                groupe.AjouterIEnregistrable(args, this._sparklineLine, false, ConstantePersistance.CLE_SPARKLINE_LINE);
            }

            // The same ExecutionTCPIP condition, applied separately to the column sparkline
            // format.
            if (args == EnumEnregistrerArgs.ExecutionTCPIP)
            {
                groupe.AjouterIEnregistrable(args, this._sparklineColumn, false, ConstantePersistance.CLE_SPARKLINE_COLUMN);
            }

            // The break header and title formats are written in every context, after the
            // sparklines, in the same relative order Charger reads them.
            groupe.AjouterIEnregistrable(args, this.LibelleEntete, false, ConstantePersistance.CLE_RUPTURE_LABEL);
            groupe.AjouterIEnregistrable(args, this.ValeurEntete, false, ConstantePersistance.CLE_RUPTURE_VALUE);
            groupe.AjouterIEnregistrable(args, this.TitreReport, false, ConstantePersistance.CLE_PIVOT_TABLE_TITLE);
        }
        #endregion

        #region Methodes Publiques

        /// <summary>
        /// Copier un autre objet ICopyable dans l'instance en cours
        /// </summary>
        /// <param name="elementACopier">Element source</param>
        /// <param name="copyArgs">Objet permettant d'avoir le contexte de copie</param>
        public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            // The 'as' cast yields null for any other ICopyable type, which is then rejected just
            // below.
            FormatTableauCroise elementATesterEtCaster = elementACopier as FormatTableauCroise;

            if (elementATesterEtCaster == null)
            {
                // The message names both runtime types so a wrong pairing can be traced from the
                // exception alone.
                throw new InterneException("Impossible de copier un objet de type : " + elementACopier.GetType() + " dans un objet de type : " + this.GetType());
            }

            // The name is assigned directly; every other member is copied into this instance's
            // existing Format objects below.
            this.NomModeleFormat = elementATesterEtCaster.NomModeleFormat;
            // Copies into the Format this instance already holds instead of swapping references,
            // so any caller still holding the object from GetFormat or a property sees the copied
            // values.
            this.LigneValeur.Copy(elementATesterEtCaster.LigneValeur, copyArgs);
            this.LigneSsTotal.Copy(elementATesterEtCaster.LigneSsTotal, copyArgs);
            this.LigneTotal.Copy(elementATesterEtCaster.LigneTotal, copyArgs);
            this.LigneLibelle.Copy(elementATesterEtCaster.LigneLibelle, copyArgs);
            this.ColonneValeur.Copy(elementATesterEtCaster.ColonneValeur, copyArgs);
            this.ColonneSsTotal.Copy(elementATesterEtCaster.ColonneSsTotal, copyArgs);
            this.ColonneTotal.Copy(elementATesterEtCaster.ColonneTotal, copyArgs);
            this.ColonneLibelle.Copy(elementATesterEtCaster.ColonneLibelle, copyArgs);
            this.IndicValeur.Copy(elementATesterEtCaster.IndicValeur, copyArgs);
            this.IndicSsTotalLigne.Copy(elementATesterEtCaster.IndicSsTotalLigne, copyArgs);
            this.IndicSsTotalColonne.Copy(elementATesterEtCaster.IndicSsTotalColonne, copyArgs);
            this.IndicSsTotalCroise.Copy(elementATesterEtCaster.IndicSsTotalCroise, copyArgs);
            this.IndicTotalLigne.Copy(elementATesterEtCaster.IndicTotalLigne, copyArgs);
            this.IndicTotalColonne.Copy(elementATesterEtCaster.IndicTotalColonne, copyArgs);
            this.IndicTotalSsTotalLigne.Copy(elementATesterEtCaster.IndicTotalSsTotalLigne, copyArgs);
            this.IndicTotalSsTotalColonne.Copy(elementATesterEtCaster.IndicTotalSsTotalColonne, copyArgs);
            this.IndicTotalCroise.Copy(elementATesterEtCaster.IndicTotalCroise, copyArgs);
            // Unlike Enregistrer, Copy carries the sparkline formats in every case. It does not
            // call SetFormatSparkline, so sparkline borders come from the source rather than from
            // IndicValeur.
            this._sparklineLine.Copy(elementATesterEtCaster._sparklineLine, copyArgs);
            this._sparklineColumn.Copy(elementATesterEtCaster._sparklineColumn, copyArgs);
            this.LibelleEntete.Copy(elementATesterEtCaster.LibelleEntete, copyArgs);
            this.ValeurEntete.Copy(elementATesterEtCaster.ValeurEntete, copyArgs);
            this.TitreReport.Copy(elementATesterEtCaster.TitreReport, copyArgs);
        }
        #endregion

        #region Methode Privees

        /// <summary>
        /// Initialiser si null
        /// </summary>
        private void InitialiserSiNull()
        {
            // Despite its name, it assigns every field unconditionally with no null check, so
            // calling it on a loaded instance would reset the whole model to defaults.
            this._nomModeleFormat = ConstantePersistance.DEFAULT_REPORT_FORMAT_NDQ;
            // Each Format gets a Tag equal to the gray persistence key of its zone, the same
            // constant Charger passes as that zone's gray key.
            this.LigneValeur = new Format { Tag = ConstantePersistance.CLE_PIVOT_TABLE_ROW_VALUE };
            this.LigneSsTotal = new Format { Tag = ConstantePersistance.CLE_PIVOT_TABLE_ROW_SUB_TOTAL };
            this.LigneTotal = new Format { Tag = ConstantePersistance.CLE_PIVOT_TABLE_ROW_TOTAL };
            this.LigneLibelle = new Format { Tag = ConstantePersistance.CLE_PIVOT_TABLE_ROW_LABEL };

            this.ColonneValeur = new Format { Tag = ConstantePersistance.CLE_PIVOT_TABLE_COLUMN_VALUE };
            this.ColonneSsTotal = new Format { Tag = ConstantePersistance.CLE_PIVOT_TABLE_COLUMN_SUB_TOTAL };
            this.ColonneTotal = new Format { Tag = ConstantePersistance.CLE_PIVOT_TABLE_COLUMN_TOTAL };
            this.ColonneLibelle = new Format { Tag = ConstantePersistance.CLE_PIVOT_TABLE_COLUMN_LABEL };

            this.IndicValeur = new Format { Tag = ConstantePersistance.CLE_PIVOT_TABLE_INDIC_VALUE };
            this.IndicSsTotalLigne = new Format { Tag = ConstantePersistance.CLE_PIVOT_TABLE_INDIC_SUB_TOTAL_ROW };
            this.IndicSsTotalColonne = new Format { Tag = ConstantePersistance.CLE_PIVOT_TABLE_INDIC_SUB_TOTAL_COLUMN };
            this.IndicSsTotalCroise = new Format { Tag = ConstantePersistance.CLE_PIVOT_TABLE_INDIC_SUB_TOTAL_CROSSED };
            this.IndicTotalLigne = new Format { Tag = ConstantePersistance.CLE_PIVOT_TABLE_INDIC_TOTAL_ROW };
            this.IndicTotalColonne = new Format { Tag = ConstantePersistance.CLE_PIVOT_TABLE_INDIC_TOTAL_COLUMN };
            this.IndicTotalSsTotalLigne = new Format { Tag = ConstantePersistance.CLE_PIVOT_TABLE_INDIC_TOTAL_SUB_TOTAL_ROW };
            this.IndicTotalSsTotalColonne = new Format { Tag = ConstantePersistance.CLE_PIVOT_TABLE_INDIC_TOTAL_SUB_TOTAL_COLUMN };
            this.IndicTotalCroise = new Format { Tag = ConstantePersistance.CLE_PIVOT_TABLE_INDIC_TOTAL_CROSSED };
            // The sparkline formats, like the title below, are tagged with literal strings instead
            // of persistence constants, because none of them has a gray key.
            this._sparklineLine = new Format { Tag = "SparklineLigne" };
            this._sparklineColumn = new Format { Tag = "SparklineColonne" };

            this.LibelleEntete = new Format { Tag = ConstantePersistance.CLE_PIVOT_TABLE_RUPTURE_LABEL };
            this.ValeurEntete = new Format { Tag = ConstantePersistance.CLE_PIVOT_TABLE_RUPTURE_VALUE };

            // The title is created last. After this method, no Format slot of the instance is
            // null.
            this.TitreReport = new Format { Tag = "TitreReport" };
        }
        #endregion
    }
}

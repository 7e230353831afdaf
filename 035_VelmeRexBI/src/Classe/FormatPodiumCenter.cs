namespace VelmeRex.BI.Classe
{
    using MyBuilder.BI.BI.Interface;
    using VelmeRex.BI.Classe.Theme;
    using VelmeRex.BI.Classe.Theme.Nuancier;
    using VelmeRex.BI.Interface.Theme;
    using VelmeRex.BI.MyEnum.Theme;
    using MyKernel.BI.BI.Interface;
    using MyKernel.BI.BI.Helper;
    using MyKernel.BI.Attribut;
    using MyCore.FW.Helper;
    using MyException.FW.Classe;
    using MyPersistance.FW.Persistance.Classe;
    using MyPersistance.FW.Persistance.Interface;
    using MyTableur.FW.FW.Interface;

    /// <summary>
    /// Podium colours are kept as swatch references and resolved to real colours against a
    /// dashboard theme.
    /// </summary>
    [ClasseAutomatizedAttribute(Cle = "CenterPodiumFormat", HasPreCharger = true, HasPostCharger = true)]
    public sealed class FormatPodiumCenter : IFormatPodium, IEnregistrable, IReadOnlyFormatPodium, ICopyable
    {
        private bool _IsForcerCouleurValeurAuChargement;
        /// <summary>
        /// Defaults are kept as fields so Enregistrer can skip a colour equal to them and
        /// Initialiser can hand out clones, never the defaults themselves.
        /// </summary>
        private readonly CouleurNuancier _CouleurRemplissageParDefaut = new CouleurNuancier(EnumTypeCouleur.Complementaire, 0, 100);
        private readonly CouleurNuancier _CouleurTexteParDefaut = new CouleurNuancier(EnumTypeCouleur.Complementaire, 1, 100);
        private CouleurNuancier _CouleurRemplissage;
        private CouleurNuancier _CouleurTexte;

        internal FormatPodiumCenter()
        {
            this.Initialiser();
        }

        #region Getseturs

        [ProprieteAutomatizedAttribute(Cle = "FillColorPodium", ValeurParDefaut = "$_CouleurRemplissageParDefaut.Cloner()$", ConditionEnregistrer = "!CouleurRemplissage.Equals(_CouleurRemplissageParDefaut)", TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
        public CouleurNuancier CouleurRemplissage
        {
            get
            {
                return this._CouleurRemplissage;
            }
            set
            {
                this._CouleurRemplissage = value;
            }
        }

        [ProprieteAutomatizedAttribute(Cle = "TextColorPodium", ValeurParDefaut = "$_CouleurTexteParDefaut.Cloner()$", ConditionEnregistrer = "!CouleurTexte.Equals(_CouleurTexteParDefaut)", TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
        public CouleurNuancier CouleurTexte
        {
            get
            {
                return this._CouleurTexte;
            }
            set
            {
                this._CouleurTexte = value;
            }
        }
        #endregion

        #region Méthodes

        #region IReadOnlyFormatPodium Membres
        public System.Drawing.Color GetCouleurRemplissage(IThemeDashboard themeDashboard)
        {
            // The same swatch reference gives different colours depending on the theme and on
            // whether it is used for fill or text.
            NuancierPodium nuancier = new NuancierPodium(themeDashboard, NuancierPodium.EnumTypeNuancierPodium.Remplissage);
            return nuancier.GetCouleur(this.CouleurRemplissage);
        }

        public System.Drawing.Color GetCouleurTexte(IThemeDashboard themeDashboard)
        {
            NuancierPodium nuancier = new NuancierPodium(themeDashboard, NuancierPodium.EnumTypeNuancierPodium.Texte);
            return nuancier.GetCouleur(this.CouleurTexte);
        }
        #endregion

        private RetourAvecListErreur ForcerAuChargementIdentifiantCouleur(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            RetourAvecListErreur retour = new RetourAvecListErreur();
            if (this._IsForcerCouleurValeurAuChargement)
            {
                ForcerIndetifiantCouleurValeur(groupe);
            }
            return retour;
        }

        private RetourAvecErreur ChargerForcerCouleurValeurAuChargement(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            // Forcing is switched on only when the group stores at least one of the two colour
            // keys.
            this._IsForcerCouleurValeurAuChargement = (groupe.Contains("FillColorPodium") || groupe.Contains("TextColorPodium"));
            return RetourAvecErreur.OperationReussie;
        }

        private void ForcerIndetifiantCouleurValeur(GroupePersistantDico groupe)
        {
            // A colour missing from the group falls back to the default; a stored value is rebuilt
            // as a complementary colour identifier.
#if MIGRATION_COULEURS_V5 // the old colour index is read through ChargerCouleurNuancier, in no part
            this.CouleurRemplissage = groupe.ChargerCouleurNuancier("FillColorPodium", this._CouleurRemplissageParDefaut, i => new IdentifiantCouleur(i, EnumTypeCouleur.Complementaire));
            this.CouleurTexte = groupe.ChargerCouleurNuancier("TextColorPodium", this._CouleurTexteParDefaut, i => new IdentifiantCouleur(i, EnumTypeCouleur.Complementaire));
#endif
        }

        #region IHeritable Membres

        public ICopyable CreerInstance()
        {
            return new FormatPodiumCenter();
        }
        #endregion

        #region IEnregistrable Members
        public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            // Resets both colours to clones of the defaults so that a group without colour keys
            // loads as defaults.
            this.Initialiser();
            RetourAvecListErreur retour = new RetourAvecListErreur();

            // The presence of the keys must be checked before ChargerIEnregistrable runs, since it
            // may remove the entries from the group.
            RetourAvecErreur retourForcer = ChargerForcerCouleurValeurAuChargement(groupe, args, isChargerDepuisGray);
            
            if (!retourForcer.IsOperationReussie)
            {
                retour.Add(retourForcer);
                return retour;
            }

            groupe.ChargerIEnregistrable(isChargerDepuisGray, args, this.CouleurRemplissage, "FillColorPodium");
            groupe.ChargerIEnregistrable(isChargerDepuisGray, args, this.CouleurTexte, "TextColorPodium");

            // Runs after the standard load so the forced values replace what ChargerIEnregistrable
            // set.
            RetourAvecListErreur retourPostChargement = ForcerAuChargementIdentifiantCouleur(groupe, args, isChargerDepuisGray);
            
            if (!retourPostChargement.IsOperationReussie)
            {
                retour.AddRange(retourPostChargement);
            }

            return retour;
        }

        public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            // A colour equal to its default is not written, so on reload it comes back from
            // Initialiser.
            if (!this.CouleurRemplissage.Equals(this._CouleurRemplissageParDefaut))
            {
                groupe.AjouterIEnregistrable(args, this.CouleurRemplissage, false, "FillColorPodium");
            }

            if (!this.CouleurTexte.Equals(this._CouleurTexteParDefaut))
            {
                groupe.AjouterIEnregistrable(args, this.CouleurTexte, false, "TextColorPodium");
            }
        }

        public void Copy(ICopyable elementACopier, MyKernel.BI.BI.Interface.CopyArgs copyArgs)
        {
            FormatPodiumCenter actCopie = elementACopier as FormatPodiumCenter;
            if (actCopie == null)
            {
                throw new MyCore.FW.Classe.InterneException("Impossible de copier " + elementACopier.GetType() + " depuis " + this.GetType());
            }
            // Copies into the existing colour objects instead of replacing them, so the two
            // formats never share a colour instance.
            this.CouleurRemplissage.Copy(actCopie.CouleurRemplissage, copyArgs);
            this.CouleurTexte.Copy(actCopie.CouleurTexte, copyArgs);
        }
        #endregion

        private void Initialiser()
        {
            // Clones are used so that changing a loaded colour cannot alter the defaults used for
            // comparison in Enregistrer.
            this.CouleurRemplissage = this._CouleurRemplissageParDefaut.Cloner();
            this.CouleurTexte = this._CouleurTexteParDefaut.Cloner();
        }

        #region IHeritable Membres

        public string Cle
        {
            get
            {
                return "CenterPodiumFormat";
            }
        }
        #endregion
        #endregion
    }
}

namespace MyKernel.BI.MyPreference
{
    using MyCore.FW.Classe;
    using MyException.FW.Classe;
    using GalroVik.FW.Helper;
    using MyKernel.BI.Attribut;
    using MyKernel.BI.BI.Interface;
    using MyPersistance.FW.Persistance.Classe;
    using MyPersistance.FW.Persistance.Interface;
    using MyTranslation.FW.MyEnum;
    using System.Linq;

    /// <summary>
    /// Classe contenant les préférences du logiciel
    /// </summary>
    [ClasseAutomatized(Cle = "Preference", HasPostCharger = true)]
    public abstract class PreferenceBase : ICopyable, IEnregistrable
    {
        /// <summary>
        /// Defaults are set at construction, so a new instance is usable before anything is loaded.
        /// </summary>
        protected PreferenceBase()
        {
            this.Initialiser();
        }

        /// <summary>
        /// Savoir si la fenêtre de confirmation de visualisation des valeurs du filtre doit être affichée
        /// </summary>
        [ProprieteAutomatized(Cle = "IsShowPromptValueFilter", ValeurParDefaut = null)]
        public bool? IsConfirmationVoirValeurFiltre { get; set; }

        /// <summary>
        /// Savoir si la fenêtre de confirmation d'avertissement doit être affichée
        /// </summary>
        [ProprieteAutomatized(Cle = "IsConfirmWarning", ValeurParDefaut = true)]
        public bool IsConfirmerAvertissement { get; set; }

        /// <summary>
        /// Savoir si le ruban doit être réduit au lancement du logiciel
        /// </summary>
        [ProprieteAutomatized(Cle = "IsRibbonMinimized", ValeurParDefaut = false)]
        public bool IsRubanReduit { get; set; }

        /// <summary>
        /// Préférence pour les formules
        /// </summary>
        [ProprieteAutomatized(Cle = "FormulaLangage", ValeurParDefaut = EnumLanguePourFormule.DEFAUT)]
        public EnumLanguePourFormule LanguePourFormule { get; set; }

        /// <summary>
        /// Afficher la popup d'Obsolescence
        /// </summary>
        [ProprieteAutomatized(Cle = "IsDisplayPopupObsolescence", ValeurParDefaut = true)]
        public bool IsAfficherPopupObsolescence { get; set; }

        /// <summary>
        /// Tag of the selectors of a filter's field values.
        /// </summary>
        public string ChampSelecteurMultiple { get; set; } = string.Empty;

        /// <summary>
        /// Replaces an undefined formula-language value, such as a number cast to the enum, with
        /// DEFAUT. It never reports an error.
        /// </summary>
        private RetourAvecListErreur ValiderProprietes()
        {
            var retour = new RetourAvecListErreur();

            //options des projets
            if (EnumHelper.GetValeurs<EnumLanguePourFormule>().Contains(this.LanguePourFormule) == false)
            {
                this.LanguePourFormule = EnumLanguePourFormule.DEFAUT;
            }

            return retour;
        }

        /// <summary>
        /// Charger depuis une configuration dico
        /// </summary>
        public virtual RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            // Reset first so that any key absent from the group falls back to its default instead
            // of keeping the previous value.
            this.Initialiser();

            var retour = new RetourAvecListErreur();

            // This preference has three states. Null means the user has not chosen yet, so it has
            // no default value.
            this.IsConfirmationVoirValeurFiltre = groupe.GetProprieteAsNullableAndRemove<bool>(DataCst.IsShowPromptValueFilter, null, null, null);
            this.IsConfirmerAvertissement = groupe.GetProprieteAndRemove<bool>(DataCst.IsConfirmWarning, null, true, null);
            this.IsRubanReduit = groupe.GetProprieteAndRemove<bool>(DataCst.IsRibbonMinimized, null, false, null);
            // A value read here may be outside the enum and is checked by ValiderProprietes.
            this.LanguePourFormule = groupe.GetProprieteAndRemove<EnumLanguePourFormule>(DataCst.FormulaLangage, null, EnumLanguePourFormule.DEFAUT, null);
            this.IsAfficherPopupObsolescence = groupe.GetProprieteAndRemove<bool>(DataCst.IsDisplayPopupObsolescence, null, true, null);

            //Les autres configurations
            //il ne faut pas rajouter d'item dans la config de projet
            var retourProjet = this.ValiderProprietes();
            if (retourProjet.IsOperationReussie == false)
            {
                retour.AddRange(retourProjet);
            }
            return retour;
        }

        /// <summary>
        /// Enregistrer dans un lecteurDico
        /// </summary>
        public virtual void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            // A null value writes no key, so reloading gives null again.
            if (this.IsConfirmationVoirValeurFiltre != null)
            {
                groupe.AjouterValeur(this.IsConfirmationVoirValeurFiltre.Value, DataCst.IsShowPromptValueFilter);
            }
            // The third argument mirrors the default used when loading, so the written and read
            // defaults stay aligned.
            groupe.AjouterValeur(this.IsConfirmerAvertissement, DataCst.IsConfirmWarning, true);
            groupe.AjouterValeur(this.IsRubanReduit, DataCst.IsRibbonMinimized, false);
            groupe.AjouterValeur(this.LanguePourFormule, DataCst.FormulaLangage, EnumLanguePourFormule.DEFAUT);
            groupe.AjouterValeur(this.IsAfficherPopupObsolescence, DataCst.IsDisplayPopupObsolescence, true);
        }

        /// <summary>
        /// Méthode s'occupant de copier des valeurs de l'élément passé en paramêtre dans this
        /// </summary>
        /// <param name="elementACopier">source à copier</param>
        /// <param name="copyArgs">Les élements à copier optionels </param>
        public virtual void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            // Copying from a type other than PreferenceBase throws InterneException rather than
            // partly copying.
            var preference = elementACopier as PreferenceBase;
            if (preference == null)
            {
                throw new InterneException(DataCst.PreferenceBaseInvalidCastCopyaBle + elementACopier.GetType() + DataCst.PreferenceBase + this.GetType());
            }

            // Every persisted property is copied, so a new property must be added here too, as
            // well as in Charger, Enregistrer and Initialiser.
            this.IsConfirmationVoirValeurFiltre = preference.IsConfirmationVoirValeurFiltre;
            this.IsConfirmerAvertissement = preference.IsConfirmerAvertissement;
            this.IsRubanReduit = preference.IsRubanReduit;
            this.LanguePourFormule = preference.LanguePourFormule;
            this.IsAfficherPopupObsolescence = preference.IsAfficherPopupObsolescence;
        }

        /// <summary>
        /// Méthode créant une instance de changeable
        /// </summary>
        public abstract ICopyable CreerInstance();

        /// <summary>
        /// Méthode initialisant les propriétés de l'objet à leur valeur par défaut
        /// </summary>
        protected virtual void Initialiser()
        {
            this.IsConfirmationVoirValeurFiltre = null;
            this.IsConfirmerAvertissement = true;
            this.IsRubanReduit = false;
            this.LanguePourFormule = EnumLanguePourFormule.DEFAUT;
            this.IsAfficherPopupObsolescence = true;
        }

        /// <summary>
        /// Nom de la clé du groupe pour l'enregistrement et le chargement
        /// </summary>
        public virtual string Cle => DataCst.Preference;
    }
}

/*
 * Holds a chart axis scale: a scale type plus minimum and maximum bounds kept as text. The
 * defaults Auto, "-1000,0" and "100000,0" appear in Initialiser, in Charger's fallbacks and in
 * Enregistrer, so a change to one must be made in all three. Loading starts from the defaults,
 * saving writes the three keys and copying takes the three values.
 */
namespace VelmeRex.BI.Classe
{
    using MyCore.FW.Helper;
    using MyException.FW.Classe;
    using MyKernel.BI.Attribut;
    using MyKernel.BI.BI.Interface;
    using MyPersistance.FW.Persistance.Classe;
    using MyPersistance.FW.Persistance.Interface;
    using MyBuilder.Engine.MyEnum;

    [ClasseAutomatizedAttribute(Cle = "AxisRange")]
    public sealed class EchelleAxeGraphique : ICopyable, IEnregistrable
    {
        #region Fields
        private EnumEchelleAxeGraphique _Type;
        /// <summary>
        /// The bounds are stored as strings and never parsed in this class; the defaults are
        /// written with a comma.
        /// </summary>
        private string _Maximum;
        private string _Minimum;
        #endregion

        #region Getseturs
        [ProprieteAutomatizedAttribute(Cle = "Type", ValeurParDefaut = EnumEchelleAxeGraphique.Auto)]
        public EnumEchelleAxeGraphique Type
        {
            get
            {
                return this._Type;
            }
            set
            {
                this._Type = value;
            }
        }

        [ProprieteAutomatizedAttribute(Cle = "Max", ValeurParDefaut = "100000,0")]
        public string Maximum
        {
            get
            {
                return this._Maximum;
            }
            set
            {
                this._Maximum = value;
            }
        }

        [ProprieteAutomatizedAttribute(Cle = "Min", ValeurParDefaut = "-1000,0")]
        public string Minimum
        {
            get
            {
                return this._Minimum;
            }
            set
            {
                this._Minimum = value;
            }
        }
        #endregion

        #region Constructeur

        /// <summary>
        /// Internal, so code outside this assembly gets new instances through CreerInstance; each
        /// instance starts with the defaults.
        /// </summary>
        internal EchelleAxeGraphique()
        {
            this.Initialiser();
        }
        #endregion

        #region ICopyable Members
        public ICopyable CreerInstance()
        {
            return new EchelleAxeGraphique();
        }
        #endregion

        #region IEnregistrable Members

        /// <summary>
        /// Resets to the defaults first, then reads each key with the same default as fallback, so
        /// a missing key yields the default. No errors are added to the returned list.
        /// </summary>
        public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            this.Initialiser();
            RetourAvecListErreur retour = new RetourAvecListErreur();

            this.Type = groupe.GetProprieteAndRemove<EnumEchelleAxeGraphique>("Type", null, EnumEchelleAxeGraphique.Auto);
            this.Maximum = groupe.GetProprieteAndRemove("Max", null, "100000,0");
            this.Minimum = groupe.GetProprieteAndRemove("Min", null, "-1000,0");

            return retour;
        }

        /// <summary>
        /// Uses the same keys and defaults as Charger; both must change together.
        /// </summary>
        public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            groupe.AjouterValeur<EnumEchelleAxeGraphique>(this.Type, "Type", EnumEchelleAxeGraphique.Auto);
            groupe.AjouterValeur(this.Maximum, "Max", "100000,0");
            groupe.AjouterValeur(this.Minimum, "Min","-1000,0");
        }

        /// <summary>
        /// Throws when the source is another type; the enum and string values are immutable, so
        /// plain assignment keeps the two instances independent.
        /// </summary>
        public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            EchelleAxeGraphique actCopie = elementACopier as EchelleAxeGraphique;
            if (actCopie == null)
            {
                throw new MyCore.FW.Classe.InterneException("Impossible de copier " + elementACopier.GetType() + " depuis " + this.GetType());
            }
            this.Type = actCopie.Type;
            this.Maximum = actCopie.Maximum;
            this.Minimum = actCopie.Minimum;
        }
        #endregion

        private void Initialiser()
        {
            this.Type = EnumEchelleAxeGraphique.Auto;
            this.Maximum = "100000,0";
            this.Minimum = "-1000,0";
        }

        #region IHeritable Membres

        /// <summary>
        /// Same key as the ClasseAutomatized attribute on this class.
        /// </summary>
        public string Cle
        {
            get
            {
                return "AxisRange";
            }
        }
        #endregion
    }
}

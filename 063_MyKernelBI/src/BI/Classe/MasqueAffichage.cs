using MyCore.FW.Classe;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyTranslation.FW;
using System.Diagnostics;

namespace MyKernel.BI.BI.Classe
{
    /// <summary>
    /// Défini le masque d'affichage.
    /// </summary>
    [DebuggerDisplay("MasqueNatif = {MasqueNatif}")]
    [ClasseAutomatized(Cle = "DisplayMask", HasPostCharger = true)]
    public sealed partial class MasqueAffichage : ICopyable, IEnregistrable
    {
        #region Membres

        private string _masqueNatif;
        private EnumMasqueAffichage _typeMasque;
        private bool _isAdaptatif;

        #endregion

        #region Constructeurs

        /// <summary>
        /// Constructeur urbain
        /// </summary>
        public MasqueAffichage()
        {
            Init();
        }

        internal MasqueAffichage(EnumMasqueAffichage typeMasque)
        {
            TypeMasque = typeMasque;
            MasqueNatif = MasqueAffichageHelper.GetMasqueNatif(typeMasque);
        }

        /// <summary>
        /// Constructeur urbain
        /// </summary>
        /// <param name="masqueNatif">The masque natif.</param>
        public MasqueAffichage(string masqueNatif)
        {
            TypeMasque = EnumMasqueAffichage.MasquePersonnalised;
            MasqueNatif = masqueNatif;
        }

        #endregion

        #region Propriétés

        /// <summary>
        /// Chaîne de caractère du masque natif.
        /// </summary>
        [ProprieteAutomatized(IsInitialiser = false, Cle = "NativeMask", ConditionEnregistrer = "TypeMasque == EnumMasqueAffichage.MasquePersonnalised", ValeurParDefaut = null)]
        public string MasqueNatif
        {
            get { return _masqueNatif; }
            private set { _masqueNatif = value; }
        }

        /// <summary>
        /// Type de masque
        /// </summary>
        [ProprieteAutomatized(IsInitialiser = false, Cle = "DisplayMaskKind", ValeurParDefaut = EnumMasqueAffichage.MasqueStandard, TypeDeCopie = EnumCasDeCopie.TypeDeBase)]
        public EnumMasqueAffichage TypeMasque
        {
            get { return _typeMasque; }
            private set { _typeMasque = value; }
        }

        /// <summary>
        /// Est-ce l'adaptatif ?
        /// </summary>
        [ProprieteAutomatized(Cle = "IsAuto", ValeurParDefaut = false, TypeDeCopie = EnumCasDeCopie.TypeDeBase)]
        public bool IsAdaptatif
        {
            get { return _isAdaptatif; }
            set { _isAdaptatif = value; }
        }

        /// <summary>
        /// Est-ce un masque pourcentage ?
        /// </summary>
        /// <returns>retourne si le masque est de type pourcentage.</returns>
        public bool IsMasquePourcentage()
        {
            // Compares the native string against the four percentage masks, so a custom mask whose
            // text equals one of them also counts as a percentage.
            return MasqueNatif == FabriqueMasqueAffichage.CreerMasque(EnumMasqueAffichage.MasquePourcentage0Decimale).MasqueNatif
                                    || MasqueNatif == FabriqueMasqueAffichage.CreerMasque(EnumMasqueAffichage.MasquePourcentage1Decimale).MasqueNatif
                                    || MasqueNatif == FabriqueMasqueAffichage.CreerMasque(EnumMasqueAffichage.MasquePourcentage2Decimales).MasqueNatif
                                    || MasqueNatif == FabriqueMasqueAffichage.CreerMasque(EnumMasqueAffichage.MasquePourcentage3Decimales).MasqueNatif;
        }

        /// <summary>
        /// Est-ce que le masque est custom?
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is masque personnalised; otherwise, <c>false</c>.
        /// </value>
        public bool IsMasquePersonnalised
        {
            get { return TypeMasque == EnumMasqueAffichage.MasquePersonnalised; }
        }

        #endregion

        #region Methodes

        /// <summary>
        /// Equalses the specified obj.
        /// </summary>
        /// <param name="obj">The obj.</param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            MasqueAffichage masque = obj as MasqueAffichage;
            if (masque == null)
            {
                return false;
            }

            // Equality also compares Cle, but that is the same constant on every instance, so it
            // never makes two masks differ.
            return MasqueNatif == masque.MasqueNatif && TypeMasque == masque.TypeMasque && IsAdaptatif == masque.IsAdaptatif && Cle == masque.Cle;
        }

        /// <summary>
        /// Gets the hash code.
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // The hash uses the same three fields that equality compares, so equal masks always
            // hash the same.
            return HashCodeHelper.GetHashCode(MasqueNatif, TypeMasque, IsAdaptatif);
        }

        /// <summary>
        /// Est-ce un masque en milliers ?
        /// </summary>
        /// <returns>est-ce un masque en milliers.</returns>
        public bool IsMasqueMillier()
        {
            // A custom mask is never treated as a thousands mask, even if its text would scale
            // values.
            if (IsMasquePersonnalised)
                return false;

            return TypeMasque.IsIn(EnumMasqueAffichage.MasqueKiloMonetaireDollar0Decimale,
                                    EnumMasqueAffichage.MasqueKiloMonetaireDollar1Decimale,
                                    EnumMasqueAffichage.MasqueKiloMonetaireDollar2Decimales,
                                    EnumMasqueAffichage.MasqueKiloMonetaireDollar3Decimales,
                                    EnumMasqueAffichage.MasqueKiloMonetaireEuro0Decimale,
                                    EnumMasqueAffichage.MasqueKiloMonetaireEuro1Decimale,
                                    EnumMasqueAffichage.MasqueKiloMonetaireEuro2Decimales,
                                    EnumMasqueAffichage.MasqueKiloMonetaireEuro3Decimales);
        }

        /// <summary>
        /// Normalises the native mask after loading, then rebuilds it from the type when it is
        /// missing for a non-custom type. The returned error list is always empty here.
        /// </summary>
        private RetourAvecListErreur CorrigerMasqueSiBesoin()
        {
            RetourAvecListErreur retourAvecListErreur = new RetourAvecListErreur();

            // QR 1501 : On corrige le masque natif si besoin
            MasqueNatif = MasqueAffichageHelper.NettoyerMasque(MasqueNatif);
            // Only custom masks persist their native text, so standard types have none after
            // loading and need it derived again.
            if (MasqueNatif == null && TypeMasque != EnumMasqueAffichage.MasquePersonnalised)
            {
                MasqueNatif = MasqueAffichageHelper.GetMasqueNatif(TypeMasque);
            }

            return retourAvecListErreur;
        }

        /// <summary>
        /// Crée une instance de la classe (avant de la copier, par exemple)
        /// </summary>
        /// <returns>soit un Icopyable</returns>
        public ICopyable CreerInstance()
        {
            return new MasqueAffichage();
        }


        /// <summary>
        /// Charge l'instance via un groupe persistant
        /// </summary>
        /// <param name="groupe">Le groupe persistant à charger</param>
        /// <param name="args">Les paramètres du chargement</param>
        /// <returns>retourne si le chargement c'est bien passé .</returns>
        public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            // Resets fields first so a reused instance does not keep its adaptive flag from an
            // earlier load.
            Init();
            RetourAvecListErreur retourAvecListErreur = new RetourAvecListErreur();

            _masqueNatif = groupe.GetProprieteAndRemove<string>(IDS.rs_NativeMask, null, null, null);
            _typeMasque = groupe.GetProprieteAndRemove<EnumMasqueAffichage>(IDS.rs_DisplayMaskKind, null, EnumMasqueAffichage.MasqueStandard, null);
            _isAdaptatif = groupe.GetProprieteAndRemove<bool>(IDS.rs_IsAuto, null, false, null);

            RetourAvecListErreur retourCorrigerMasqueSiBesoin = CorrigerMasqueSiBesoin();
            if (!retourCorrigerMasqueSiBesoin.IsOperationReussie)
            {
                retourAvecListErreur.AddRange(retourCorrigerMasqueSiBesoin);
            }

            return retourAvecListErreur;
        }



        /// <summary>
        /// Enregistre l'instance via un groupe persistant
        /// </summary>
        /// <param name="groupe">Le groupe persistant dans lequel stocker l'instance</param>
        /// <param name="args">Les paramètres d'enregistrement</param>
        public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            // The native text is written only for custom masks; other types rebuild it from
            // TypeMasque on load.
            if (TypeMasque == EnumMasqueAffichage.MasquePersonnalised) // QR 1501
            {
                groupe.AjouterValeur(MasqueNatif, IDS.rs_NativeMask);
            }
            groupe.AjouterValeur(TypeMasque, IDS.rs_DisplayMaskKind, EnumMasqueAffichage.MasqueStandard);
            groupe.AjouterValeur(IsAdaptatif, IDS.rs_IsAuto, false);
        }

        /// <summary>
        /// Copie dans l'instance courante une instance du même type.
        /// </summary>
        /// <param name="elementACopier">L'instance contenant les données à copier.</param>
        /// <param name="copyArgs">Les options de la copie.</param>
        public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            MasqueAffichage masqueAffichage = elementACopier as MasqueAffichage;
            if (masqueAffichage == null)
            {
                // Copying from any other type throws instead of doing a partial copy.
                throw new InterneException("Impossible de faire le copy d'un " + elementACopier.GetType() + " dans un " + this.GetType());
            }

            MasqueNatif = masqueAffichage.MasqueNatif;
            TypeMasque = masqueAffichage.TypeMasque;
            IsAdaptatif = masqueAffichage.IsAdaptatif;
        }

        void Init()
        {
            IsAdaptatif = false;
        }

        /// <summary>
        /// Cle xml ou csv de la save
        /// </summary>
        public string Cle
        {
            get { return IDS.rs_DisplayMask; }
        }

        #endregion
    }
}

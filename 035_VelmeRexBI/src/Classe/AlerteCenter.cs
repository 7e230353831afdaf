using System.Drawing;

using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.MyEnum;
using VelmeRex.BI.Classe.Theme;
using VelmeRex.BI.Classe.Theme.Nuancier;
using VelmeRex.BI.Interface.Theme;
using VelmeRex.BI.MyEnum.Theme;
using MyException.FW.Classe;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

namespace VelmeRex.BI.Classe
{
    [ClasseAutomatized(HasPreCharger = true, HasPostCharger = true)]
    public sealed class AlerteCenter : Alerte, IAlerteCenter
    {
        #region Constructeur

        /// <summary>
        /// Constructeur appelé lors du chargement
        /// </summary>
        private AlerteCenter()
            : base()
        { }

        private AlerteCenter(ChampReport champ)
            : base(champ)
        { }

        #endregion

        #region Fabrique

        /// <summary>
        /// Doit être colé dans la fonction InitialiseFabrique du program.cs
        /// </summary>
        public static void InitialiseFabriqueCenter()
        {
            // Both registrations use the same category: one overload supplies the parameterless
            // factory used when loading, the other builds an alert attached to a report field.
            FabriqueAlerte.Initialiser(EnumCategorieTypeAlerte.AlerteReportCenter, () => new AlerteCenter());
            FabriqueAlerte.Initialiser(EnumCategorieTypeAlerte.AlerteReportCenter, champ => new AlerteCenter(champ));
        }

        #endregion

        #region Propriétés sérialisées/desérialisées

        private bool _isAncienTheme;
        private CouleurNuancier _couleurTexte;
        private CouleurNuancier _couleurFond;

        /// <summary>
        /// Couleur du texte en cas d'alerte
        /// </summary>
        [ProprieteAutomatized(Cle = "ForegroundColorAlert", IsInitialiser = true, ValeurParDefaut = "$_CouleurTexteDefaut.Cloner()$", ConditionEnregistrer = "!CouleurTexte.Equals(_CouleurTexteDefaut)", TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
        public CouleurNuancier CouleurTexte
        {
            get => _couleurTexte;
            set => _couleurTexte = value;
        }

        /// <summary>
        /// Couleur de fond en cas d'alerte
        /// </summary>
        [ProprieteAutomatized(Cle = "BackgroundColorAlert", IsInitialiser = true, ValeurParDefaut = "$_CouleurFondDefaut.Cloner()$", ConditionEnregistrer = "!CouleurFond.Equals(_CouleurFondDefaut)", TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
        public CouleurNuancier CouleurFond
        {
            get => _couleurFond;
            set => _couleurFond = value;
        }

        #endregion

        #region Getter Setter

        /// <summary>
        /// Récupérer la couleur du text
        /// </summary>
        /// <param name="nuancier">Nuancier de référence</param>
        /// <returns>Couleur de text</returns>
        public Color GetCouleurTexte(NuancierAlerte nuancier)
        {
          return nuancier.GetCouleur(CouleurTexte);
        }


        /// <summary>
        /// Récupérer la couleur du fond
        /// </summary>
        /// <param name="nuancier">Nuancier de référence</param>
        /// <returns>Couleur de fond</returns>
        public Color GetCouleurFond(NuancierAlerte nuancier)
        {
          return nuancier.GetCouleur(CouleurFond);
        }

        #endregion

        #region Méthodes privées

        /// <summary>
        /// Shared defaults, never handed out directly: Initialiser and the attribute defaults clone
        /// them, so editing an alert's colour cannot alter the default for every alert.
        /// </summary>
        private static readonly CouleurNuancier _CouleurTexteDefaut = new (EnumTypeCouleur.Tendance, 2, 100);
        private static readonly CouleurNuancier _CouleurFondDefaut = new (EnumTypeCouleur.Tendance, 2, 20);

        /// <summary>
        /// Transformer l'ancien theme si nécessaire après le chargement
        /// </summary>
        /// <param name="groupe">Le groupe a utilisé pour chargé</param>
        /// <param name="args">Permet de savoir comment sont traité les CODES</param>
        /// <param name="isChargerDepuisGray">Permet de savoir si on charge depuis gray</param>
        private RetourAvecListErreur ChargerTheme(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            RetourAvecListErreur retour = new ();

            // Runs only for legacy documents; otherwise the colours loaded from the new keys are
            // kept as they are.
            if (_isAncienTheme)
            {
                TransformerTheme(groupe);
            }

            return retour;
        }

        /// <summary>
        /// Charger les propriétés de cette classe
        /// </summary>
        /// <param name="groupe">Le groupe a utilisé pour chargé</param>
        /// <param name="args">Permet de savoir comment sont traité les CODES</param>
        /// <param name="isChargerDepuisGray">Permet de savoir si on charge depuis gray</param>
        private RetourAvecErreur ChargerPropriete(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            // The old theme format stored the colours directly under these keys, so their mere
            // presence marks a legacy document that needs converting after the normal load.
            _isAncienTheme = groupe.Contains("ForegroundColorAlert") || groupe.Contains("BackgroundColorAlert");

            return RetourAvecErreur.OperationReussie;
        }

        /// <summary>
        /// Passer d'un theme de donnée utilisant l'ancien cadis ou nuancier à un theme de donnée gérant plusieur nuancier.
        /// </summary>
        /// <param name="groupe">Le groupe permettant de sérialiser/déserialiser les propriété
        /// adapté</param>
        private void TransformerTheme(GroupePersistantDico groupe)
        {
            // Legacy values are read as a colour index and wrapped as a trend-palette identifier;
            // when a key is absent a clone of the shared default is passed, so the property is not
            // left unset.
#if MIGRATION_COULEURS_V5 // the old colour index is read through GetProprieteIEnregistrableOuDefaut, in no part
            CouleurTexte = groupe.GetProprieteIEnregistrableOuDefaut("ForegroundColorAlert", _CouleurTexteDefaut.Cloner(), c => new IdentifiantCouleur(EnumTypeCouleur.Tendance, c));
            CouleurFond = groupe.GetProprieteIEnregistrableOuDefaut("BackgroundColorAlert", _CouleurFondDefaut.Cloner(), c => new IdentifiantCouleur(EnumTypeCouleur.Tendance, c));
#endif
        }

        #endregion

        #region Méthodes surchargées

        /// <summary>
        /// Permet de créer une instance d'un élément copiable
        /// </summary>
        /// <returns>Une instance créé d'un élément copiable</returns>
        public override ICopyable CreerInstance()
        {
            return new AlerteCenter();
        }

        /// <summary>
        /// Permet de charger
        /// </summary>
        /// <param name="groupe">Le groupe à utilisé pour charger</param>
        /// <param name="args">Les argument pour charger</param>
        /// <param name="isChargerDepuisGray">Permet de savoir si on charge depuis gray</param>
        /// <returns>Retourne l'état d ela tentative de chargement</returns>
        public override RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            RetourAvecListErreur retourAvecListErreur = new ();

            RetourAvecListErreur retourChargerDuBase = base.Charger(groupe, args, isChargerDepuisGray);

            // A failed base load is returned as is and the colour properties are left untouched.
            if (!retourChargerDuBase.IsOperationReussie) { return retourChargerDuBase; }

            // Detecting the legacy keys has to happen before the theme conversion below, which
            // reads the flag it sets.
            RetourAvecErreur retourChargerPropriete = ChargerPropriete(groupe, args, isChargerDepuisGray);

            if (!retourChargerPropriete.IsOperationReussie)
            {
                retourAvecListErreur.Add(retourChargerPropriete);

                return retourAvecListErreur;
            }

            // These keys must match the ones used in Enregistrer, otherwise saved colours are
            // silently ignored on load. Loading fills the existing colour objects in place, so
            // they must already exist.
            groupe.ChargerIEnregistrable(isChargerDepuisGray, args, CouleurTexte, "MyShowroom3-01983C67-A692-4F3B-BE2D-9E816F328933");
            groupe.ChargerIEnregistrable(isChargerDepuisGray, args, CouleurFond, "People2-42ED96BF-2A6B-4F4D-B909-A244B66E4B02");

            //Transformer l'ancien theme en nouveau theme
            RetourAvecListErreur retourChargerTheme = ChargerTheme(groupe, args, isChargerDepuisGray);
            if (!retourChargerTheme.IsOperationReussie)
            {
                retourAvecListErreur.AddRange(retourChargerTheme);
            }

            return retourAvecListErreur;
        }

        /// <summary>
        /// Permet de sérialiser
        /// </summary>
        /// <param name="groupe">Le groupe à utilisé pour sérialiser</param>
        /// <param name="args">Les argument pour sérialiser</param>
        public override void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            base.Enregistrer(groupe, args);

            // Only colours that differ from the default are written, which keeps saved documents
            // small; loading depends on Initialiser having set the defaults first, so absent keys
            // fall back correctly.
            if (!CouleurTexte.Equals(_CouleurTexteDefaut))
            {
                groupe.AjouterIEnregistrable(args, CouleurTexte, false, "MyShowroom3-01983C67-A692-4F3B-BE2D-9E816F328933");
            }

            if (!CouleurFond.Equals(_CouleurFondDefaut))
            {
                groupe.AjouterIEnregistrable(args, CouleurFond, false, "People2-42ED96BF-2A6B-4F4D-B909-A244B66E4B02");
            }
        }

        public override void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            base.Copy(elementACopier, copyArgs);

            // The base copy runs before this type check, so a mismatched source has already been
            // partly copied when the exception is thrown.
            if (elementACopier is not AlerteCenter alerteCenter)
            {
                throw new MyCore.FW.Classe.InterneException("Le type : " + elementACopier.GetType() + " ne peut pas être copier en : " + GetType());
            }

            // Copies into the existing colour instances rather than sharing the source's objects,
            // so the two alerts stay independent.
            CouleurTexte.Copy(alerteCenter.CouleurTexte, copyArgs);
            CouleurFond.Copy(alerteCenter.CouleurFond, copyArgs);
        }

        protected override void Initialiser()
        {
            base.Initialiser();

            CouleurTexte = _CouleurTexteDefaut.Cloner();
            CouleurFond = _CouleurFondDefaut.Cloner();
        }

        #endregion
    }
}

/*
 * Holds a map theme's colours: a main colour, a marker colour and a list of threshold colours,
 * each a CouleurNuancier that is saved, loaded and copied under its own key. Initialiser resets
 * all three, both from the constructor and at the start of Charger, so values missing from the
 * saved group keep their defaults. The three NuancierCarte fields are handled apart from this.
 * Only OwnerChargementFini builds them, from the owning ThemeDashboard, and they are neither saved
 * nor copied.
 */
using VelmeRex.BI.Classe.Theme.Nuancier;
using VelmeRex.BI.Interface.Theme;
using VelmeRex.BI.MyEnum.Theme;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.Static;
using VelmeRex.BI.Static;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyCore.FW.Classe;
using System.Collections.Generic;
using MyException.FW.Classe;

namespace VelmeRex.BI.Classe.Theme
{
    [ClasseAutomatized(Cle = "MapTheme")]
	public class ThemeCarte : ICopyable, IEnregistrable
    {
        #region FIELDS : DECLARATION
        /// <summary>
        /// Only OwnerChargementFini sets these three fields, since Initialiser, Charger and Copy
        /// leave them alone, so on a fresh instance they are null.
        /// </summary>
        private NuancierCarte _NuancierCouleurPrincipale;
        private NuancierCarte _NuancierCouleurMarqueur;
        private NuancierCarte _NuancierCouleurSeuil;
        private CouleurNuancier _CouleurPrincipale;
        private CouleurNuancier _CouleurMarqueur;
        /// <summary>
        /// The constructor's call to Initialiser replaces this initial list, and each Charger
        /// replaces it again.
        /// </summary>
        private List<CouleurNuancier> _CouleursSeuil = new List<CouleurNuancier>();
        #endregion

        #region CONSTRUCTEURS
        public ThemeCarte()
		{
            // Initialiser is virtual, so an override in a derived class runs here before that
            // class's own constructor body.
            this.Initialiser();
        }
        #endregion

        #region PROPRIETES
        public NuancierCarte NuancierCouleurPrincipale
        {
            get { return this._NuancierCouleurPrincipale; }
        }
        private void SetNuancierCouleurPrincipale(NuancierCarte value)
        {
            this._NuancierCouleurPrincipale = value;
        }


        public NuancierCarte NuancierCouleurMarqueur
        {
            get { return this._NuancierCouleurMarqueur; }
        }
        private void SetNuancierCouleurMarqueur(NuancierCarte value)
        {
            this._NuancierCouleurMarqueur = value;
        }

        public NuancierCarte NuancierCouleurSeuil
        {
            get { return this._NuancierCouleurSeuil; }
        }
        private void SetNuancierCouleurSeuil(NuancierCarte value)
        {
            this._NuancierCouleurSeuil = value;
        }


        [ProprieteAutomatized("MainColor", "$new CouleurNuancier(EnumTypeCouleur.Palette, 0)$", EnumCasDeCopie.TypeDObjet)]
        public CouleurNuancier CouleurPrincipale
        {
            get
            {
                return this._CouleurPrincipale;
            }
            set
            {
                this._CouleurPrincipale = value;
            }
        }

        [ProprieteAutomatized("MarkerColor", "$new CouleurNuancier(EnumTypeCouleur.Tendance, 1)$", EnumCasDeCopie.TypeDObjet)]
        public CouleurNuancier CouleurMarqueur
        {
            get
            {
                return this._CouleurMarqueur;
            }
            set
            {
                this._CouleurMarqueur = value;
            }
        }

        /// <summary>
        /// The default is a factory applied to each saved entry, the same one Charger passes for
        /// threshold colours.
        /// </summary>
        [ProprieteAutomatized("ThresholdColor", "$_ => new CouleurNuancier(EnumTypeCouleur.Tendance, 2)$", EnumCasDeCopie.ListeDObjet)]
        public List<CouleurNuancier> CouleursSeuil
        {
            get
            {
                return this._CouleursSeuil;
            }
            set
            {
                this._CouleursSeuil = value;
            }
        }
        #endregion

        #region METHODES

        /// <summary>
        /// Call this once loading is complete. Each call replaces the three nuanciers with new ones
        /// tied to the given theme.
        /// </summary>
        public void OwnerChargementFini(ThemeDashboard theme)
        {
            SetNuancierCouleurPrincipale(new NuancierCarte(theme, NuancierCarte.EnumTypeNuancierCarte.CouleurPrincipale));
            SetNuancierCouleurMarqueur(new NuancierCarte(theme, NuancierCarte.EnumTypeNuancierCarte.CouleurMarqueur));
            SetNuancierCouleurSeuil(new NuancierCarte(theme, NuancierCarte.EnumTypeNuancierCarte.CouleurSeuil));
        }

        #region CLONAGE
        /// <inheritdoc/>
        public virtual ICopyable CreerInstance()
        {
            return new ThemeCarte();
        }
        /// <inheritdoc/>
        public virtual RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            // Resets to defaults first, so a key missing from the group leaves a fresh default
            // object rather than the previous value.
            Initialiser();
            RetourAvecListErreur result = new();            
            // The objects just created by Initialiser are handed to the group to be filled, under
            // the same keys that Enregistrer writes.
            groupe.ChargerIEnregistrable(isChargerDepuisGray, args, this.CouleurPrincipale, PALETTE.CLE_COULEURPRINCIPALE);
            groupe.ChargerIEnregistrable(isChargerDepuisGray, args, this.CouleurMarqueur, PALETTE.CLE_COULEURMARQUEUR);
            // Each saved threshold entry is first created as a Tendance colour with index 2 and
            // then loaded, and the list's errors are collected into the result.
            result.AddRange(groupe.GetListAndRemove(CouleursSeuil, isChargerDepuisGray, args, PALETTE.CLE_COULEURSEUIL, null, _ => new CouleurNuancier(EnumTypeCouleur.Tendance, 2)));
            return result;
        }
        /// <inheritdoc/>
        public virtual void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            // Keys and order mirror Charger, so a key changed here must change there too.
            groupe.AjouterIEnregistrable(args, this.CouleurPrincipale, false, PALETTE.CLE_COULEURPRINCIPALE);
            groupe.AjouterIEnregistrable(args, this.CouleurMarqueur, false, PALETTE.CLE_COULEURMARQUEUR);
            groupe.AjouterFromList(args, CouleursSeuil, PALETTE.CLE_COULEURSEUIL);
        }
        /// <inheritdoc/>
        public virtual void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        { 
            // Copying from another type throws, with both type names in the message.
            if(elementACopier is not ThemeCarte other)
                throw new InterneException(IdentificationInterne.IdentificationsCenter + 51 + elementACopier.GetType() + " != " + GetType());
            // Copies into the existing colour objects rather than taking the other theme's
            // references.
            this.CouleurPrincipale.Copy(other.CouleurPrincipale, copyArgs);
            this.CouleurMarqueur.Copy(other.CouleurMarqueur, copyArgs);
            Cloneur.CopyList(this.CouleursSeuil, other.CouleursSeuil, copyArgs, null);
        }
        #endregion
        #region INIT
        /// <summary>
        /// Charger relies on these three resets to start from defaults, and indexes 0, 1 and 2
        /// match the defaults declared on the properties.
        /// </summary>
        protected virtual void Initialiser()
        {
            this.CouleurPrincipale = new CouleurNuancier(EnumTypeCouleur.Palette,0);
            this.CouleurMarqueur = new CouleurNuancier(EnumTypeCouleur.Tendance, 1);
            this.CouleursSeuil = new List<CouleurNuancier>();
        }
        #endregion
        #endregion

        public virtual string Cle => ThemeCarteBuild.CLE;
    }
}

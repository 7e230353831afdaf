/*
 * Holds one sort criterion on an indicator field: the field, the sort direction and a list of
 * selected values, saved to and reloaded from a GroupePersistantDico. Only the field's identifier
 * is persisted. After Charger has restored it, PostCharger(IChampOwner) must run to resolve it
 * back into a field of the report, since Charger itself never sets Indicateur. The values are
 * stored as one comma-joined string, written by PreEnregistrer during Enregistrer and split again
 * by the private PostCharger during Charger. The direction lives in the inherited
 * _TypeTriAlphaNumerique and is exposed as the boolean IsTriCroissant.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MyBuilder.Engine.Interface;
using MyCore.FW.Classe;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW.Interface;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyTranslation.FW;

namespace MyBuilder.BI.BI.Classe
{
    [ClasseAutomatizedAttribute(Cle = "ItemIndicatorSort", HasPreEnregistrer = true, HasPostCharger = true)]
    public sealed partial class ItemTriIndicateur : TriAlphaNumerique, IItemTriIndicateur
    {
        /// <summary>
        /// The identifier of the field, kept apart from _indic so it survives saving and loading
        /// and can be resolved again later.
        /// </summary>
        [ProprieteAutomatizedAttribute(Cle = "Indicator", CleGray = "Indicateur", ValeurParDefaut = "")]
        private string _identifiantIndicateur;
        private IChampIndicateur _indic;
        private List<string> _valeurs;

        /// <summary>
        /// Defaults to ascending; the other constructors chain here before overriding it.
        /// </summary>
        internal ItemTriIndicateur()
        {
            _TypeTriAlphaNumerique = EnumTri.Croissant;
        }

        internal ItemTriIndicateur(string indicateur, EnumTri triCroissant)
            : this()
        {
            _TypeTriAlphaNumerique = triCroissant;
            _identifiantIndicateur = indicateur;
        }

        /// <summary>
        /// The indicator must not be null, because its Identifiant is read directly.
        /// </summary>
        public ItemTriIndicateur(IChampIndicateur indicateur)
            : this()
        {
            Indicateur = indicateur;
            _identifiantIndicateur = indicateur.Identifiant;
        }

        /// <summary>
        /// Replaces the values with nombreValeur copies of rs_Tout; zero or a negative count leaves
        /// the list empty. For example, 3 gives three rs_Tout entries.
        /// </summary>
        internal void ModifierNombreValeur(int nombreValeur)
        {
            Valeurs.Clear();
            for (var i = 0; i < nombreValeur; i++)
            {
                Valeurs.Add(Traduction.rs_Tout);
            }
        }

        #region IItemTriIndicateur

        /// <summary>
        ///     L'indicateur utilisé pour le tri
        /// </summary>
        [ProprieteAutomatizedAttribute(IsPersistant = false, Cle = "")]
        public IChampIndicateur Indicateur
        {
            get { return _indic; }
            // Setting null keeps the previous identifier, so a failed resolution still leaves the
            // identifier available to save.
            private set
            {
                _indic = value;
                if (_indic != null)
                {
                    _identifiantIndicateur = _indic.Identifiant;
                }
            }
        }

        /// <summary>
        ///     Champ utilisé pour le tri
        /// </summary>
        public IChampIndicateur GetIndicateur
        {
            get { return _indic; }
        }

        /// <summary>
        ///     Le sens du tri
        /// </summary>
        [ProprieteAutomatizedAttribute(Cle = "Sort", ValeurParDefaut = true)]
        public bool IsTriCroissant
        {
            // Any direction other than Croissant reads as false.
            get { return _TypeTriAlphaNumerique == EnumTri.Croissant; }
            set { _TypeTriAlphaNumerique = value ? EnumTri.Croissant : EnumTri.Decroissant; }
        }

        /// <summary>
        ///     Les valeurs les du champ utilisé pour le tri
        /// </summary>
        [ProprieteAutomatizedAttribute(IsPersistant = false, Cle = "", TypeDeCopie = EnumCasDeCopie.ListeDeTypeDeBase, ValeurParDefaut = null)]
        public List<string> Valeurs
        {
            get { return _valeurs; }
            private set { _valeurs = value; }
        }

        #endregion

        /// <summary>
        /// Tries three lookups in turn: by identifier, then by SQL name, then by name. If all three
        /// return null, Indicateur stays null and the identifier is kept.
        /// </summary>
        internal void PostCharger(IChampOwner report)
        {
            Indicateur = (IChampIndicateur)report.GetChampByIdentifiant<ChampReport>(_identifiantIndicateur)
                           ?? GestionnaireChampHelper.GetChampDestByNomSQL<ChampReport>(report, _identifiantIndicateur)
                           ?? GestionnaireChampHelper.GetChampDestByNom<ChampReport>(report, _identifiantIndicateur);
        }

        private void PreEnregistrer(GroupePersistantDico groupe)
        {
            // An empty list is saved as a single rs_Tout entry. This changes Valeurs itself, not
            // only the saved text.
            if (!Valeurs.Any())
            {
                Valeurs.Add(Traduction.rs_Tout);
            }
            // For example, ["A","B"] is saved as "A,B". A value that contains a comma is split
            // into two values on reload.
            groupe.AjouterValeur(String.Join(",", Valeurs), "_Valeurs");
        }

        private RetourAvecListErreur PostCharger(GroupePersistantDico groupe, bool isChargerDepuisGray)
        {
            // Data loaded from the Gray format keeps the values under "Value"; the native format
            // uses "_Valeurs".
            var groupeExecution = groupe.GetProprieteAndRemove(isChargerDepuisGray ? "Value" : "_Valeurs", String.Empty);
            // A missing key yields the empty default, which splits into a list holding one empty
            // string, not an empty list.
            Valeurs = groupeExecution.Split(new[] { ',' }).ToList();
            return new RetourAvecListErreur();
        }

        #region TriIndicateurBI

        public EnumChamp TypeAvecAgregationApresRangEtVariation
        {
            // Requires Indicateur to be resolved; with a null indicator this property and
            // IsCalculTableur throw.
            get { return Indicateur.TypeAvecAgregation; }
        }

        public bool IsCalculTableur
        {
            get { return Indicateur.Calcul == EnumCalcul.Tableur; }
        }

        #endregion
        public override ICopyable CreerInstance()
        {
            return new ItemTriIndicateur();
        }

        public override RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args,
                                                     bool isChargerDepuisGray)
        {
            var retour = new RetourAvecListErreur();
            // If the base load fails, its result is returned and none of this class's keys are
            // read.
            var resultat = base.Charger(groupe, args, isChargerDepuisGray);
            if (!resultat.IsOperationReussie)
                return resultat;
            // Reads "Identifiant", with "Indicateur" as the Gray key.
            _identifiantIndicateur = groupe.GetProprieteAndRemove("Identifiant", "Indicateur", String.Empty, x=>x);
            // A missing direction defaults to ascending.
            IsTriCroissant = groupe.GetProprieteAndRemove<bool>("IsTriCroissant", null, true, null);
            var resultatGroupeExecution = PostCharger(groupe, isChargerDepuisGray);
            if (!resultatGroupeExecution.IsOperationReussie)
                retour.AddRange(resultatGroupeExecution);
            return retour;
        }

        public override void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            base.Enregistrer(groupe, args);
            // Runs before the identifier and direction are written, so an empty value list is
            // already filled with rs_Tout when it is saved.
            PreEnregistrer(groupe);
            groupe.AjouterValeur(_identifiantIndicateur, "Identifiant", String.Empty);
            groupe.AjouterValeur(IsTriCroissant, "IsTriCroissant", true);
        }

        public override void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            base.Copy(elementACopier, copyArgs);
            // The base copy runs before this type check, so a mismatched source is rejected only
            // after the base state has been copied.
            if (!(elementACopier is ItemTriIndicateur))
            {
                throw new InterneException("Impossible de faire une copie du type " + elementACopier.GetType() +
                                           " vers le type " + GetType());
            }
            var itemTriIndicateur = (ItemTriIndicateur)elementACopier;
            _identifiantIndicateur = itemTriIndicateur._identifiantIndicateur;
            // Shares the source's field instance; if that field is not null, it also overwrites
            // the identifier copied just above.
            Indicateur = itemTriIndicateur.Indicateur;
            IsTriCroissant = itemTriIndicateur.IsTriCroissant;
            // Copies into a new list so the two items do not share their values.
            Valeurs = new List<string>(itemTriIndicateur.Valeurs);
        }

        protected override void Initialiser()
        {
            base.Initialiser();
            _identifiantIndicateur = string.Empty;
            Indicateur = null;
            IsTriCroissant = true;
            Valeurs = new List<string>();
        }

        public string Cle
        {
            get { return "ItemIndicatorSort"; }
        }
    }
}

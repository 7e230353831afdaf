using MyBuilder.BI.Globale;
using MyBuilder.Engine.Interface;
using MyCore.FW.Classe;
using MyException.FW.Classe;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using System.Collections.Generic;

namespace MyBuilder.BI.BI.Classe
{
    /// <summary>
    /// Classe gérant les propriétés d'une liste de valeur.
    /// </summary>
    [ClasseAutomatized(Cle = NomBalise.ListProperty, HasPostCharger = true, HasPostEnregistrer = true)]
    public sealed class ProprieteListe :
    IReadOnlyProprieteListeMiseEnForme, ICopyable, IEnregistrable
    {
        #region Membres de IListe

        /// <summary>
        /// Obtient ou définit le fait que la liste soit multiSelection.
        /// </summary>
        [ProprieteAutomatized(Cle = NomBalise.IsMultipleSelection, ValeurParDefaut = false)]
        public bool IsSelectionMultiple { get; set; }

        /// <summary>
        /// Obtient ou définit le fait de montrer la valeur TOUT.
        /// </summary>
        [ProprieteAutomatized(Cle = NomBalise.IShowValueAll, ValeurParDefaut = true, CleGray = NomBalise.IsAfficherValeurTout)]
        public bool IsAfficherValeurTout { get; set; }

        /// <summary>
        /// Obtient ou définit le fait de montrer la valeur vide.
        /// </summary>
        [ProprieteAutomatized(Cle = NomBalise.IShowValueEmpty, ValeurParDefaut = true, CleGray = NomBalise.IsAfficherValeurVide)]
        public bool IsAfficherValeurVide { get; set; }

        /// <summary>
        /// Obtient ou définit le fait d'activer la recherche dans la liste.
        /// </summary>
        [ProprieteAutomatized(Cle = NomBalise.IsSearchEnabled, ValeurParDefaut = true, CleGray = NomBalise.IsActiverRecherche)]
        public bool IsActiverRecherche { get; set; }

        /// <summary>
        /// Obtient ou définit le fait de rafraichir automatiquement l'invité.
        /// </summary>
        [ProprieteAutomatized(Cle = NomBalise.IsRefreshAuto, ValeurParDefaut = false)]
        public bool IsRafraichirAutoInvite { get; set; }

        /// <summary>
        /// Obtient ou définit le titre du message de saise.
        /// </summary>
        [ProprieteAutomatized(Cle = NomBalise.TitleMessageEntry, ValeurParDefaut = "", CleGray = NomBalise.TitreMessageSaisie)]
        public string TitreMessageSaisie { get; set; }

        /// <summary>
        /// Obtient ou définit le message de saisie.
        /// </summary>
        [ProprieteAutomatized(Cle = NomBalise.MessageEntry, ValeurParDefaut = "", CleGray = NomBalise.MessageSaisie)]
        public string MessageSaisie { get; set; }

        /// <summary>
        /// Obtient ou définit le titre du message d'erreur.
        /// </summary>
        [ProprieteAutomatized(Cle = NomBalise.MessageEntryError, ValeurParDefaut = "", CleGray = NomBalise.TitreMessageErreur)]
        public string TitreMessageErreur { get; set; }

        /// <summary>
        /// Obtient ou définit le message d'erreur.
        /// </summary>
        [ProprieteAutomatized(Cle = NomBalise.ErrorMessage, ValeurParDefaut = "", CleGray = NomBalise.MessageErreur)]
        public string MessageErreur { get; set; }

        /// <summary>
        /// Obtient la valeur par défaut.
        /// </summary>
        [ProprieteAutomatized(Cle = "DefaultValue", ValeurParDefaut = "", CleGray = NomBalise.Valeur1ParDefaut, IsPersistant = false, TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
        public TexteFormule ValeurParDefaut { get; private set; }

        /// <summary>
        /// Obtient ou définit les valeurs selectionnées à l'invité.
        /// </summary>
        [ProprieteAutomatized(Cle = "Values", ValeurParDefaut = "")]
        public string SelectedValues { get; set; }

        /// <summary>
        /// Obtient ou définit le nombre de valeur selectionnable à l'invité.
        /// </summary>
        [ProprieteAutomatized(Cle = "NbValues", ValeurParDefaut = 0)]
        public int NbValeursSelectionnable { get; set; }

        /// <summary>
        /// Obtient ou définit le filigrane.
        /// </summary>
        [ProprieteAutomatized(Cle = NomBalise.PlaceHolder, ValeurParDefaut = "")]
        public string Filigrane { get; set; }
        #endregion

        #region Methodes de IListe

        /// <see cref="IReadOnlyProprieteListeMiseEnForme.IsForcerUneValeur"/>
        public bool IsForcerUneValeur()
        {
            // Only a count of exactly 1 forces a value; 0 (the default after Initialiser) and any
            // count above 1 leave the choice free.
            return NbValeursSelectionnable == 1;
        }
        #endregion

        #region Constructeur
        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="ProprieteListe"/>.
        /// </summary>
        internal ProprieteListe()
        {
            // Puts every property at the same defaults that Charger and Enregistrer use, so a
            // fresh instance saves nothing beyond the default values.
            this.Initialiser();
        }
        #endregion

        #region Methodes
        #region Persistance

        /// <summary>
        /// charger Valeur par défaut
        /// </summary>
        /// <param name="groupe">Groupe depuis le quel on charge.</param>
        /// <param name="args">argument du charger.</param>
        /// <param name="isChargerDepuisGray">Vrai si le chargement se fait depuis la comparaison avec la grise.</param>
        /// <returns>Erreurs.</returns>
        private RetourAvecListErreur ChargerValeurParDefaut(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            var retour = new RetourAvecListErreur();

            // When the group holds the expression tag, the existing TexteFormule object is filled
            // in place. Otherwise the default value is rebuilt from the plain formula text, with
            // string.Empty when that tag is absent too.
            if (groupe.Contains(NomBalise.DefaultValueExpression))
                groupe.ChargerIEnregistrable(isChargerDepuisGray, args, this.ValeurParDefaut, NomBalise.FormuleValeurParDefaut, NomBalise.ListProperty);
            else
                this.ValeurParDefaut = new TexteFormule(groupe.GetProprieteAndRemove(NomBalise.FormuleValeurParDefaut, NomBalise.ListProperty, string.Empty));

            // Nothing in this method adds errors, so the result is always an empty, successful
            // list.
            return retour;
        }

        /// <summary>
        /// Enregistre la valeur par defaut.
        /// </summary>
        /// <param name="groupe">gorupe à utiliser.</param>
        /// <param name="args">Arg à utilisé.</param>
        private void EnregistrerValeurParDefaut(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            // The default value is written under the formula tag. The load side reads that same
            // tag either as a nested element or as plain text.
            groupe.AjouterIEnregistrable(args, this.ValeurParDefaut, false, NomBalise.FormuleValeurParDefaut);
        }

        #endregion
        #region Copyable
        /// <see cref="ICopyable.CreerInstance()"/>
        public ICopyable CreerInstance()
        {
            return new ProprieteListe();
        }
        #endregion
        #endregion

        /// <see cref="IEnregistrable.Charger(GroupePersistantDico, EnumEnregistrerArgs, bool)"/>
        public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            // Reset first so that any tag missing from the group falls back to the defaults rather
            // than keeping values from an earlier load or copy.
            Initialiser();

            var retour = new RetourAvecListErreur();

            // Each read removes its tag from the group. The second key is the alternate name
            // passed for the gray comparison, and the last argument is the default. Flags that
            // default to true must pass true here to match Initialiser and Enregistrer.
            this.IsSelectionMultiple = groupe.GetProprieteAndRemove<bool>(NomBalise.IsMultipleSelection);
            this.IsAfficherValeurTout = groupe.GetProprieteAndRemove<bool>(NomBalise.IShowValueAll, NomBalise.IsAfficherValeurTout, true);
            this.IsAfficherValeurVide = groupe.GetProprieteAndRemove<bool>(NomBalise.IShowValueEmpty, NomBalise.IsAfficherValeurVide, true);
            this.IsActiverRecherche = groupe.GetProprieteAndRemove<bool>(NomBalise.IsSearchEnabled, NomBalise.IsActiverRecherche, true);
            this.IsRafraichirAutoInvite = groupe.GetProprieteAndRemove<bool>(NomBalise.IsRefreshAuto);
            this.TitreMessageSaisie = groupe.GetProprieteAndRemove(NomBalise.TitleMessageEntry, NomBalise.TitreMessageSaisie);
            this.MessageSaisie = groupe.GetProprieteAndRemove(NomBalise.MessageEntry, NomBalise.MessageSaisie);
            this.TitreMessageErreur = groupe.GetProprieteAndRemove(NomBalise.MessageEntryError, NomBalise.TitreMessageErreur);
            this.MessageErreur = groupe.GetProprieteAndRemove(NomBalise.ErrorMessage, NomBalise.MessageErreur);
            // Plain-text values read with no default argument. Empty text comes back when the tag
            // is absent only if the library's default is string.Empty, which is what Initialiser
            // sets.
            this.SelectedValues = groupe.GetProprieteAndRemove(NomBalise.Values);
            this.NbValeursSelectionnable = groupe.GetProprieteAndRemove<int>(NomBalise.NbValues);
            this.Filigrane = groupe.GetProprieteAndRemove(NomBalise.PlaceHolder);

            // The default value is loaded last, after the simple tags have been taken out of the
            // group.
            var erreursValeurParDefaut = this.ChargerValeurParDefaut(groupe, args, isChargerDepuisGray);

            // Only a failed sub-load adds its errors. A successful one leaves retour empty.
            if (!erreursValeurParDefaut.IsOperationReussie)
                retour.AddRange(erreursValeurParDefaut);

            return retour;
        }

        /// <see cref="IEnregistrable.Enregistrer(GroupePersistantDico, EnumEnregistrerArgs)"/>
        public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            // Each write passes the same default that Initialiser sets (false, true, empty, 0).
            // That value has to stay in line with the default used on load, or a value saved as a
            // default will read back differently.
            groupe.AjouterValeur(this.IsSelectionMultiple, NomBalise.IsMultipleSelection, false);
            groupe.AjouterValeur(this.IsAfficherValeurTout, NomBalise.IShowValueAll, true);
            groupe.AjouterValeur(this.IsAfficherValeurVide, NomBalise.IShowValueEmpty, true);
            groupe.AjouterValeur(this.IsActiverRecherche, NomBalise.IsSearchEnabled, true);
            groupe.AjouterValeur(this.IsRafraichirAutoInvite, NomBalise.IsRefreshAuto, false);
            groupe.AjouterValeur(this.TitreMessageSaisie, NomBalise.TitleMessageEntry, string.Empty);
            groupe.AjouterValeur(this.MessageSaisie, NomBalise.MessageEntry, string.Empty);
            groupe.AjouterValeur(this.TitreMessageErreur, NomBalise.MessageEntryError, string.Empty);
            groupe.AjouterValeur(this.MessageErreur, NomBalise.ErrorMessage, string.Empty);
            groupe.AjouterValeur(this.SelectedValues, NomBalise.Values, string.Empty);
            groupe.AjouterValeur(this.NbValeursSelectionnable, NomBalise.NbValues, 0);
            groupe.AjouterValeur(this.Filigrane, NomBalise.PlaceHolder, string.Empty);

            // The default value is a nested object written by its own method, after the simple
            // values.
            this.EnregistrerValeurParDefaut(groupe, args);
        }

        #region Copyable
        /// <see cref="ICopyable.Copy(ICopyable, CopyArgs)"/>
        public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            // Copying from any other type throws InterneException. The message names the source
            // type, the tag and this type.
            var source = elementACopier as ProprieteListe;

            if (source == null)
                throw new InterneException(string.Concat(UtileLibellePropriete.GetCopieNonValide(), elementACopier.GetType(), NomBalise.ListProperty, this.GetType()));

            this.IsSelectionMultiple = source.IsSelectionMultiple;
            this.IsAfficherValeurTout = source.IsAfficherValeurTout;
            this.IsAfficherValeurVide = source.IsAfficherValeurVide;
            this.IsActiverRecherche = source.IsActiverRecherche;
            this.IsRafraichirAutoInvite = source.IsRafraichirAutoInvite;
            this.TitreMessageSaisie = source.TitreMessageSaisie;
            this.MessageSaisie = source.MessageSaisie;
            this.TitreMessageErreur = source.TitreMessageErreur;
            this.MessageErreur = source.MessageErreur;
            // The default value is copied into the existing TexteFormule, not replaced by
            // reference, so this instance keeps its own object.
            this.ValeurParDefaut.Copy(source.ValeurParDefaut, copyArgs);
            this.SelectedValues = source.SelectedValues;
            this.NbValeursSelectionnable = source.NbValeursSelectionnable;
            this.Filigrane = source.Filigrane;
        }

        #endregion

        /// <summary>
        /// The single source of defaults, used by the constructor and again at the start of every
        /// Charger.
        /// </summary>
        private void Initialiser()
        {
            this.IsSelectionMultiple = false;
            this.IsAfficherValeurTout = true;
            this.IsAfficherValeurVide = true;
            this.IsActiverRecherche = true;
            this.IsRafraichirAutoInvite = false;
            this.TitreMessageSaisie = string.Empty;
            this.MessageSaisie = string.Empty;
            this.TitreMessageErreur = string.Empty;
            this.MessageErreur = string.Empty;
            this.ValeurParDefaut = new TexteFormule();
            this.SelectedValues = string.Empty;
            this.NbValeursSelectionnable = 0;
            this.Filigrane = string.Empty;
        }

        /// <summary>
        /// Obtient la clé de l'obket gérant.
        /// </summary>
        public string Cle => NomBalise.ListProperty;
    }
}

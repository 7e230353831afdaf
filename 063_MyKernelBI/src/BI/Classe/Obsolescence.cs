/*
 * Holds an obsolescence marker for a field: whether it is obsolete, when it became so, who set it,
 * and which field substitutes for it. Charger and Enregistrer move only four values through a
 * GroupePersistantDico: the substitution identifier, the author, the date and the flag.
 * Destinataires and Heritage are kept in memory and carried only by Copy. The substitution field
 * is stored as an identifier and is resolved to a Champ only when BindSubstitutionField runs, so
 * ChampSubstitution stays null after loading or copying until an owner binds it.
 */
using System;
using System.Collections.Generic;
using MyCore.FW.Classe;
using MyException.FW.Classe;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyKernel.BI.BI.MyEnum;

namespace MyKernel.BI.BI.Classe
{
    [ClasseAutomatized(Cle = "Obsolescence")]
    public sealed class Obsolescence : ICopyable, IEnregistrable
    {
        public Obsolescence()
        {
            // Starts from the same defaults that Charger resets to, so a new instance and one
            // loaded from an empty group hold the same values.
            InitialiserValeurs();
        }

        [ProprieteAutomatized(Cle = "SubstitutionFieldId", ValeurParDefaut = "")]
        public string ChampSubstitutionId { set; get; }
        
        public Champ ChampSubstitution { set; get; }

        [ProprieteAutomatized(Cle = "CreateBy", ValeurParDefaut = "")]
        public string CreePar { set; get; }

        [ProprieteAutomatized(Cle = "ObsolescenceDate", ValeurParDefaut = null)]
        public DateTime? DateObsolescence { set; get; }
        
        
        [ProprieteAutomatized(Cle = "IsObsolete", ValeurParDefaut = false)]
        public bool IsObsolete { set; get; }

        [ProprieteAutomatized(Cle = "Recipies", IsPersistant = false, TypeDeCopie = EnumCasDeCopie.ListeDeTypeDeBase, ValeurParDefaut = "")]
        public List<string> Destinataires { set; get; }

        [ProprieteAutomatized(IsPersistant = false, ValeurParDefaut = "$new Heritage()$", TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
        public Heritage Heritage { private set; get; }

        public string Message { set; get; }

        /// <summary>
        /// Resolves the stored identifier through the owner. It has to run after Charger or Copy,
        /// because neither of them sets ChampSubstitution.
        /// </summary>
        internal void BindSubstitutionField(IChampOwner champOwner)
        {
            ChampSubstitution = champOwner.GetChampByIdentifiant<Champ>(ChampSubstitutionId);
        }
        
        #region ICopyable
        
        public ICopyable CreerInstance()
        {
            return new Obsolescence();
        }

        #endregion
        #region IEnregistrable

        public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            // Resets everything first. Because the group holds no entries for Destinataires and
            // Heritage, each load returns them to an empty list and a new Heritage.
            InitialiserValeurs();
            var retour = new RetourAvecListErreur();
            ChampSubstitutionId = groupe.GetProprieteAndRemove(StringResources.GetString(-2049159194), null, string.Empty);
            CreePar = groupe.GetProprieteAndRemove(StringResources.GetString(-2049159268), null, string.Empty);
            // The date is read as nullable, so an absent entry leaves DateObsolescence null.
            DateObsolescence = groupe.GetProprieteDateTimeAndRemove(StringResources.GetString(-2049159283), null, null);
            IsObsolete = groupe.GetProprieteAndRemove(StringResources.GetString(-2049159258), null, false);
            return retour;
        }

        public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            groupe.AjouterValeur(ChampSubstitutionId, StringResources.GetString(-2049159194), string.Empty);
            groupe.AjouterValeur(CreePar, StringResources.GetString(-2049159268), string.Empty);
            // A null date writes no entry at all, and Charger reads that absence back as null, so
            // the round trip holds.
            if (DateObsolescence.HasValue)
            {
                groupe.AjouterValeur(DateObsolescence.Value, StringResources.GetString(-2049159283));
            }
            groupe.AjouterValeur(IsObsolete, StringResources.GetString(-2049159258), false);
        }
        #endregion

        #region ICopiable
        
        public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            var autre = elementACopier as Obsolescence;
            // Only an Obsolescence is accepted. Any other type raises InterneException with both
            // type names in the message.
            if (autre == null) throw new InterneException(StringResources.GetString(-2049177044) + elementACopier.GetType() + StringResources.GetString(-2049176684) + GetType());
            ChampSubstitutionId       = autre.ChampSubstitutionId;
            CreePar                   = autre.CreePar;
            DateObsolescence          = autre.DateObsolescence;
            IsObsolete                = autre.IsObsolete;
            // Builds a new list so that later edits to either instance's recipients do not affect
            // the other.
            Destinataires             = new List<string>(autre.Destinataires);
            // Copies into this instance's own Heritage rather than sharing the source's object.
            Heritage.Copy(autre.Heritage, copyArgs);
        }

        #endregion

        private void InitialiserValeurs()
        {
            ChampSubstitutionId             = string.Empty;
            CreePar                         = string.Empty;
            DateObsolescence                = null;
            IsObsolete                      = false;
            Destinataires                   = new List<string>();
            Heritage                        = new Heritage();
        }

        #region IEnregistrableRoot

        /// <summary>
        /// Key that identifies this element, taken from the string resources.
        /// </summary>
        public string Cle => StringResources.GetString(-2049172737);
        
        #endregion
    }
}

using System;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyKernel.BI.BI.Interface;
using MyException.FW.Classe;
using MyCore.FW.Classe;
using MyKernel.BI.Attribut;
using System.Diagnostics;

namespace MyKernel.BI.BI.Classe
{
    /// <summary>
    /// Classe indiquant le niveau d'héritage de la donnée concernée dans sa hiérarchie de paramétrage : Projet, Dossier, Centre d'information, Centre d'information utilisateur.
    /// </summary>
    [DebuggerDisplay("Niveau = {_NiveauHeritage}")]
    [ClasseAutomatized(Cle = "")]
    public sealed partial class Heritage : ICopyable, IEnregistrable
    {
        /// <summary>
        /// Niveau d'héritage.
        /// </summary>
        [ProprieteAutomatized(Cle = "HeritageLevel", ValeurParDefaut = 0)]
        private int _NiveauHeritage;

        /// <summary>
        ///Niveau de profondeur de la donnée (niveau 0: propre à l'utilisateur concerné)  
        /// </summary>
        /// <param name="niveau">0,1,2 ou 3</param>
        public Heritage(int niveau = 0)
        {
            // The level is reset first, then replaced by the argument. Negative values and values
            // above 3 are not rejected.
            this.ReinitialiserProprietes();

            _NiveauHeritage = niveau;
        }

        /// <summary>
        /// Booléen indiquant si elle est modifiable ou non.
        /// </summary>
        public bool IsItemModifiable
        {
            // Only level 0 is editable, and IsItemVerrouilled is always its opposite.
            get { return _NiveauHeritage == 0; }
        }

        /// <summary>
        /// Booléen indiquant si elle est verrouillée ou non.
        /// </summary>
        public bool IsItemVerrouilled
        {
            get { return _NiveauHeritage != 0; }
        }

        /// <summary>
        /// Augmenter le niveau d'héritage
        /// </summary>
        public void AugmenterHeritage()
        {
            // Each step down the hierarchy adds 1, and there is no upper bound. For example, a
            // value owned at level 0 seen two levels down has level 2.
            _NiveauHeritage += 1;
        }

        internal string LevelText()
        {
            // Level 0 shows as an empty string, so only inherited values show a number.
            return (_NiveauHeritage != 0) ? _NiveauHeritage.ToString() : string.Empty;
        }

        /// <summary>
        /// Réinitialiser le niveau d'héritage
        /// </summary>
        public void Reinitialiser()
        {
            _NiveauHeritage = 0;
        }

        /// <summary>
        /// Indique si le niveau d'héritage est le paramètre en entré.
        /// </summary>
        /// <param name="niveau"></param>
        /// <returns></returns>
        public bool IsNiveauAEnregistrer(int niveau)
        {
            // A negative argument acts as a wildcard and matches every level. For example, -1
            // always returns true, while 2 matches only level 2.
            return (niveau >= 0) ? (niveau == _NiveauHeritage) : true;
        }

        /// <summary>
        /// Récupérer le niveau d'héritage en entier
        /// </summary>
        /// <returns></returns>
        public int GetNiveauHeritage()
        {
            return _NiveauHeritage;
        }

        /// <summary>
        /// Retirer l'héritage du groupe
        /// </summary>        
        internal static void RemoveFromGroup(GroupePersistantDico groupe)
        {
            // Only the key is removed. A missing key later loads as level 0 through the default in
            // Charger.
            groupe.Remove("HeritageLevel"); //RetourAvecErreur doit toujours avoir le niveau d'héritage à 0. Ce doit déjà etre mis à 0 lors de lenregistrement (sauf en mode manuel)
        }

        /// <summary>
        /// <see cref="object.Equals(object)"/>
        /// </summary>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj))  return true;

            return obj is Heritage heritage && Equals(heritage);
        }

        private bool Equals(Heritage autre)
        {
            return _NiveauHeritage == autre._NiveauHeritage;
        }

        /// <summary>
        /// <see cref="object.GetHashCode"/>
        /// </summary>
        public override int GetHashCode()
        {
            // The hash is the level itself, which agrees with Equals on level alone.
            return _NiveauHeritage;
        }

        /// <summary>
        /// <see cref="object.operator!="/>
        /// </summary>
        public static bool operator != (Heritage a, Heritage b)
        {
            // The operators dereference both sides directly, so a null operand throws
            // NullReferenceException. Comparing to null needs ReferenceEquals or "is null".
            return a._NiveauHeritage != b._NiveauHeritage;
        }

        /// <summary>
        /// <see cref="object.operator=="/>
        /// </summary>
        public static bool operator ==(Heritage a, Heritage b)
        {
            return a._NiveauHeritage == b._NiveauHeritage;
        }

        /// <summary>
        /// <see cref="object.operator≤"/>
        /// </summary>
        public static bool operator <=(Heritage a, Heritage b)
        {
            return a._NiveauHeritage <= b._NiveauHeritage;
        }

        /// <summary>
        /// <see cref="object.operator≥"/>
        /// </summary>
        public static bool operator >=(Heritage a, Heritage b)
        {
            return a._NiveauHeritage >= b._NiveauHeritage;
        }

        #region ICopyable

        /// <inheritdoc cref="ICopyable.CreerInstance"/>
        public ICopyable CreerInstance()
        {
            // A fresh instance always starts at level 0, and Copy then sets the level.
            return new Heritage(0);
        }

        #endregion // ICopyable
        #region IEnregistrable

        /// <inheritdoc cref="IEnregistrable.Charger(GroupePersistantDico, EnumEnregistrerArgs, bool)"/>
        public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            ReinitialiserProprietes();

            var retour = new RetourAvecListErreur();
            _NiveauHeritage = groupe.GetProprieteAndRemove("HeritageLevel", null, 0);
            return retour;
        }

        /// <inheritdoc cref="IEnregistrable.Enregistrer(GroupePersistantDico, EnumEnregistrerArgs)"/>
        public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            // Level 0 is the default and is passed as such, matching the default of 0 used on
            // load.
            groupe.AjouterValeur(_NiveauHeritage, "HeritageLevel", 0);
        }

        #endregion // IEnregistrable

        /// <inheritdoc cref="ICopyable.Copy"/>
        public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            if (!(elementACopier is Heritage deElementACopier))
                throw new InterneException("Impossible de copier '" + elementACopier.GetType() + "' dans '" + (GetType()));
            
            this._NiveauHeritage = deElementACopier._NiveauHeritage;
        }

        /// <summary>
        /// Réinitialise les propriétés de cette instance.
        /// </summary>
        private void ReinitialiserProprietes()
        {
            _NiveauHeritage = 0;
        }

        #region Clé de condition
        
        /// <summary>
        /// Clé ne pas utiliser pour les lire/écrire de/dans l'objet Gray
        /// </summary>
        public string Cle => string.Empty;

        #endregion // Clé de condition
    }
}

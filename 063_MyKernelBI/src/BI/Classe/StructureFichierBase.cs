/*
 * Shared base for file-structure settings: it holds the IsUtiliseCache flag and gives every
 * subclass the load, save, copy and reset steps that it extends. The constructor and each Charger
 * call run Initialiser, so subclass fields are back to their defaults before anything is read.
 * Subclasses must supply an instance factory, a sharing answer and a settings comparison.
 */
using MyCore.FW.Classe;
using MyException.FW.Classe;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

namespace MyKernel.BI.BI.Classe
{
    [ClasseAutomatized(Cle = nameof(StructureFichierBase), HasPreEnregistrer = true, HasPreCharger = true)]
    public abstract partial class StructureFichierBase : ICopyable, IEnregistrable
    {
        private bool _IsUtiliseCache;

        /// <summary>
        /// Initialiser is virtual, so a subclass override runs here before the subclass constructor
        /// body.
        /// </summary>
        protected StructureFichierBase()
        {
            this.Initialiser();
        }

        [ProprieteAutomatized(Cle = "IsUseCache", ValeurParDefaut = true, IsPersistant = false)]
        public bool IsUtiliseCache
        {
            get
            {
                return this._IsUtiliseCache;
            }
            set
            {
                this._IsUtiliseCache = value;
            }
        }

        private void EnregistrerBase(GroupePersistantDico groupe)
        {
            groupe.AjouterValeur<bool>(this.IsUtiliseCache, nameof(this.IsUtiliseCache));
        }

        /// <summary>
        /// Reads without removing the key, so subclasses can still check whether it is present.
        /// </summary>
        private RetourAvecErreur CompletionApresUpgrade(GroupePersistantDico groupe)
        {
            this.IsUtiliseCache = groupe.GetPropriete(nameof(this.IsUtiliseCache), defaut: true);
            return RetourAvecErreur.OperationReussie;
        }

        public virtual RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            // Resetting first means any key missing from the groupe leaves its field at the
            // default.
            this.Initialiser();

            RetourAvecListErreur retour = new RetourAvecListErreur();
            RetourAvecErreur retCompletion = this.CompletionApresUpgrade(groupe);
            if (!retCompletion.IsOperationReussie)
            {
                retour.Add(retCompletion);
                return retour;
            }

            return retour;
        }

        public virtual void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            this.EnregistrerBase(groupe);
        }

        public virtual void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            // The type check is done before anything is copied.
            if (!(elementACopier is StructureFichierBase conf))
            {
                throw new InterneException($"{nameof(elementACopier)}:[{elementACopier.GetType()}] n'est pas comaptible avec l'élément [{this.GetType()}].");
            }

            this.IsUtiliseCache = conf.IsUtiliseCache;
        }

        protected virtual void Initialiser()
        {
            this.IsUtiliseCache = true;
        }

        /// <inheritdoc/>
        public virtual string Cle
        {
            get
            {
                // Every subclass returns this same key unless it overrides the property.
                return nameof(StructureFichierBase);
            }
        }

        internal abstract bool SupportsSharing();

        internal abstract bool IsSameSettings(StructureFichierBase obj);

        public abstract ICopyable CreerInstance();
    }
}

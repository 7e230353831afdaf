/*
 * Base for ETL output targets. Each subclass reports a fixed destination type and saves, loads and
 * copies its own settings on top of these hooks. The base only writes DestinationType on save,
 * with DW passed as the default. Its load, copy and reset steps do nothing, so subclasses call
 * them first and then handle their own fields.
 */
using MyCore.FW.Classe;
using MyException.FW.Classe;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

namespace MyKernel.BI.BI.Classe
{
    [ClasseAutomatized(Cle = "DestinationETLBase", InitialiserAuCharger = false)]
    public abstract class DestinationETLBase : ICopyable, IEnregistrable
    {
        /// <summary>
        /// Loading, copying and resetting are switched off for this property, because its value
        /// comes from the subclass override and not from stored state.
        /// </summary>
        [ProprieteAutomatized(Cle = "DestinationType",
            ValeurParDefaut = EnumDestinationType.DW,
            ConditionCharger = "false",
            IsCopyable = false,
            IsInitialiser = false)]
        public abstract EnumDestinationType DestinationType
        {
            get;
        }

        /// <summary>
        /// Calls the virtual reset, so a subclass override runs before that subclass's constructor
        /// body.
        /// </summary>
        protected DestinationETLBase()
        {
            Initialiser();
        }

        public abstract ICopyable CreerInstance();


        public virtual RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            return new RetourAvecListErreur();
        }

        public virtual void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            groupe.AjouterValeur(DestinationType, "DestinationType", EnumDestinationType.DW);
        }

        public virtual void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
        }

        protected virtual void Initialiser()
        {
        }

        public virtual string Cle
        {
            get
            {
                return "DestinationETLBase";
            }
        }
    }
}

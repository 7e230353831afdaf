/*
 * Holds a report's chart and gauge settings and its chart identifiers, and reads them back from a
 * persisted group. Charger first resets the instance through _init. It then lets the group load
 * the two nested property objects, and only after that takes the identifier strings out of the
 * group. Copy updates the nested objects in place and copies only the first identifier.
 * Enregistrer writes nothing, which matches ConditionEnregistrer false on every property.
 */
using MyCore.FW.Classe;
using MyException.FW.Classe;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyTableur.FW.FW.Interface;

namespace MyBuilder.BI.BI.Classe
{
    [ClasseAutomatized(Cle = "StructureGraphique")]
    public sealed class StructureGraphique : ICopyable, IEnregistrable
    {
        /// <summary>
        /// The constructor is internal, so CreerInstance on an existing instance is the public way
        /// to get a fresh one.
        /// </summary>
        internal StructureGraphique()
        {
            _init();
        }

        [ProprieteAutomatized
            (
            Cle = "",
            ValeurParDefaut = "$new ProprieteGraphique()$",
            ConditionEnregistrer = "false",
            TypeDeCopie = EnumCasDeCopie.TypeDObjet
            )]
        public ProprieteGraphique ProprieteGraphique { get; private set; }

        [ProprieteAutomatized
            (
            Cle = "",
            ValeurParDefaut = "$new ProprieteJauge()$",
            ConditionEnregistrer = "false",
            TypeDeCopie = EnumCasDeCopie.TypeDObjet
            )]
        public ProprieteJauge ProprieteJauge { get; private set; }

        [ProprieteAutomatized
            (Cle = "GraphicID",
            CleGray = "NomGraphe",
            ConditionEnregistrer = "false",
            ValeurParDefaut = ""
            )]
        public string IdentifiantGraphique { get; private set; }

        /// <summary>
        /// IsCopyable and IsInitialiser are false here, matching Copy and _init, which both leave
        /// this value untouched.
        /// </summary>
        [ProprieteAutomatized
            (
            Cle = "RealGraphicName",
            ValeurParDefaut = "",
            ConditionEnregistrer = "false",
            IsCopyable = false,
            IsInitialiser = false
            )]
        public string IdentifiantReelGraphique { get; private set; }

        public ICopyable CreerInstance()
        {
            return new StructureGraphique();
        }

        public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            // Resetting first means a key absent from the group leaves the default value rather
            // than one from an earlier load.
            _init();
            RetourAvecListErreur retour = new RetourAvecListErreur();
            groupe.ChargerIEnregistrable(isChargerDepuisGray, args, this.ProprieteGraphique);
            groupe.ChargerIEnregistrable(isChargerDepuisGray, args, this.ProprieteJauge);
            // The current key GraphicID is passed together with the gray key NomGraphe, which the
            // property declares as CleGray.
            this.IdentifiantGraphique = groupe.GetProprieteAndRemove("GraphicID", "NomGraphe");
            this.IdentifiantReelGraphique = groupe.GetProprieteAndRemove("RealGraphicName");
            return retour;
        }

        public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
        }
        public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            StructureGraphique element = elementACopier as StructureGraphique;
            // A source of any other type raises InterneException instead of being partly copied.
            if (element == null)
                throw new InterneException("Impossible de copier l'element de type " + elementACopier.GetType() + " dans une instance de type" + this.GetType());
            this.ProprieteGraphique.Copy(element.ProprieteGraphique, copyArgs);
            this.ProprieteJauge.Copy(element.ProprieteJauge, copyArgs);
            this.IdentifiantGraphique = element.IdentifiantGraphique;
        }
        private void _init()
        {
            this.ProprieteGraphique = new ProprieteGraphique();
            this.ProprieteJauge = new ProprieteJauge();
            this.IdentifiantGraphique = string.Empty;
        }


        public string Cle { get { return "StructureGraphique"; } }
    }
}

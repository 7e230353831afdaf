using MyCore.FW.Classe;
using MyException.FW.Classe;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

namespace MyKernel.BI.BI.Classe
{
    /// <summary>
    /// La structure d'un fichier texte : sa première ligne est-elle un en-tête.
    /// </summary>
    public sealed class StructureTexte : StructureFichierBase
    {
        public bool IsEntete { get; set; }

        internal override bool SupportsSharing() => true;

        internal override bool IsSameSettings(StructureFichierBase obj) => obj is StructureTexte autre && autre.IsEntete == IsEntete;

        public override ICopyable CreerInstance() => new StructureTexte();

        public override string Cle => nameof(StructureTexte);

        public override RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            RetourAvecListErreur retour = base.Charger(groupe, args, isChargerDepuisGray);
            IsEntete = groupe.GetProprieteAndRemove(nameof(IsEntete), null, false);
            return retour;
        }

        public override void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            base.Enregistrer(groupe, args);
            groupe.AjouterValeur(IsEntete, nameof(IsEntete));
        }

        public override void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            base.Copy(elementACopier, copyArgs);
            if (elementACopier is not StructureTexte structure)
            {
                throw new InterneException(TypeCopieIncompatibleException.Message + elementACopier.GetType() + TypeCopieIncompatibleException.MessageCopieQuNotCopier + GetType());
            }
            IsEntete = structure.IsEntete;
        }
    }
}

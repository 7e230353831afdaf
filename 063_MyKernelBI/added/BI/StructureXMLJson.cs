using MyCore.FW.Classe;
using MyException.FW.Classe;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

namespace MyKernel.BI.BI.Classe
{
    /// <summary>
    /// La structure d'un fichier XML ou JSON (lu par un web service) : le chemin (XPath, ou chemin de propriétés
    /// JSON) du nœud dont les enfants sont les enregistrements.
    /// </summary>
    public sealed class StructureXMLJson : StructureFichierBase
    {
        public string XPathSelected { get; set; } = string.Empty;

        internal override bool SupportsSharing() => true;

        internal override bool IsSameSettings(StructureFichierBase obj) => obj is StructureXMLJson autre && autre.XPathSelected == XPathSelected;

        public override ICopyable CreerInstance() => new StructureXMLJson();

        public override string Cle => nameof(StructureXMLJson);

        public override RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            RetourAvecListErreur retour = base.Charger(groupe, args, isChargerDepuisGray);
            XPathSelected = groupe.GetProprieteAndRemove(nameof(XPathSelected), null, string.Empty);
            return retour;
        }

        public override void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            base.Enregistrer(groupe, args);
            groupe.AjouterValeur(XPathSelected, nameof(XPathSelected));
        }

        public override void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            base.Copy(elementACopier, copyArgs);
            if (elementACopier is not StructureXMLJson structure)
            {
                throw new InterneException(TypeCopieIncompatibleException.Message + elementACopier.GetType() + TypeCopieIncompatibleException.MessageCopieQuNotCopier + GetType());
            }
            XPathSelected = structure.XPathSelected;
        }
    }
}

using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

namespace MyKernel.BI.BI.Classe
{
    public abstract partial class ChampBase
    {
        /// <summary>The other field holds the same saved properties as this one; a missing field holds none.</summary>
        public bool EqualsProperties(ChampBase autre)
        {
            if (autre == null)
                return false;
            var groupe = new GroupePersistantDico(Cle);
            Enregistrer(groupe, EnumEnregistrerArgs.Defaut);
            var groupeAutre = new GroupePersistantDico(autre.Cle);
            autre.Enregistrer(groupeAutre, EnumEnregistrerArgs.Defaut);
            return ConvertisseurToXML.ToStringXML(groupe) == ConvertisseurToXML.ToStringXML(groupeAutre);
        }
    }
}

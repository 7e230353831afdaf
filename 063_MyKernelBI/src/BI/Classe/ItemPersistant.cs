using System.IO;
using MyPersistance.FW.Persistance.Classe;

namespace MyKernel.BI.BI.Classe
{
    /// <summary>
    /// Écriture du groupe d'un item dans le flux d'une entrée d'archive (WriteDelegate de la persistance zip).
    /// </summary>
    public readonly partial struct ItemPersistantDico
    {
        public void EnregistrerFichierXML(string nomEntree, Stream stream) => Group.EnregistrerFichierXML(nomEntree, stream);

        public void EnregistrerFichierBinaire(string nomEntree, Stream stream) => Group.EnregistrerFichierBinaire(nomEntree, stream);
    }

    public readonly partial struct ItemPersistantBinaire
    {
        /// <summary>
        /// L'item avec son groupe sous forme de dictionnaire (l'identifiant et le nom restent).
        /// </summary>
        public ItemPersistantDico ToItemPersistantDico() => new ItemPersistantDico(IdentifiantItem, NomItem, Groupe.ToGroupePersistantDico());

        public void EnregistrerFichierXML(string nomEntree, Stream stream) => Groupe.EnregistrerFichierXML(nomEntree, stream);

        public void EnregistrerFichierBinaire(string nomEntree, Stream stream) => Groupe.EnregistrerFichierBinaire(nomEntree, stream);
    }
}

using MyPersistance.FW.Persistance.Interface;

namespace MyPersistance.FW.Persistance.Classe
{
    /// <summary>
    /// Relit le binaire écrit par ConvertisseurToBinaire. Une sorte de noeud inconnue donne une FormatException.
    /// derniereCleACharger : la lecture des enfants de la racine s'arrête après l'enfant de cette clé.
    /// </summary>
    public static partial class ConvertisseurFromBinaire
    {
        public static DonneePersistanteBase CreerFromBinaire(BinaryReader reader, string derniereCleACharger = null)
        {
            byte sorte = reader.ReadByte();
            string cle = reader.ReadString();
            switch (sorte)
            {
                case ConvertisseurToBinaire.SortePropriete:
                    return new ProprieteString(cle, reader.ReadBoolean() ? reader.ReadString() : null);
                case ConvertisseurToBinaire.SorteGroupe:
                    var groupe = new GroupePersistantDico(cle);
                    Remplir(reader, groupe, derniereCleACharger);
                    return groupe;
                case ConvertisseurToBinaire.SorteListe:
                    var liste = new GroupePersistantList(cle);
                    Remplir(reader, liste, derniereCleACharger);
                    return liste;
                default:
                    throw new FormatException(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Sorte de donnée persistante inconnue : {0}", sorte));
            }
        }

        private static void Remplir(BinaryReader reader, IGroupePersistance groupe, string derniereCleACharger)
        {
            int nombre = reader.ReadInt32();
            if (nombre < 0)
            {
                throw new FormatException(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Nombre d'enfants négatif : {0}", nombre));
            }
            for (int i = 0; i < nombre; i++)
            {
                DonneePersistanteBase donnee = CreerFromBinaire(reader);
                groupe.Add(donnee);
                if (derniereCleACharger != null && donnee.Cle == derniereCleACharger)
                {
                    return;
                }
            }
        }
    }
}

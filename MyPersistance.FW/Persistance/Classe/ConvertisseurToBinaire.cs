namespace MyPersistance.FW.Persistance.Classe
{
    /// <summary>
    /// Ecrit un arbre persistant en binaire. Chaque noeud : un octet de sorte (1 propriété, 2 dictionnaire,
    /// 3 liste), sa clé, puis pour une propriété un booléen "a une valeur" et le texte, pour un groupe le
    /// nombre d'enfants et les enfants.
    /// </summary>
    public static partial class ConvertisseurToBinaire
    {
        internal const byte SortePropriete = 1;
        internal const byte SorteGroupe = 2;
        internal const byte SorteListe = 3;

        public static void ToBinaire(DonneePersistanteBase donnee, BinaryWriter writer)
        {
            switch (donnee)
            {
                case ProprietePersistanteBase propriete:
                    writer.Write(SortePropriete);
                    writer.Write(donnee.Cle);
                    string valeur = propriete.GetValeurString();
                    writer.Write(valeur != null);
                    if (valeur != null)
                    {
                        writer.Write(valeur);
                    }
                    break;
                case GroupePersistantDico groupe:
                    EcrireGroupe(writer, SorteGroupe, groupe.Cle, groupe.Count, groupe);
                    break;
                case GroupePersistantList liste:
                    EcrireGroupe(writer, SorteListe, liste.Cle, liste.Count, liste);
                    break;
                default:
                    throw new NotSupportedException(donnee?.GetType().FullName);
            }
        }

        private static void EcrireGroupe(BinaryWriter writer, byte sorte, string cle, int nombre, IEnumerable<DonneePersistanteBase> enfants)
        {
            writer.Write(sorte);
            writer.Write(cle);
            writer.Write(nombre);
            foreach (var enfant in enfants)
            {
                ToBinaire(enfant, writer);
            }
        }
    }
}

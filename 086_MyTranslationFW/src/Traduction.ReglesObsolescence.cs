namespace MyTranslation.FW
{
    public static partial class Traduction
    {
        /// <summary>
        /// Lus par leur nom (appelés par les règles d'obsolescence d'un champ du Builder : un champ qui en utilise un autre
        /// introuvable, un champ inactif utilisé par un champ actif, un tri fixé qui suit l'ordre alphabétique).
        /// </summary>
        public static string rs_LeChamp0UtiliseChamp1QuiNExistePas => GetRessource(nameof(rs_LeChamp0UtiliseChamp1QuiNExistePas), ResourceStrings.Cult());
        public static string rs_LeChampInactif0EstUtiliseParChampActif1 => GetRessource(nameof(rs_LeChampInactif0EstUtiliseParChampActif1), ResourceStrings.Cult());
        public static string rs_LeTriFixeDuChamp0SuitOrdreAlphabetique => GetRessource(nameof(rs_LeTriFixeDuChamp0SuitOrdreAlphabetique), ResourceStrings.Cult());
    }
}

namespace MyKernel.BI.BI.MyEnum
{
    public enum EnumCalcul
    {
        /// <summary>
        /// Aucun is 0, so it is the default value.
        /// </summary>
        Aucun, // sert pour la reprise de l'entité front (quand on fait des actions pour désactiver ou réactiver)
        Interne,
        SQL,
        Tableur,
        Inconnu, // cette valeur n'est pas officielle et elle est dediée a l'enregistrement des données calculés en BDD
        NonCalcule,
        Numerique, // champ numérique que le tableur recalcule d'après les décimales des champs
        NbOccurrencesDistinct, // nombre d'occurrences distinctes, que le tableur recalcule
        Formule, // champ calculé par une formule
        Agrege,
        AgregeExcelThenSql,
        AgregeSqlThenExcel,
        Calcule,
        Colonne,
        IsChampAgrege,
        Moyenne,
        NonMonoReport,
        Count, // un count(*) sur chaque table, sans distinct (génération multi-requête)
        Somme // champ calculé par une somme, dont les zones reçoivent leurs valeurs comme celles d'un champ Calcule
    }
}

internal partial struct Header
{
    private void bfv(int nouvelleValeur) => value = nouvelleValeur;

    private int bfv() => value;

    private bool bfv(Header autre) => value == autre.value && flags == autre.flags;

    /// <summary>
    /// Le genre d'emplacement que l'en-tête décrit : son octet d'indicateurs.
    /// </summary>
    internal byte GetSlotKind() => flags;
}

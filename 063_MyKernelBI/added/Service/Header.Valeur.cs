internal partial struct Header
{
    private void SetValeur(int nouvelleValeur) => value = nouvelleValeur;

    private int GetValeur() => value;

    private bool IsEgal(Header autre) => value == autre.value && flags == autre.flags;

    /// <summary>
    /// Le genre d'emplacement que l'en-tête décrit : son octet d'indicateurs.
    /// </summary>
    internal byte GetSlotKind() => flags;
}

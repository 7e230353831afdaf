internal partial struct Header
{
    private void bfv(int nouvelleValeur) => value = nouvelleValeur;

    private int bfv() => value;

    private bool bfv(Header autre) => value == autre.value && flags == autre.flags;
}

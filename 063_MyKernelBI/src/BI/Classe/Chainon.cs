/*
 * An immutable pair of a query and a field, set once at construction.
 */
namespace MyKernel.BI.BI.Classe;

public sealed class Chainon
{
    private readonly IRequete _requete;
    private readonly Champ    _champ;

    internal Chainon(IRequete requete, Champ champ)
    {
        _requete = requete;
        _champ   = champ;
    }

    public IRequete Requete => _requete;

    public Champ Champ => _champ;
}

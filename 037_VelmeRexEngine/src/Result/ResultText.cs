/*
 * Title and content pair; the constructor takes the title first, and the content is read back as
 * ContenuHTML.
 */
namespace VelmeRex.Engine.Result;

public sealed class ResultText
{
    readonly string _contenu;
    readonly string _titre;

    public ResultText(string titre, string contenu)
    {
        _contenu = contenu;
        _titre = titre;
    }

    public string ContenuHTML => _contenu;
    public string Titre => _titre;
}

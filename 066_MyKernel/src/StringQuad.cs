/*
 * Holds four read-only strings set once by the constructor and exposed as title, link, image and
 * description.
 */
using MyCore.FW.Helper;
using MyCore.FW.Interface;
using GalroVik.BI.Extension;
using GalroVik.RUI.Component.Tree;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.Moteur.Interface;

internal readonly struct StringQuad
{
    private readonly string shortName;

    private readonly string controlName;

    private readonly string text;

    private readonly string outerHtml;

    /// <summary>
    /// Arguments map in order to Titre, Lien, Image and Description. The fields are declared in a
    /// different order, so match them by name when editing.
    /// </summary>
    internal StringQuad(string _shortname, string _outerhtml, string _controlname, string _text)
    {
        this.shortName = _shortname;
        this.outerHtml = _outerhtml;
        this.controlName = _controlname;
        this.text = _text;
    }

    // Read by RSSManagerVM, which builds it as (title, link, image, description).
    internal string Titre => shortName;
    internal string Lien => outerHtml;
    internal string Image => controlName;
    internal string Description => text;
}

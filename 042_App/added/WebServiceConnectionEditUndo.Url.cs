using System.Collections.Generic;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;

internal sealed partial class WebServiceConnectionEditUndo
{
    /// <summary>The connection's address takes the edited text and a copy of the parameters.</summary>
    private void CopyMyURL(MyURL cible, string url, List<ParametreWebService> parametres)
    {
        cible.URL = url;
        cible.Parametres.CopyList(parametres);
    }
}

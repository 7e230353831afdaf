/*
 * Gathers the project's local data origins into one lazy sequence. The sources from
 * GetOriginesDatasLocalesInterne come first, then those of the local-sources server, then those of
 * the current instance server.
 */
using System.Collections.Generic;
using MyBuilder.BI.MyPreference.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;

namespace MyBuilder.BI.BI.Classe;

public partial class ManagerProjetBuilder : ManagerProjetBuilderBase
{
    #region Méthodes internes et protected

    protected override IEnumerable<SourceBase> GetOriginesDatasLocalesInternal()
    {
        foreach (var sourceBase in GetOriginesDatasLocalesInterne())
        {
            yield return sourceBase;
        }

        // A null server is skipped. Both servers are read at enumeration time, and a source that
        // appears in more than one place is yielded once per place, with no deduplication.
        if (ServeurSourcesLocales != null)
        {
            foreach (var sourceBase in ServeurSourcesLocales.SourceLocales)
            {
                yield return sourceBase;
            }
        }

        if (ServeurInstanceEnCours != null)
        {
            foreach (var sourceBase in ServeurInstanceEnCours.SourceLocales)
            {
                yield return sourceBase;
            }
        }
    }
    #endregion
}

using System;
using MyIdentity.BI.Service.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Fabrique;

/// <summary>
/// Garde un jeton de récupération et le ferme à la libération.
/// </summary>
internal sealed class TokenGraphHolder : IDisposable
{
    private readonly ITokenGraphRecuperationSimple _TokenGraph;

    /// <summary>
    /// The token is opened here, so a holder should always be built in a using block.
    /// </summary>
    public TokenGraphHolder(ConfigurationServeur parConfiguration)
    {
        _TokenGraph = FabriqueTokenGraphRecuperationSimple.Create(parConfiguration);
    }

    /// <summary>
    /// Closes the token on every call; disposing twice calls Fermer twice.
    /// </summary>
    public void Dispose()
    {
        _TokenGraph.Fermer();
    }
}

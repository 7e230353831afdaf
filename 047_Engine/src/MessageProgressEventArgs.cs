/*
 * Read-only progress event data: a resource message, the current position out of a total, the step
 * number out of a step count, and an error count.
 */
using System;
using MyKernel.BI.BI.Classe;

internal sealed partial class MessageProgressEventArgs : EventArgs
{
    private readonly MessageRessource _message;
    private readonly int _position;
    private readonly int _nbTotal;
    private readonly int _nbErreurs;
    private readonly int _etape;
    private readonly int _nbEtapes;

    /// <summary>
    /// The parameters come in a different order from the fields: etape and nbEtapes come before
    /// nbTotal and nbErreurs.
    /// </summary>
    internal MessageProgressEventArgs(MessageRessource message, int position, int etape, int nbEtapes, int nbTotal, int nbErreurs)
    {
        _message = message;
        _position = position;
        _etape = etape;
        _nbEtapes = nbEtapes;
        _nbTotal = nbTotal;
        _nbErreurs = nbErreurs;
    }
}

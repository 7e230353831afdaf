/*
 * Fetches one comment text by its id asynchronously, wrapped in RetourAvecErreur; implementations
 * are disposed asynchronously.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using MyException.FW.Classe;

namespace MyKernel.RPC.Client.Interface
{
    public interface ICommentaireReportCache : IAsyncDisposable
    {
        Task<RetourAvecErreur<string>> GetCommentaireAsync(string idCommentaire, CancellationToken token);
    }
}

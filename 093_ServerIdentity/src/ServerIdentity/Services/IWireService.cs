/*
 * Asynchronous contract that supplies one randomly chosen WireItem.
 */
using ServerIdentity.ViewModels.Shared;
using System.Threading.Tasks;

namespace ServerIdentity.Services
{
    public interface IWireService
    {
        Task<WireItem> GetRandomWireAsync();
    }

}

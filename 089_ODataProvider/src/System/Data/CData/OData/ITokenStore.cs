/*
 * Named token storage with read and write, plus a per-name lock bounded by a wait in milliseconds.
 */
namespace System.Data.CData.OData {
    public interface ITokenStore {
        string ReadToken(string TokenName);
        void WriteToken(string TokenName, string Token);
        void AcquireLock(string TokenName, int MaxWaitMs);
        void ReleaseLock(string TokenName);
    }
}

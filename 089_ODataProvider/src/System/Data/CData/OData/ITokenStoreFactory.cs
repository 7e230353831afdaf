/*
 * Returns the ITokenStore that matches a given context string.
 */
namespace System.Data.CData.OData {
    public interface ITokenStoreFactory {
        ITokenStore GetStore(string context);
    }
}

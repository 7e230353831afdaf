/*
 * Takes a dictionary of inputs and returns a dictionary from a token refresh.
 */
using System.Collections.Generic;

namespace System.Data.CData.OData {
    public interface IOAuthTokenRefresh {
        System.Collections.IDictionary RefreshToken(System.Collections.IDictionary inputs);
    }
}

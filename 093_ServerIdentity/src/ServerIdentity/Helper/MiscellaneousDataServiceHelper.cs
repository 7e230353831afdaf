/*
 * Extension helpers over IMiscellaneousDataService that read stored values with a type check and
 * tie a stored entry to a ClaimsIdentity. The claim of type CLAIM_MISCDATID holds the entry id.
 * SetMiscData creates the entry and the claim on first use, or overwrites the existing entry. The
 * claims-based TryGetMiscData reads the entry back, and RemoveMiscData deletes both the entry and
 * every such claim. The string readers narrow the raw object lookup to strings.
 */
using Duende.IdentityServer.Models;
using ServerIdentity.Services;
using System.Security.Claims;

namespace ServerIdentity.Helper
{
    public static class MiscellaneousDataServiceHelper
    {
        public static bool TryGetMiscData<T>(this IMiscellaneousDataService miscDataService, string key, out T value)
        {
            var valueTemp = miscDataService.TryGetMiscData(key, out var v);
            if (valueTemp)
            {
                // A stored null or a value of another type fails this test, so the caller gets
                // false and default rather than a cast exception.
                if (v is T)
                {
                    var item = (T)v;
                    value = item;
                    return true;
                }
            }
            value = default;
            return false;
        }

        /// <summary>
        /// Set a value. Also, add to claims
        /// </summary>
        /// <param name="miscDataService"></param>
        /// <param name="claims"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string SetMiscData(this IMiscellaneousDataService miscDataService, ClaimsIdentity claims, object value)
        {
            var id = claims.FindFirst(p => p.Type == MiscellaneousDataService.CLAIM_MISCDATID)?.Value;
            // Only a missing claim creates a new entry; when the claim exists its id is reused, so
            // repeated calls keep one entry per identity.
            if (id == null)
            {
                id = miscDataService.AddMiscData(value);
                claims.AddClaim(new Claim(MiscellaneousDataService.CLAIM_MISCDATID, id));
            }
            else
            {
                miscDataService.SetMiscData(id, value);
            }
            return id;
        }

        public static bool TryGetMiscData<T>(this IMiscellaneousDataService miscDataService, ClaimsIdentity claims, out T value)
        {
            var id = claims.FindFirst(p => p.Type == MiscellaneousDataService.CLAIM_MISCDATID)?.Value;
            // An empty or whitespace id counts as no entry here.
            if (!string.IsNullOrWhiteSpace(id))
            {
                return miscDataService.TryGetMiscData(id, out value);
            }
            value = default;
            return false;
        }

        /// <summary>
        /// Removed the content of miscData. This method also update claims
        /// </summary>
        /// <param name="miscDataService"></param>
        /// <param name="claims"></param>
        public static void RemoveMiscData(this IMiscellaneousDataService miscDataService, ClaimsIdentity claims)
        {
            var id = claims.FindFirst(p => p.Type == MiscellaneousDataService.CLAIM_MISCDATID)?.Value;
            if (id == null)
            {
                return;
            }
            miscDataService.RemoveMiscData(id);

            // --- clean the claims ---
            var claimDelete = claims.FindAll(p => p.Type == MiscellaneousDataService.CLAIM_MISCDATID).ToList();
            // The matches are copied with ToList before removal, since RemoveClaim changes the
            // identity's claim list while FindAll would still be enumerating it.
            foreach (var c in claimDelete)
            {
                claims.RemoveClaim(c);
            }
        }

        public static string GetMiscDataString(this IMiscellaneousDataService miscDataService, string key)
        {
            if (!miscDataService.TryGetMiscDataString(key, out var value))
            {
                // Example: a key holding the int 42 makes TryGetMiscDataString return false, so
                // null is returned, the same as for a missing key.
                return null;
            }
            return value;
        }

        public static bool TryGetMiscDataString(this IMiscellaneousDataService miscDataService, string key, out string value)
        {
            if (miscDataService.TryGetMiscData(key, out object obj))
            {
                if (obj is string v)
                {
                    value = v;
                    return true;
                }
            }
            value = null;
            return false;
        }
    }
}

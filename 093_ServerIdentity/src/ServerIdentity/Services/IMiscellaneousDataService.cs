/*
 * Contract for a keyed store of arbitrary dynamic values.
 */
namespace ServerIdentity.Services
{
    public interface IMiscellaneousDataService
    {
        /// <summary>
        /// Unlike the other members it takes no key, and its string result is the only handle the
        /// caller gets back.
        /// </summary>
        string AddMiscData(dynamic value);

        bool TryAddMiscData(string key, dynamic value);

        bool RemoveMiscData(string key);

        void SetMiscData(string key, dynamic value);

        dynamic? GetMiscData(string key);

        bool TryGetMiscData(string key, out dynamic? value);
    }
}

/*
 * Keeps arbitrary objects in an in-memory dictionary under string keys for the life of the
 * instance, with add, overwrite, remove and lookup calls.
 */
namespace ServerIdentity.Services;

public sealed class MiscellaneousDataService : IMiscellaneousDataService
{
	/// <summary>Type of the claim that holds an identity's key in this store.</summary>
	public const string CLAIM_MISCDATID = "miscdatid";

	private readonly Dictionary<string, object> miscSessionData = [];

	public MiscellaneousDataService()
	{
	}

	public string AddMiscData(object value)
	{
		// A fresh GUID key makes the TryAdd below practically certain to succeed, so its result is
		// not checked.
		var key = Guid.NewGuid().ToString();
		TryAddMiscData(key, value);
		return key;
	}

	public bool TryAddMiscData(string key, object value)
	{
		return miscSessionData.TryAdd(key, value);
	}

	public bool RemoveMiscData(string key)
	{
		return miscSessionData.Remove(key);
	}

	public void SetMiscData(string key, object value)
	{
		miscSessionData[key] = value;
	}

	public object? GetMiscData(string key)
	{
		var res = miscSessionData.TryGetValue(key, out var value);
		// A missing key and a stored null both return null here; TryGetMiscData tells them apart.
		return res ? value : null;
	}

	public bool TryGetMiscData(string key, out object? value)
	{
		return miscSessionData.TryGetValue(key, out value);
	}
}

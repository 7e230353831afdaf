/*
 * Holds a read-only persistence client and a thread-safe dictionary, empty at construction, that
 * maps a pair of strings to a list of impacted items.
 */
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Persistance.Classe;
using System.Collections.Concurrent;
using System.Collections.Generic;

internal sealed class ImpactCache
{
	private PersistanceMySystemClientLecture _PersistanceClient;

	private readonly ConcurrentDictionary<(string, string), List<ImpactEtDependanceItemImpacted>> _Cache;

	public ImpactCache(PersistanceMySystemClientLecture client)
	{
		_PersistanceClient = client;
		_Cache = new ConcurrentDictionary<(string, string), List<ImpactEtDependanceItemImpacted>>();
	}
}

/*
 * Wraps an inner exception as a contextual error with the context "Cluster" and a fixed message.
 */
using System;

namespace DataAccess
{
	internal sealed class ClusterChannelsExhaustedException : ContextualException
	{
		public ClusterChannelsExhaustedException(Exception innerException) : base("Cluster", "No more channels.", innerException)
		{
		}
	}
}

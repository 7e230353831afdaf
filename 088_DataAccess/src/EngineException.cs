/*
 * A ProviderException subtype that passes all three constructor arguments unchanged to its base.
 */
using System;
using EvdeFen.Sql;

namespace DataAccess
{
  internal class EngineException : ProviderException
  {
    public EngineException(String subObj, String message, Exception xe)
        : base(subObj, message, xe)
    {
    }
  }
}

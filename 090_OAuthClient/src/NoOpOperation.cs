/*
 * An operation whose Exec does nothing and whose Info returns an empty string.
 */
using EvdeFen.Sql;
using System;
using System.Runtime.CompilerServices;
using MelmeTro;

using OAuthClient;

namespace OAuthClient
{
    internal class NoOpOperation : MIRORELOperation
    {
        public virtual void Exec(MIRORELContext context)
        {
        }

        public String Info()
        {
            return "";
        }
    }
}

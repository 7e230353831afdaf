/*
 * An abstract DbCommand whose disposal, from Dispose or from the finalizer, calls the overridable
 * Close and ignores its exceptions. It then disposes the base and suppresses finalization, so the
 * finalizer does not repeat the cleanup.
 */
using System;
using EvdeFen.Sql;
using System.Data.Common;

namespace SqlFunctions {
	public abstract class DbCommandBase : DbCommand {
		internal DbDataReader Reader;


		internal abstract QueryParameterCollection DeriveParameters();


		internal abstract SqlParser GetSqlParser(string sql);


        ~DbCommandBase()
        {
            try
            {
                Dispose(true);
            }
            catch
            {
                //noop
            }
        }


		protected sealed override void Dispose(bool disposing)
		{
            try
            {
                this.Close();
            }
            catch
            {
                //noop
            }
			base.Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Close()
		{
		}
		
	}
}

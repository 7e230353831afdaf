/*
 * Wraps an inner result set to count usage through a ProviderLicense while passing all reading
 * through to it. TelemetryResultSet counts each row returned by Next. The subclasses add
 * multiple-result and stored-procedure access, also delegating to the inner set, and count each
 * stored-procedure result reached by NextResult and each output or return value read. Counting is
 * skipped when the session's DisableTelemetry option was true at construction, when no license was
 * given, and after Close, which clears the license.
 */
using EvdeFen.Sql;
using System.Text;
namespace OAuthClient
{
    internal partial class TelemetryResultSet : ResultSetBase, IBinaryColumnSource
    {
        protected internal IDataSession requestContext;
        protected internal ProviderLicense telemetry;
        protected internal bool telemetryDisabled;
        protected internal TelemetryResultSet(IDataSession session, IResultSet inner, ProviderLicense telemetry) : base(inner)
        {
            this.requestContext = session;
            this.telemetry = telemetry;
            // Read once here; changing the session option later does not affect an open result
            // set.
            this.telemetryDisabled = session.GetBoolOption("DisableTelemetry", false);
        }
        public override bool Next()
        {
            // Only a row actually returned is counted; reaching the end of the data is not.
            if (base.Next())
            {
                if (this.telemetry != null && !this.telemetryDisabled)
                {
                    this.telemetry.c(this.requestContext, 3, 1);
                }
                return true;
            }
            return false;
        }
        public override void Close()
        {
            base.Close();
            // Clearing these after the base close makes later counting checks skip, because
            // telemetry is null.
            this.requestContext = null;
            this.telemetry = null;
        }
        /// <summary>
        /// Returns false when the inner set has no binary column support, rather than throwing.
        /// </summary>
        public bool CanSeekRow(int column, int row)
        {
            return this._innerRS is IBinaryColumnSource && ((IBinaryColumnSource)this._innerRS).CanSeekRow(column, row);
        }
        /// <summary>
        /// Requires the inner set to implement IBinaryColumnSource; the cast is not checked.
        /// </summary>
        public bool ReadBinaryChunk(int column, out byte[] buffer, out int offset, out int length, out Encoding encoding)
        {
            return ((IBinaryColumnSource)this._innerRS).ReadBinaryChunk(column, out buffer, out offset, out length, out encoding);
        }
    }
    internal sealed class MultipleResultSetWrapper : TelemetryResultSet, IMultipleResultSet
    {
        protected internal MultipleResultSetWrapper(IDataSession session, IResultSet inner, ProviderLicense telemetry) : base(session, inner, telemetry)
        {
        }
        /// <summary>
        /// An inner set without multiple results reports no further result, so the wrapper then
        /// behaves as a single result.
        /// </summary>
        public bool NextResult()
        {
            return this._innerRS is IMultipleResultSet && ((IMultipleResultSet)this._innerRS).NextResult();
        }
        public bool IsSPResult()
        {
            return this._innerRS is IMultipleResultSet && ((IMultipleResultSet)this._innerRS).IsSPResult();
        }
    }
    internal sealed class MultiStoredProcResultSet : TelemetryResultSet, IMultipleResultSet, ISPResultSet
    {
        protected internal MultiStoredProcResultSet(IDataSession session, IResultSet inner, ProviderLicense telemetry) : base(session, inner, telemetry)
        {
        }
        /// <summary>
        /// Moving to a new result counts once, and only when that result is a stored-procedure
        /// result. Ordinary results pass through uncounted here, though their rows are still
        /// counted by Next.
        /// </summary>
        public bool NextResult()
        {
            if (this._innerRS is IMultipleResultSet && ((IMultipleResultSet)this._innerRS).NextResult())
            {
                if (((IMultipleResultSet)this._innerRS).IsSPResult() && this.telemetry != null && !this.telemetryDisabled)
                {
                    this.telemetry.c(this.requestContext, 3, 1);
                }
                return true;
            }
            return false;
        }
        public bool IsSPResult()
        {
            return this._innerRS is IMultipleResultSet && ((IMultipleResultSet)this._innerRS).IsSPResult();
        }
        /// <summary>
        /// Without stored-procedure support inside, the output parameters are an empty array and
        /// the values are null, with nothing counted.
        /// </summary>
        public SpParameterInfo[] GetOutputParameters()
        {
            if (this._innerRS is ISPResultSet)
            {
                return ((ISPResultSet)this._innerRS).GetOutputParameters();
            }
            return new SpParameterInfo[0];
        }
        /// <summary>
        /// Each read of an output value counts once, even when the same name is read again.
        /// </summary>
        public object GetOutputValue(string name, int s)
        {
            if (this._innerRS is ISPResultSet)
            {
                if (this.telemetry != null && !this.telemetryDisabled)
                {
                    this.telemetry.c(this.requestContext, 3, 1);
                }
                return ((ISPResultSet)this._innerRS).GetOutputValue(name, s);
            }
            return null;
        }
        public object GetReturnValue(int i)
        {
            if (this._innerRS is ISPResultSet)
            {
                if (this.telemetry != null && !this.telemetryDisabled)
                {
                    this.telemetry.c(this.requestContext, 3, 1);
                }
                return ((ISPResultSet)this._innerRS).GetReturnValue(i);
            }
            return null;
        }
    }
    /// <summary>
    /// Offers the same stored-procedure access as MultiStoredProcResultSet but has no NextResult,
    /// so it serves a single result.
    /// </summary>
    internal sealed class StoredProcResultSet : TelemetryResultSet, ISPResultSet
    {
        protected internal StoredProcResultSet(IDataSession session, IResultSet inner, ProviderLicense telemetry) : base(session, inner, telemetry)
        {
        }
        public SpParameterInfo[] GetOutputParameters()
        {
            if (this._innerRS is ISPResultSet)
            {
                return ((ISPResultSet)this._innerRS).GetOutputParameters();
            }
            return new SpParameterInfo[0];
        }
        public object GetOutputValue(string name, int s)
        {
            if (this._innerRS is ISPResultSet)
            {
                if (this.telemetry != null && !this.telemetryDisabled)
                {
                    this.telemetry.c(this.requestContext, 3, 1);
                }
                return ((ISPResultSet)this._innerRS).GetOutputValue(name, s);
            }
            return null;
        }
        public object GetReturnValue(int i)
        {
            if (this._innerRS is ISPResultSet)
            {
                if (this.telemetry != null && !this.telemetryDisabled)
                {
                    this.telemetry.c(this.requestContext, 3, 1);
                }
                return ((ISPResultSet)this._innerRS).GetReturnValue(i);
            }
            return null;
        }
    }
}

/*
 * Adapts the stored-procedure statement to EXEC syntax. When the parser holds an EXEC clause, the
 * procedure name is taken from that clause and the parameter lists are loaded from the procedure's
 * metadata. Without that clause, both steps fall back to the base class. Binding goes straight to
 * BindValues and skips the base class's passthrough check, renaming and name validation.
 */
using System;
using System.Linq;

namespace DataAccess
{
    internal sealed class ExecStoredProcedureStatement : StoredProcedureStatement
    {
        /*
         * Get Sp name stuff
         */

        protected internal override EvdeFen.Sql.SqlTable GetProcedureTable()
        {
            // Without an EXEC clause the base lookup, with its caching and name parsing, is used.
            // With one, the EXEC clause's table is returned on every call and is not cached.
            if (Parser.GetExec() == null)
            {
                return base.GetProcedureTable();
            }
            return Parser.GetExec().GetTable();
        }

        protected internal override void BindParameters2()
        {
            // Unlike the base version, this also runs in passthrough mode and when iva is null,
            // and it does not rename or check any query parameter names.
            this.BindValues(Parser, iva, Connection.rB());
        }

        protected internal override void LoadParameters()
        {
            if (Parser.GetExec() == null)
            {
                // AllParameters is cleared because the base loader only loads when it is null;
                // clearing it makes the base loader run in full.
                AllParameters = null;
                base.LoadParameters();
                return;
            }
            EnsureProcedureExists();
            // Loading happens once per instance. This path fills only AllParameters and
            // InputParameters and leaves BoundParameters and ParameterExpressions as they were.
            if (AllParameters == null)
            {
                EvdeFen.Sql.SqlTable sp = GetProcedureTable();
                try
                {

                    string catalog = sp.GetCatalog();
                    string schema = sp.GetSchema();
                    string name = sp.GetName();
                    AllParameters = new ProcedureParameterCollection(GetMetadata()
                            .GetProcedureParameterMetadata(catalog, schema, name));

                    // filter out any parameters that cannot be set
                    InputParameters = new ProcedureParameterCollection();
                    // Only IN, INOUT and VARIADIC parameters go into InputParameters; parameters
                    // of any other type are left out.
                    foreach (EvdeFen.Sql.SpParameterInfo param in AllParameters.GetParameters())
                    {
                        if (param.GetParamType() == EvdeFen.Sql.ParameterType.IN ||
                                param.GetParamType() == EvdeFen.Sql.ParameterType.INOUT ||
                                param.GetParamType() == EvdeFen.Sql.ParameterType.VARIADIC)
                        {
                            InputParameters.Append(param);
                        }
                    }
                }
                catch (Exception e)
                {
                    // Any failure, including the metadata lookup, is rethrown as a
                    // ProviderException that keeps the original exception as its inner exception.
                    throw new ProviderException("StoredProcedureStatement", ExceptionMessages.J(e), e);
                }
            }
        }
    }
}

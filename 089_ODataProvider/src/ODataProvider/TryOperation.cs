/*
 * Implements a try block. Execute runs the ordinary child elements in order, routes a failure to
 * the attached catch clauses, and always runs the single optional finally clause afterwards. Catch
 * and finally children are registered through AddChild. Any exception is turned into a
 * ConnectorException before the clauses see it, with non-connector exceptions getting the code
 * "system". An exception that no clause handles is rethrown, reported to context.H and propagated.
 * EmitTryCode writes the same structure as generated try/catch/finally code.
 */
using System;

using ODataProvider;

namespace ODataProvider {

    internal sealed class TryOperation : IScriptElement, ICallHandler
    {
        private string name;

        private ObjectList catchClauses;

        private DomNode node;

        private FinallyClause finallyClause;
        public TryOperation(DomNode scriptNode)
        {
            node = scriptNode;
            name = Keyword.P(scriptNode);
            catchClauses = new ObjectList();
            // A try element takes no attributes; any attribute fails construction.
            if (scriptNode.jrl != null && scriptNode.jrl.W() != 0)
            {
                throw new ConfigurationException(GetName(), GetName() + " should not have any attributes.",node);
            }
        }

        public void Execute(RequestContext context)
        {
            context.yK(node.H);
            context.N(this);
            try
            {
                try
                {
                    try
                    {
                        KeyEnumerator children = node.Z().g();
                        while (children.OUI())
                        {
                            IScriptElement child = (IScriptElement)((DomNode)children.OUL()).jrs;
                            if (child != null)
                            {
                                child.Execute(context);
                            }
                        }
                    }
                    catch (ConnectorException ex )
                    {
                        HandleException(ex,context);
                    }
                    catch (System.Exception ex)
                    {
                        // Non-connector exceptions are wrapped with code "system" and the
                        // ParseException.C text, so catch clauses deal with a single exception
                        // type.
                        ConnectorException wrapped  = new ConnectorException("system", ParseException.C(ex));
                        HandleException(wrapped,context);
                    }
                }
                finally {
                    // Runs after the body and after any catch clause, including when
                    // HandleException rethrows.
                    if(finallyClause != null) 
                    {	                 
                        finallyClause.Execute(context);
                    } 
                }
            }
            catch (ConnectorException ex)
            {
                // Only a ConnectorException reaches context.H; other exception types thrown by the
                // finally clause pass through without it.
                context.H(this, ex);
                throw;	
            }
            finally 
            {
                context.m(this);
            }	
        }

        /// <summary>
        /// Clauses are tried in the order AddChild saw them. Each is given the exception and
        /// executed, and the loop stops after the first one whose N() returns true, so earlier
        /// clauses run even if they do not handle it. With no clauses, or none returning true, the
        /// exception is rethrown.
        /// </summary>
        private void HandleException(ConnectorException exception,RequestContext context)
        {
            bool handled = false;
            for (int i = 0; i < catchClauses.W(); i++)
            {
                CatchClause clause = (CatchClause)catchClauses.g(i);
                clause.u(exception);
                clause.Execute(context);
                if ( handled = clause.N())
                    break;
            }
            if ( !handled) {
                throw exception;
            }
        }

        public void AddChild(DomNode child)
        {
            if (child.jrs is CatchClause)
            {
                node.N(child);
                catchClauses.u(child.jrs);
                return;
            }

            if (child.jrs is FinallyClause)
            {
                // A second finally child fails with a ConfigurationException; catch children may
                // appear any number of times.
                if (finallyClause == null)
                {
                    finallyClause = (FinallyClause)child.jrs;
                }
                else
                {
                    throw new ConfigurationException(KeywordDefinition.l(GetName(),"script"), KeywordDefinition.l(GetName(),"finally") + " can not be repeated within a " + KeywordDefinition.l(GetName(),"script") + " section.",node);
                }
                node.N(child);
                return;
            }
        }
 
        public string GetName()
        {
            return name;
        }

        public void EmitCode(CodeWriter writer)        
        {
            if (writer is CallCodeWriter) 
                EmitTryCode((CallCodeWriter)writer);
            else
                writer.d(GetName());
        }
        
       /// <summary>
       /// Emits the try/catch/finally code for this block.
       /// </summary>
       /// <param name="dh">the code writer</param>
        private void EmitTryCode(CallCodeWriter dh)
         {
           dh.f(GetName()).K();
             ((CodeWriter)dh).u("try {").K().i();
             KeyEnumerator children = node.Z().g();
             while (children.OUI()) {
                 IScriptElement child = (IScriptElement)((DomNode)children.OUL()).jrs;
                 if (child != null) {
                     child.EmitCode(dh);
                 }
             }
             dh.t()
                     .u("} catch(Exception ex) {")
                     .K().i();
             // The generated catch code turns the caught exception into a MIRORELException,
             // wrapping foreign ones as "system" just like Execute. It then runs each clause's
             // generated code against a caughtEx flag and rethrows when the flag is still false.
             String exVar = dh.l("exr");
             ((CodeWriter)dh).u("MIRORELException " + exVar + " = null").E();
             ((CodeWriter)dh)
             		.u("if (ex instanceof MIRORELException) " + exVar+ " = (MIRORELException) ex")
                     .E();
             ((CodeWriter)dh)
             		.u("else " + exVar + " = new MIRORELException(\"system\",ex./*@*/getMessage()/*@*//*#Message#*/)")
                     .E().K();
             ((CodeWriter)dh).u("boolean ")
                     .u(dh.l("caughtEx"))
                     .u(" = false")
                     .E();
             // Clause code is emitted in registration order, matching HandleException.
             if (catchClauses.W() > 0) {

                 for (int index = 0; index < catchClauses.W(); index++) {
                     CatchClause clause = (CatchClause)catchClauses.g(index);
                     clause.EmitCode(dh);
                 }
             }

             ((CodeWriter)dh)
                     .u("if(!")
                     .u(dh.A("caughtEx"))
                     .u(") throw ")
                     .u(dh.A("exr")).E();
             ((CodeWriter)dh).y("caughtEx");
             ((CodeWriter)dh).y("exr");
             dh.t()
                     .u("} finally {").K().i();
             // The finally block is always generated, and it stays empty when there is no finally
             // clause.
             if(finallyClause != null) 
             {	                 
                 finallyClause.EmitCode(dh);
             }
             dh.t().u("}").K();
         }
         internal static KeywordDefinition Keyword = new KeywordDefinition("try", "mirorel:try", "api:try", "arc:try", System.Array.Empty<string> ());

    }
}

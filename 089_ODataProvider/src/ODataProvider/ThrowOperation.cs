/*
 * Implements the throw keyword: it always ends execution with a ConfigurationException built from
 * a required code and from optional message and details expressions. The constructor checks the
 * attributes once, and Throw uses them on each run. EmitCode produces a MIRORELThrowKeyWord.Exec
 * call for a CallCodeWriter.
 */
using System;

using ODataProvider;

namespace ODataProvider {

    internal sealed class ThrowOperation : IScriptElement
    {
        private string name;
        private AttributeValue codeExpr;
        private AttributeValue detailsExpr;
        private AttributeValue messageExpr;
        private DomNode node;
        public ThrowOperation(DomNode scriptNode)
        {
            node = scriptNode;
            name = Keyword.P(scriptNode);
            KeyEnumerator attributes = node.jrl.g();
            while (attributes.OUI())
            {
                AttributeInfo attribute = ((AttributeInfo)attributes.OUL());
                string attrName = attribute.N();
                string attrValue = attribute.d();
                // The code name must match exactly, while message and details accept prefixes, so
                // "description", "desc" and "message" all set the message; a repeated attribute
                // overwrites the earlier one.
                if (attrName.Equals("code"))
                {
                    codeExpr = new AttributeValue(attrValue, node);
                }
                else if (attrName.StartsWith("desc") || attrName.StartsWith("mes"))
                {
                    messageExpr = new AttributeValue(attrValue, node);
                }
                else if (attrName.StartsWith("details"))
                {
                    detailsExpr = new AttributeValue(attrValue, node);
                }
                else
                {
                    throw new ConfigurationException(GetName(), "Unknown attribute " + attrName + ".",node);
                }
            }
            // code is mandatory; a missing message or details is filled with an expression over
            // "", so Throw never meets a null expression.
            if (codeExpr == null)
            {
                throw new ConfigurationException(GetName(), "Attribute code must be specified.",node);
            }
            if (messageExpr == null)
            {
                messageExpr = new AttributeValue("", node);
            }
            if (detailsExpr == null)
            {
                detailsExpr = new AttributeValue("", node);
            }
        }

        public void Execute(RequestContext context)
        {
            context.yK(node.H);
            context.N(this);
            // The exception from Throw reaches context.H and is rethrown here only if it is a
            // ConnectorException; the finally call on context.m runs either way.
            try
            {
                ThrowOperation.Throw(this, context);
            }
            catch (ConnectorException ex)
            {
                context.H(this, ex);
                throw;	
            }
            finally 
            {
                context.m(this);
            } 
        }

        /// <summary>
        /// The code expression supplies the exception's first argument, where other keywords pass
        /// their own name, and the details result goes to thrown.N before the throw.
        /// </summary>
        public static void Throw(ThrowOperation operation, RequestContext context)
        {
            ConfigurationException thrown = new ConfigurationException(operation.codeExpr.Q(context),operation.messageExpr.Q(context), operation.node);
            thrown.N(operation.detailsExpr.Q(context));
            throw thrown;
        }

        public string GetName()
        {
            return name;
        }
        public void EmitCode(CodeWriter writer)
        
        {
            if (writer is CallCodeWriter)
                EmitKeywordCall((CallCodeWriter)writer);
            else
                writer.d(GetName());
        }
        /// <summary>
        /// Emits the code that calls the throw keyword class.
        /// </summary>
        /// <param name="writer">the code writer</param>
        private void EmitKeywordCall(CallCodeWriter writer)
        
        {
            if (node != null) {
                writer.t(node).K();
            }
            ((CodeWriter)writer).u("MIRORELThrowKeyWord.Exec(");
            // The generated call passes the keyword name and the three expressions, followed by
            // whatever writer.H() writes.
            writer.y("MIRORELThrowKeyWord", new object[] { GetName(), codeExpr, messageExpr, detailsExpr }).u(", ");
            writer.H().u(")").E();
        }

        internal static KeywordDefinition Keyword = new KeywordDefinition("throw", "mirorel:throw", "api:throw", "arc:throw",System.Array.Empty<string> ());
    }
}

/*
 * Implements the unset keyword. Depending on which of item, attr and ns are given, it deletes one
 * attribute with DeleteSetting, applies a namespace step through the item's ne method, or passes a
 * whole item name to context.K. The constructor only records the expressions and, unlike set,
 * requires none of them. Unset resolves the target item, applies the namespace step, then the
 * delete step. EmitCode produces a MIRORELUnsetKeyWord.Exec call for a CallCodeWriter.
 */
using System;

using ODataProvider;

namespace ODataProvider {

    internal sealed class UnsetOperation : IScriptElement
    {
       	private string name  ;
       
       	private AttributeValue itemExpr  ;
       
       	private AttributeValue attrExpr  ;

       	private AttributeValue nsExpr;

        private DomNode node;
        public UnsetOperation(DomNode scriptNode)
        {
            node = scriptNode;
            name = Keyword.P(scriptNode);
            KeyEnumerator attributes = node.jrl.g();
            while (attributes.OUI())
            {
                AttributeInfo attribute = ((AttributeInfo)attributes.OUL());
                string attrName = attribute.N();
                string attrValue = attribute.d();
                
                // Names are compared with StringUtil2.f rather than Equals as in the set keyword.
                if (StringUtil2.f(attrName,"item")) {
                    itemExpr = new AttributeValue(attrValue, node);
                } else if (StringUtil2.f(attrName,"attr")) {
                    attrExpr = new AttributeValue(attrValue, node);
                } else if (StringUtil2.f(attrName,"ns")) {
                    nsExpr = new AttributeValue(attrValue,node);
                } else {
                    throw new ConfigurationException(GetName(), "Unknown attribute \"" + attrName
                            + "\".",node);
                }
            }
        }
        public void Execute(RequestContext context)
        {
        	context.yK(node.H);
        	context.N(this);
        	try
        	{
        		UnsetOperation.Unset(this, context);
        	}
        	catch (ConnectorException ex )
        	{
        		context.H(this, ex);
        		throw;	
        	}
        	finally
        	{
        		context.m(this);
        	} 
        }

        public static void Unset(UnsetOperation operation, RequestContext context)        
        {
            ODataEntryDocument itm = null;
            string attr = null;
            if (operation.itemExpr != null) {
                itm = context.yO(operation.itemExpr.Q(context));
            } else {
                itm = context.v();
            }
            if (operation.attrExpr != null) {
                attr = operation.attrExpr.Q(context);
                int index = 0;
                // A dotted attr such as "order.status" replaces any item expression without
                // complaint and deletes status from order.
                if ((index = attr.IndexOf('.')) != - 1) {
                    itm = context.yO(StringUtil2.d(attr, 0, index));
                    attr = StringUtil2.d(attr, index + 1);
                }
            }
            // The namespace step runs before any deletion, on the item resolved above.
            if (operation.nsExpr != null) {
                NamespaceDeclaration declaration = new NamespaceDeclaration(operation.nsExpr.Q(context));
                if (declaration != null) {
                    itm.ne(declaration.i, declaration.U);
                } else {
                    throw new ConfigurationException(operation.GetName(), "Invalid namespace declaration: "
                            + operation.nsExpr.Q(context), operation.node);
                }
            }
            // When the item lookup gives null, nothing is deleted and no error is raised.
            if (itm != null) {
                if (attr != null) {
                    itm.DeleteSetting(attr);
                } else {
                    // With an item but no attr, the item name is passed to context.K, but names
                    // starting with "_", such as "_settings", are refused first. With neither item
                    // nor attr, only the namespace step has any effect.
                    if (operation.itemExpr != null) {
                    	if(operation.itemExpr.Q(context).StartsWith("_")){
                    		throw new ConfigurationException(operation.GetName(),
                    		"You cannot delete an item whose name start with _ :" + operation.itemExpr.Q(context),operation.node);
                    	}
                        context.K(operation.itemExpr.Q(context));
                    }
                }
            }
        }
        public string GetName()
        {
            return this.name;
        }

        public void EmitCode(CodeWriter writer)
        {
        	if (writer is CallCodeWriter)
        		EmitKeywordCall((CallCodeWriter)writer);
        	else
        		 writer.d(GetName());
        }
        private void EmitKeywordCall(CallCodeWriter writer)       
        {
        	 if (node != null) {
             	writer.t( node).K();
             }
             ((CodeWriter)writer).u("MIRORELUnsetKeyWord.Exec(");
             // Arguments are the keyword name and the three expressions, any of which may be null.
             writer.y("MIRORELUnsetKeyWord", new object[] { GetName(), itemExpr, attrExpr,nsExpr }).u(", ");
             writer.H().u(")").E();
        }

        internal static KeywordDefinition Keyword = new KeywordDefinition("unset", "mirorel:unset", "api:unset", "arc:unset",System.Array.Empty<string> ());
    }
}

/*
 * Implements the validate keyword, which its KeywordDefinition also lists as "assert". It checks
 * that an item exists and, when an attribute is named, that the attribute passes further checks,
 * throwing a ConfigurationException otherwise. The constructor lowercases attribute names before
 * matching and requires item or attr. Validate resolves the item, runs the checks, and builds the
 * error from the optional code and message expressions.
 */
using System;

using ODataProvider;

namespace ODataProvider {

    internal sealed class ValidateOperation :IScriptElement
    {
        private string name;
        protected internal AttributeValue itemExpr;
        protected internal AttributeValue attrExpr;
        protected internal AttributeValue codeExpr;
        protected internal AttributeValue messageExpr;
        protected internal DomNode node;
        public ValidateOperation(DomNode scriptNode)
        {
            node = scriptNode;
            name = Keyword.P(scriptNode);
            KeyEnumerator attributes = node.jrl.g();
            while (attributes.OUI())
            {
                AttributeInfo attribute = ((AttributeInfo)attributes.OUL());
                string attrName = attribute.N();
                string attrValue = attribute.d();
                // Lowercasing first makes matching case-insensitive, so "Item", "ATTRIBUTE" and
                // "Message" are all accepted; attr, desc and mes match by prefix.
                attrName = attrName.ToLower();
                if (attrName.Equals("item"))
                {
                    itemExpr = new AttributeValue(attrValue, node);
                }else if (attrName.StartsWith("attr"))
                {
                    attrExpr = new AttributeValue(attrValue, node);
                }else if (attrName.Equals("code"))
                {
                    codeExpr = new AttributeValue(attrValue, node);
                }else if (attrName.StartsWith("desc") || attrName.StartsWith("mes"))
                {
                    messageExpr = new AttributeValue(attrValue, node);
                }else
                {
                    throw new ConfigurationException(GetName(), "Unknown attribute " + attrName + ".",node);
                }
            }
            if (attrExpr == null && itemExpr == null)
            {
                throw new ConfigurationException(GetName(), "Attribute 'item' or 'attr' must be specified for " + GetName() + ".",node);
            }
        }

        public void Execute(RequestContext context)
        {
        	context.yK(node.H);
        	context.N(this);
        	try
        	{
        		ValidateOperation.Validate(this, context);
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
        public static void Validate(ValidateOperation operation, RequestContext context)
        {
            bool valid = true;
            string attr = "";
            string itemObject = "";
            ODataEntryDocument itm = null;
            if (operation.itemExpr != null)
            {
                itemObject = operation.itemExpr.Q(context);
                itm = context.yO(itemObject);
            }
            if (operation.attrExpr != null)
            {
                attr = operation.attrExpr.Q(context);
                int index = attr.IndexOf('.');
                // A dotted attr such as "order.total" picks item order and attribute total,
                // overriding any item expression; an undotted attr with no item is checked on the
                // item from context.S().
                if (index >= 0)
                {
                    itemObject = StringUtil2.d(attr, 0, index);
                    itm = context.yO(itemObject);
                    attr = StringUtil2.d(attr, index + 1);
                }
                else if (operation.itemExpr == null)
                {
                    itm = context.S();
                }
            }
            // A missing item fails validation before any attribute check.
            if (valid && itm == null)
            {
                valid = false;
            }
            // The attribute checks run only when KeyFactory.B(attr) is false: the item must report
            // a count above zero for attr, and KeyFactory.B must then be false for its value.
            if (valid && !KeyFactory.B(attr))
            {
                if (valid && itm.A(attr) <= 0)
                {
                    valid = false;
                }
                if (valid)
                {
                    valid = !KeyFactory.B(itm.i(attr));
                }
            }
            if (!valid)
            {
                // The error code defaults to the keyword name, and a message expression replaces
                // the whole default text.
                string thrower = operation.GetName();
                if (operation.codeExpr != null)
                {
                    thrower = operation.codeExpr.Q(context);
                }
                string message = "The ";
                // The default message names the attribute, or the item when KeyFactory.B(attr) is
                // true, so a failed "order.total" reads "The total setting is required." when
                // KeyFactory.B is false for "total".
                if (KeyFactory.B(attr))
                {
                    message += itemObject;
                }
                else
                {
                    message += attr;
                }
                message += " setting is required.";
                if (operation.messageExpr != null)
                {
                    message = operation.messageExpr.Q(context);
                }
                throw new ConfigurationException(thrower, message,operation.node);
            }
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
        private void EmitKeywordCall(CallCodeWriter writer) {  
          if (node != null) {	                 
               writer.t(node).K();	                 
          }
          ((CodeWriter)writer).u("MIRORELValidateKeyWord.Exec(");
          // Arguments are the keyword name and the four expressions; at least one of item and attr
          // is non-null, as the constructor requires.
          writer.y("MIRORELValidateKeyWord", new object[] { GetName(), itemExpr, attrExpr, codeExpr,messageExpr }).u(", ");
          writer.H().u(")").E();
        }
        internal static KeywordDefinition Keyword = new KeywordDefinition("validate", "mirorel:validate", "api:validate", "arc:validate", new string[] { "assert" });
    }
}

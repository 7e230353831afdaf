/*
 * Implements a keyword whose body is a block of name=value lines, each applied as a separate
 * SetOperation on the same item and namespace. The constructor accepts only the item and ns
 * attributes and keeps the body text unparsed. ParseItems turns that text into SetOperation
 * objects every time Apply or EmitCode runs, so a malformed line is reported when the block
 * executes or is emitted, not when it is built. Execute wraps Apply with the same context calls
 * the other keywords here use.
 */
using System;

using ODataProvider;

namespace ODataProvider {

    internal sealed class SetMultiOperation : IScriptElement
    {
        private string name;

        private string itemName;

        private string ns;

        private string code;

        private DomNode node;
        public SetMultiOperation(DomNode scriptNode)
        {
            node = scriptNode;
            name = Keyword.P(scriptNode);
            string item = null, codeText = node.Ig(), nsText = null;
            KeyEnumerator attributes = node.jrl.g();
            while (attributes.OUI())
            {
                AttributeInfo attribute = ((AttributeInfo)attributes.OUL());
                string attrName = attribute.N();
                string attrValue = attribute.d();
                if (attrName.Equals("item"))
                {
                    item = attrValue;
                }
                else if (attrName.Equals("ns"))
                {
                    nsText = attrValue;
                }
                else
                {
                    // Attribute names are compared case-sensitively, so "Item" is rejected here.
                    throw new ConfigurationException(GetName(), "Unknown attribute \"" + attrName
                            + "\".",node);
                }
            }
            Initialize(item, codeText, nsText);
        }
        private void Initialize(string item, string codeText, string nsText)
        {
            itemName = item;
            code = codeText;
            ns = nsText;
        }

        public void Execute(RequestContext context)
        {
        	context.yK(node.H);
        	context.N(this);
        	try
        	{
        		SetMultiOperation.Apply(this, context);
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
        /// Items run in line order and earlier ones are not undone, so a ConnectorException on the
        /// third line leaves the first two settings applied before it is rethrown as a
        /// ConfigurationException quoting the whole body.
        /// </summary>
        public static void Apply(SetMultiOperation operation, RequestContext context)        
        {
            ObjectList items = ParseItems(operation);
            try {
                for (int i = 0; i < items.W(); i++) {
                    SetOperation.Apply((SetOperation)items.W(i),context);
                }
            } catch (ConnectorException ex ) {
                throw new ConfigurationException(operation.GetName(),
                        "Failed to execute set code: \"" + operation.code + "\". Error: "
                                + StringUtil.CJ(ex ), operation.node);
            }
        }
        private static ObjectList ParseItems(SetMultiOperation operation)
        {
            ObjectList set_itemlist = new ObjectList();
            string separator = "\n";
            string[] lines = StringUtil.NU(operation.code,separator);
            if (lines != null) {
                for (int i = 0; i < lines.Length; i++) {
                    string line = lines[i];
                    if (!StringUtil.Nm(line)) {
                        int equalsIndex = line.IndexOf('=');
                        // Rejects a line with no '=' (index -1) and one starting with '=' (index
                        // 0), such as "=x", since no setting name precedes it.
                        if (equalsIndex <= 0) {
                            throw new ConfigurationException(operation.GetName(),
                                    "Invalid set code: \"" + line + "\".",operation.node);
                        }
                        string attrName = StringUtil2.d(line, 0, equalsIndex).Trim();
                        string aVal = StringUtil2.d(line, equalsIndex + 1).Trim();
                        // A value opened with ''' absorbs the following lines, joined with "\n",
                        // until the text ends with '''. For the lines note = '''one and two'''
                        // this yields one item spanning both, and because i has advanced, the
                        // outer loop resumes after the second line. An unclosed block takes every
                        // remaining line and keeps it without stripping.
                        if (aVal.StartsWith("'''")) {
                            aVal = StringUtil2.d(aVal, 3);
                            while (!aVal.EndsWith("'''") && i < lines.Length - 1) {
                                aVal = aVal + separator + lines[++i];
                            }
                            if (aVal.EndsWith("'''"))
                                aVal = StringUtil2.d(aVal, 0, aVal.Length - 3);
                        } else if (aVal.StartsWith("\"")) {
                            aVal = StringUtil2.d(aVal, 1);
                            if (aVal.EndsWith("\""))
                                aVal = StringUtil2.d(aVal, 0, aVal.Length - 1);
                        }
                        // These SetOperations are built without a script node and without
                        // copyFrom, so ComputeValue always takes the valueText path, never the
                        // child-output path.
                        set_itemlist.Add(new SetOperation(operation.GetName(), operation.itemName,attrName,
                                aVal, operation.ns, (string)null));
                    }
                }
            }

            return set_itemlist;
        }

        public string GetName()
        {
            return name;
        }

        public void EmitCode(CodeWriter writer)
        {
        	writer.t(node).K();
        	ObjectList items = ParseItems(this);
        	for (int k = 0; k < items.W(); k++) {
        		((SetOperation)items.W(k)).EmitCode(writer);
        	}
        }
        internal static KeywordDefinition Keyword = new KeywordDefinition("setm", "mirorel:setm", "api:setm", "arc:setm",System.Array.Empty<string> ());
    }
}

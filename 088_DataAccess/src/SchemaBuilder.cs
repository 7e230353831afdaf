/*
 * Turns a JSON schema document into the schema tree used for validation. Build loads the document
 * through SchemaCache, creates a root EdiSourceSegment named from standard, version and
 * transaction set, and then walks each root element recursively. Elements with children become
 * container nodes; leaf elements become segment definitions whose element rules come from the
 * matching segment entry in the document, with composites built recursively. segmentNames lives
 * for the whole build, so repeated segment names go through one intern table.
 */
using System.Collections;

namespace DataAccess
{
    internal sealed class SchemaBuilder : BaseCommand
    {
        private Hashtable segmentNames = new Hashtable();

        public EdiSourceSegment Build(string path, DataStream stream, string tag)
        {
            JsonSchemaDocument document = SchemaCache.Load(path, stream, tag);
            EdiSourceSegment schema = new EdiSourceSegment();
            schema.SetStandard("JSON");
            schema.SetVersion(document.GetVersion());
            schema.SetTransactionSet(document.GetTransactionSet());
            // E.g. version V and transaction set T give the name "JSON_V_T".
            string name = schema.GetStandard() + "_" + schema.GetVersion() + "_" + schema.GetTransactionSet();
            schema.SetName(name);
            this.BuildRoots((SchemaNode)schema, document);
            return schema;
        }

        private void BuildRoots(SchemaNode parent, JsonSchemaDocument document)
        {
            // Roots are added in document order; a null root stops the build with error 1044.
            for (int index = 0; index < document.RootCount(); index++)
            {
                SchemaElement element = document.GetRoot(index);
                if (element == null)
                {
                    throw new EdiException(1044, "Cannot find schema.");
                }
                this.BuildNode(parent, document, element);
            }
        }

        private void BuildNode(SchemaNode parent, JsonSchemaDocument document, SchemaElement element)
        {
            // Elements with children become container nodes: LoopNode when IsLoop is false,
            // EdiLoopNode when it is true; occurrence bounds come from the element, and the name
            // is set only when non-empty.
            if (element.HasChildren())
            {
                SchemaNode node = null;
                if (!element.IsLoop())
                {
                    node = new LoopNode();
                }
                else
                {
                    node = new EdiLoopNode();
                }
                // The node is attached before its children are built, so each recursive call
                // receives a node already in the tree.
                parent.AddChild(node);
                string name = element.GetName();
                if (!EdiHelper.IsNullOrEmpty(name)) node.SetName(name);
                node.SetMaxOccurs(element.GetMaxOccurs());
                node.SetMinOccurs(element.GetMinOccurs());
                ObjectList3 children = element.GetChildren();
                for (int index = 0; index < children.Count; index++)
                {
                    SchemaElement child = (SchemaElement)children[index];
                    this.BuildNode(node, document, child);
                }
            }
            else
            {
                // Leaf element: its name serves as both tag and segment name, and the matching
                // Segment in the document supplies the elements, the text and the default rules.
                EdiSegmentDefinition segment = new EdiSegmentDefinition();
                parent.AddChild(segment);
                segment.SetTag(element.GetName());
                segment.SetMinOccurs(element.GetMinOccurs());
                segment.SetMaxOccurs(element.GetMaxOccurs());
                segment.SetName(EdiHelper.Intern(segmentNames, element.GetName(), false));
                Segment definition = document.FindSegment(element.GetName());
                // A leaf whose name has no segment entry in the document aborts the build.
                if (definition == null)
                {
                    throw EdiHelper.CreateException("Could not find segment " + element.GetName());
                }
                this.AddElements(segment, definition);
                segment.SetText(definition.GetName());
                // Alternatives on the element take precedence over the segment's own children as
                // the rule set.
                if (element.AlternativeCount() > 0) segment.SetRules(element.GetAlternatives());
                else segment.SetRules(definition.GetChildren());
            }
        }

        /// <summary>
        /// Each element definition is expanded by its repeat count, e.g. a repeat count of 3 adds
        /// three separate rules in a row, and a count of 0 adds none.
        /// </summary>
        private void AddElements(EdiSegmentDefinition segment, Segment definition)
        {
            EdiElementDefinition element;
            ElementRuleBase rule = null;
            for (int index = 0; index < definition.ElementCount(); index++)
            {
                element = definition.GetElement(index);
                for (int repeat = 0; repeat < element.GetRepeatCount(); repeat++)
                {
                    if (element.IsComposite()) rule = this.BuildComposite(element);
                    else rule = this.BuildSimple(element);
                    segment.AddElement(rule);
                }
            }
        }

        /// <summary>
        /// Builds children the same way AddElements does, recursing into nested composites, and
        /// then copies the composite's own properties onto the group.
        /// </summary>
        private ComplexElementGroup BuildComposite(EdiElementDefinition definition)
        {
            ComplexElementGroup group = new ComplexElementGroup();
            EdiElementDefinition child;
            for (int index = 0; index < definition.ChildCount(); index++)
            {
                child = definition.GetChild(index);
                for (int repeat = 0; repeat < child.GetRepeatCount(); repeat++)
                {
                    if (child.IsComposite()) group.AddChild(this.BuildComposite(child));
                    else group.AddChild(this.BuildSimple(child));
                }
            }
            group.SetValue(definition.GetValue());
            group.SetLabel(definition.GetLabel());
            group.SetPattern(definition.GetPattern());
            group.SetUsage(this.ToFlag(definition.IsRequired()));
            group.SetOccurrence(definition.GetOccurrence());
            group.SetHandlers(definition.GetHandlers());
            return group;
        }

        private SimpleDataElement BuildSimple(EdiElementDefinition definition)
        {
            SimpleDataElement element = new SimpleDataElement();
            element.SetValue(definition.GetValue());
            element.SetLabel(definition.GetLabel());
            element.SetPattern(definition.GetPattern());
            element.SetMinLength(definition.GetMinLength());
            element.SetMaxLength(definition.GetMaxLength());
            element.SetDataType(EdiHelper.ParseDataType(definition.GetDataType()));
            element.SetUsage(this.ToFlag(definition.IsRequired()));
            element.SetOccurrence(definition.GetOccurrence());
            // Only the first restriction supplies enum values and attributes; later ones are not
            // read.
            if (definition.RestrictionCount() > 0)
            {
                ElementRestriction restriction = definition.GetRestriction(0);
                element.SetEnumValues(restriction.GetEnumValues());
                element.SetAttributes(restriction.GetAttributes());
            }
            return element;
        }

        /// <summary>
        /// Maps required to usage 1 and optional to 0.
        /// </summary>
        private int ToFlag(bool value)
        {
            if (value) return 1;
            return 0;
        }

    }
}

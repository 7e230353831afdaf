// The service metadata model that the OData client's metadata parser (EvdeFen.DataServices.Parser.cs's MetadataParser)
// fills from a $metadata document and that the request builder, schema builder and table writers read.
// Each field is named by the attribute the parser stores in it (comments give the element/attribute).
// Three of them sort their own lists (entityType.Members.Sort(new FeedProperty()), ...): they compare by name, ordinally,
// as ODataRequestBuilder sorts its key parts (StringComparer.Ordinal); no caller tells another order.
using System;
using System.Collections.Generic;

namespace ODataProvider {
    /// <summary>The parsed metadata of a service: its schemas (Entries), the OData version found (Score) and its url.</summary>
    internal class ContentItem {
        public ItemList<SchemaInfo2> Entries = new ItemList<SchemaInfo2>();
        public double Score;
        public string Text = "";
    }

    /// <summary>An EntityType: Label its Name, Title its schema's namespace, Description its BaseType, IsRoot Abstract,
    /// Parent/Children the base and derived types, Members/MemberMap its properties, Entries its navigation properties,
    /// Names the qualified names of its key properties (PropertyRef), Fields its annotations, Links the referential
    /// constraints by "dependent.principal" property, AliasMap its other attributes.</summary>
    internal class SchemaNode2 {
        public string Label = "";
        public string Title = "";
        public string Description = "";
        public bool IsRoot;
        public SchemaNode2 Parent;
        public ItemList<SchemaNode2> Children;
        public ItemList<FeedProperty> Members = new ItemList<FeedProperty>();
        public KeyValueMap<string, FeedProperty> MemberMap = new KeyValueMap<string, FeedProperty>();
        public ItemList<EntryNameComparer> Entries = new ItemList<EntryNameComparer>();
        public ItemList<string> Names = new ItemList<string>();
        public ItemList<SchemaEntry2> Fields;
        public KeyValueMap<string, ItemList<ReferentialConstraint>> Links = new KeyValueMap<string, ItemList<ReferentialConstraint>>();
        public KeyValueMap<string, string> AliasMap = new KeyValueMap<string, string>();
    }

    /// <summary>An EntitySet or Singleton (IsCollection): SortKey its Name, Identifier its EntityType, Node that type once
    /// resolved, Options its other attributes, Aliases its NavigationPropertyBindings (Path to Target), Fields its
    /// annotations. Sorted by name (schema.EntitySetList.Sort).</summary>
    internal class SchemaEntryComparer : IComparer<SchemaEntryComparer> {
        public string SortKey = "";
        public string Identifier = "";
        public SchemaNode2 Node;
        public bool IsCollection;
        public KeyValueMap<string, string> Options = new KeyValueMap<string, string>();
        public KeyValueMap<string, string> Aliases = new KeyValueMap<string, string>();
        public ItemList<SchemaEntry2> Fields;

        public int Compare(SchemaEntryComparer x, SchemaEntryComparer y) {
            return string.CompareOrdinal(x.SortKey, y.SortKey);
        }
    }

    /// <summary>A ComplexType (and the base of an EnumType): Name, BaseNamespace its schema's namespace, Prefix its
    /// BaseType, IsAbstract OpenType, Properties its properties.</summary>
    internal class StructuralType {
        public string Name = "";
        public string BaseNamespace = "";
        public string Prefix = "";
        public bool IsAbstract;
        public ItemList<FeedProperty> Properties = new ItemList<FeedProperty>();
    }

    /// <summary>A property of an entity or complex type: J its Name, T its Type (the element type of a collection, S
    /// then true), N MaxLength, r Nullable, kfd Precision, kfc Scale, h whether it is a key (its qualified name among
    /// the type's key names; p the same found by name after the parse), kfb its complex or enum type, s its other
    /// attributes, I its annotations, i the navigation property whose referential constraint names it. Sorted by name (entityType.Members.Sort).</summary>
    internal partial class FeedProperty : IComparer<FeedProperty> {
        public string J = "";
        public string T = "";
        public string N = "";
        public bool r;
        public int kfd;
        public int kfc;
        public bool S;
        public bool h;
        public bool p;
        public StructuralType kfb;
        public EntryNameComparer i;
        public KeyValueMap<string, string> s = new KeyValueMap<string, string>();
        public ItemList<SchemaEntry2> I;

        public int Compare(FeedProperty x, FeedProperty y) {
            return string.CompareOrdinal(x.J, y.J);
        }
    }

    /// <summary>A NavigationProperty: Name, Description its Type (the element type of a collection, IsHidden then true),
    /// Label its Partner, IsDefault ContainsTarget, IsVisible Nullable, and in OData 2/3 Alias its Relationship, Prefix
    /// its FromRole and Title its ToRole; Path the namespace of its target, Columns its referential constraints. Sorted
    /// by name (entityType.Entries.Sort).</summary>
    internal class EntryNameComparer : IComparer<EntryNameComparer> {
        public string Name = "";
        public string Description = "";
        public string Label = "";
        public string Alias = "";
        public string Prefix = "";
        public string Title = "";
        public string Path = "";
        public bool IsDefault;
        public bool IsVisible;
        public bool IsHidden;
        public ItemList<ReferentialConstraint> Columns;

        public int Compare(EntryNameComparer x, EntryNameComparer y) {
            return string.CompareOrdinal(x.Name, y.Name);
        }
    }

    /// <summary>A Function or Action (IsReadOnly): Name, Alias its EntitySetPath, Namespace its HttpMethod, IsKey
    /// IsBound, IsRequired IsBindable, IsUnique IsComposable, IsComputed a FunctionImport, DefaultValue and Documentation
    /// its return type and entity set (the name and type of its ReturnType in OData 4), Items its parameters.</summary>
    internal class ItemNameComparer {
        public string Name = "";
        public string Alias = "";
        public string Namespace = "";
        public bool IsReadOnly;
        public bool IsKey;
        public bool IsRequired;
        public bool IsUnique;
        public bool IsComputed;
        public string DefaultValue = "";
        public string Documentation = "";
        public ItemList<ItemRecord> Items = new ItemList<ItemRecord>();
    }

    /// <summary>An EnumType, kept among the complex types: IsNullable its IsFlags, TypeName its UnderlyingType.</summary>
    internal class PrimitiveProperty : StructuralType {
        public bool IsNullable;
        public string TypeName = "";
    }

    /// <summary>A parameter of a function or action: Id its Name, Text its Type, Label its Mode, Position MaxLength,
    /// IsActive Nullable, Start Precision, Length Scale, Limit SRID.</summary>
    internal class ItemRecord {
        public string Id = "";
        public string Text = "";
        public string Label = "";
        public int Position;
        public bool IsActive;
        public int Start;
        public int Length;
        public int Limit;
    }

    /// <summary>An End of an Association: Namespace its Role, Key its (qualified) Type, Value its Multiplicity.</summary>
    internal class NameValueEntry {
        public string Namespace = "";
        public string Key = "";
        public string Value = "";
    }

    /// <summary>An Association (OData 2/3): Text its Name, Items its two Ends, Parser its ReferentialConstraint.</summary>
    internal class ParseState {
        public string Text = "";
        public ItemList<NameValueEntry> Items = new ItemList<NameValueEntry>();
        public ReferentialConstraint Parser;

        public ParseState() {
            Parser = new ReferentialConstraint(this);
        }
    }

    /// <summary>What a service's metadata told, kept per service url (MetadataParser's cache): r the OData version, kfe
    /// aggregation ($apply) supported, p filter and h groupby among its transformations, S set by no caller.</summary>
    internal class MetadataCacheEntry {
        public string r;
        public bool kfe;
        public bool p;
        public bool h;
        public bool S;
    }
}

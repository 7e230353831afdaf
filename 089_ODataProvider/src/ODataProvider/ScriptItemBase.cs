// The base of an item whose values another store keeps (SettingsStore), 087's SettingsBase and 088's KHU: the item
// members SettingsStore overrides, under 089's names (087's SelectAttributes, GetFirstValue, GetIndexedValue,
// FindValues, AddAttribute, MatchKeys, RemoveAttributes, MergeFrom, CountValuesIn). Its one subclass overrides all of
// them, so they are abstract. ODataEntryDocument's own members are not virtual: a caller holding the item as an
// ODataEntryDocument reads the item's own values (nothing in the build makes a SettingsStore).
using System;
using EvdeFen.Sql;

namespace ODataProvider {
    internal abstract class ScriptItemBase : ODataEntryDocument {
        // 087's SettingsBase.ItemName (ODataEntryDocument.Name is fixed when it is made)
        protected string a;

        // 087's SelectAttributes
        public abstract ODataEntryDocument GetChild(string name, bool flag);

        // 087's GetFirstValue
        public abstract string ResolveName(string name, bool flag);

        // 087's GetIndexedValue
        public abstract string ReadSetting(string name, bool flag, int index);

        // 087's FindValues
        public new abstract ObjectList ReadSettingList(string name, bool flag);

        // 087's AddAttribute
        public new abstract void WriteSetting(string name, string value);

        // 087's MatchKeys
        public abstract ObjectList ListNames(string name, bool flag);

        // 087's RemoveAttributes
        public new abstract void DeleteSetting(string name);

        // 087's MergeFrom
        public new abstract void CopyItems(ODataEntryDocument items, bool flag);

        // 087's CountValuesIn
        public abstract int CountValues(string name, bool flag);
    }

    internal partial class ODataEntryDocument {
        // 087's AttributeItem.GetValueAt: the index-th value of a name, counted from 1
        public string X(string name, int index) {
            if (index == 0) {
                throw new ConnectorException("mirorel:item", "Attribute value index cannot be 0. Attribute value index start from 1.");
            }
            return Entry.Lq(name, index - 1);
        }

        // 087's AttributeItem.FindValues: the values of a name, none when it holds none
        public ObjectList ReadSettingList(string name, bool inherit) { return GetAll(name, inherit); }

        // 087's AttributeItem.SelectValues (MatchKeys): the names that a name or a wildcard name matches
        public ObjectList g(string pattern) {
            ObjectList names = new ObjectList();
            ColumnDescriptor key = ColumnDescriptor.ParseItemName(pattern);
            if (key == null) {
                return names;
            }
            foreach (string name in Entry.ps()) {
                if (key.IsWildcard ? Matches(name, key) : string.Equals(name, key.QualifiedName, StringComparison.OrdinalIgnoreCase)) {
                    names.Add(name);
                }
            }
            return names;
        }

        // 087's AttributeItem.Duplicate(item, withParents): a copy of the item's values
        public static ODataEntryDocument f(ODataEntryDocument source, bool withParents) { return source.Duplicate(); }
    }

    internal sealed partial class RequestContext {
        // 087's RequestContext.CreateItem: a new empty item
        public ODataEntryDocument A() { return new ODataEntryDocument(); }

        // 087's RequestContext.ExecuteNamed (SettingsStore's request to the settings operation)
        public void B(string name, ODataEntryDocument input, IPageLimiter callback, ODataEntryDocument output, ODataEntryDocument item) {
            ExecuteNamed(name, input, callback, output, item);
        }

        // 087's RequestContext.GetService: the run's file, language and log services by name
        public object yw(string name) {
            if (name == null) {
                return null;
            }
            if (name.Equals("file.service")) {
                return new LocalFileService(this);
            }
            if (name.Equals("language.service")) {
                return new ServiceContainer(this);
            }
            if (name.Equals("log.service")) {
                return new RunErrorLog(this);
            }
            return null;
        }
    }

    // 087's IErrorSink (ErrorReporter.ReportError): zO reports an error of a run
    internal interface IErrorSink {
        void zO(Exception error);
    }

    // 087's ErrorReporter: the run's errors go to the logger the run was given ("logger", EntityProvider)
    internal sealed class RunErrorLog : IErrorSink {
        private readonly RequestContext context;

        public RunErrorLog(RequestContext context) { this.context = context; }

        public void zO(Exception error) {
            ILogger logger = context.GetObject("logger") as ILogger;
            if (logger != null) {
                logger.Log(1, LogModules.Execution, error);
            }
        }
    }

    internal sealed partial class EventHost {
        // 087's RequestHost.reservedValue: the operation the settings requests go to, "" and set by nothing
        public static string m = "";
    }
}

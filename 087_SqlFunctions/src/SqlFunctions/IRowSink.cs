using System;
namespace SqlFunctions
{
    internal interface IRowSink {
        void ReportWarning(int code, string message);
        void ReportAttributes(int code, TypedHashtable<string, string> attributes);
        void ReportMessages(int code, ItemList<string> messages);
        void ReportException(Exception exception);
    }
}

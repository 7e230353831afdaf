/*
 * Collects message settings and per-attachment name, value and kind records, and forwards outgoing
 * binary, text, numeric, coded and flag data to the owner when the owner implements
 * ITransportSink. Without a sink, every send call does nothing. The constructor sets up a
 * TemplateWriter from the given settings and picks up the sink. The setters store values in fields
 * that ClearState, reached through Reset, returns to their initial values. ReadArgument serves the
 * "TransferredHeaders" and "Response" arguments itself and hands the rest to the base class.
 */
using System;
using System.Data.SqlTypes;
using System.Xml.Serialization;
namespace ODataProvider {
    internal sealed class MessageHandler : AuthenticatorBase {
        /// <summary>
        /// Holds one attachment's name, value and kind; a record is changed only through
        /// currentIndex by the SetCurrentAttribute methods.
        /// </summary>
        private class AttachmentRecord {
            private string name = "";
            private string value = "";
            private string kind = "";
            private ObjectList2 entries = new ObjectList2();
            public void SetName(string text) {
                name = text;
            }
            public void SetValue(string text) {
                value = text;
            }
            public void SetKind(string text) {
                kind = text;
            }
        }
        /// <summary>
        /// Null when the owner passed to the constructor is not an ITransportSink; each Send method
        /// checks this and skips the call in that case.
        /// </summary>
        private ITransportSink transportSink;
        private string subject;
        private string category;
        private ObjectList2 pendingItems = new ObjectList2();
        private string destination;
        private ObjectList2 records = new ObjectList2();
        /// <summary>
        /// -1 means no record is selected; the SetCurrentAttribute methods change a record only
        /// when 0 &lt;= currentIndex &lt; records.Count, so an index of 3 with three records is
        /// ignored rather than throwing.
        /// </summary>
        private int currentIndex = -1;
        private string channel;
        private Envelope envelope;
        private string response;
        private TemplateWriter templateWriter;
        public MessageHandler(object owner, object settings)
            : base(owner, settings) {
            templateWriter = new TemplateWriter(null, settings);
            templateWriter.u(3);
            templateWriter.QJ(true);
            if (owner is ITransportSink) {
                transportSink = (ITransportSink)owner;
            }
        }
        public void SetSubject(string value) {
            subject = value;
        }
        public void SetCategory(string value) {
            category = value;
        }
        public void SetDestination(string value) {
            destination = value;
        }
        public void AddAttributeIndex(int value) {
            records.N(value);
        }
        public void SetCurrentIndex(int value) {
            // Index of Attachment to read.
            currentIndex = value;
        }
        public void SetCurrentAttributeName(string value) {
            if (currentIndex < records.Count && currentIndex >= 0) {
                ((AttachmentRecord) records[currentIndex]).SetName(value);
            }
        }
        public void SetCurrentAttributeValue(string value) {
            if (currentIndex < records.Count && currentIndex >= 0) {
                ((AttachmentRecord) records[currentIndex]).SetValue(value);
            }
        }
        public void SetCurrentAttributeKind(string value) {
            if (currentIndex < records.Count && currentIndex >= 0) {
                ((AttachmentRecord) records[currentIndex]).SetKind(value);
            }
        }
        public void SetChannel(string value) {
            channel = value;
        }
        public override void Reset() {
            ClearState();
        }
        /// <summary>
        /// For "TransferredHeaders" the value comes from IA() only when pM() is true; otherwise
        /// that argument falls through to the base class like any unknown name. For "Response",
        /// pM() decides between returning the stored response and storing pq() into it, and in the
        /// storing case the method returns an empty string.
        /// </summary>
        protected internal override string ReadArgument(ArgumentReader argument) {
            if (argument.pa("TransferredHeaders") && argument.pM()) {
                return IA();
            } else if (argument.pa("Response")) {
                if (argument.pM()) {
                    return response;
                } else {
                    response = argument.pq();
                }
            } else {
                return base.ReadArgument(argument);
            }
            return "";
        }
        /// <summary>
        /// Each send method passes its arguments unchanged to the sink and does nothing when there
        /// is no sink.
        /// </summary>
        public void SendBinary(string name, string contentType, byte[] data) {
            if (transportSink != null) {
                transportSink.bM(name, contentType, data);
            }
        }
        public void SendMessage(string part1, string part2, string part3, string part4, string part5, string part6) {
            if (transportSink != null) {
                transportSink.Ob(part1, part2, part3, part4, part5, part6);
            }
        }
        public void SendText(string name, string contentType, string text) {
            if (transportSink != null) {
                transportSink.bq(name, contentType, text);
            }
        }
        public override void SendNumeric(int code, string first, string second) {
            if (transportSink != null) {
                transportSink.bJ(code, first, second);
            }
        }
        public override void SendCodedText(int code, string text) {
            if (transportSink != null) {
                transportSink.qG(code, text);
            }
        }
        public override void SendFlags(string name, bool[] flags) {
            if (transportSink != null) {
                transportSink.qb(name, flags);
            }
        }
        /// <summary>
        /// Calls the base first, then replaces both lists with new empty ones instead of clearing
        /// them, so a list reference taken before the reset keeps its old contents; currentIndex
        /// goes back to -1.
        /// </summary>
        protected internal override void ClearState() {
            base.ClearState();
            subject = null;
            category = null;
            pendingItems = new ObjectList2();
            destination = null;
            records = new ObjectList2();
            currentIndex = -1;
            channel = null;
            envelope = null;
            response = null;
        }
    }
}

/*
 * Keeps a process-wide table of open JsonSource objects keyed by generated numeric string handles,
 * and every read or change of the table and of the ID counter happens under handlesLock.
 * OpenHandle builds the source outside the lock and only then registers it, so a failed open never
 * uses up an ID. GetReader either resolves an existing handle or, when the handle input passes the
 * Tk check, opens an unregistered reader from the uri input. ReadNodes and ReadValue save the
 * reader's dC() value before navigating and pass it back to OU in a finally block.
 */
using MelmeTro;
using System;
using System.Collections.Generic;


namespace OAuthClient {
    internal class JsonHandles {
        /// <summary>
        /// Open modes accepted by createObject; any other value makes it throw "Unknown open mode".
        /// </summary>
        internal const int MODE_READ = 1;
        internal const int MODE_WRITE = 2;

        /// <summary>
        /// Last issued numeric ID. It changes only inside genHandleID under handlesLock, so IDs run
        /// 1, 2, 3 and so on.
        /// </summary>
        static int genhandleID = 0;
        private static HeaderCollection Handles = new HeaderCollection();
        private static Object handlesLock = new Object();

        public static string OpenHandle(MIRORELContext context, int mode, string uri) {
            // Created before the lock is taken, so opening does not hold the lock, and an
            // exception here leaves the table untouched.
            var newObj = createObject(context, mode, uri);
            lock(handlesLock) {
                // genHandleID takes handlesLock again, and C# monitors are re-entrant on the same
                // thread, so this nested lock does not deadlock.
                string handle = genHandleID();
                Handles.t(handle, newObj);
                return handle;
            }
        }

        public static void CloseHandle(string handle) {
            // The lookup and removal run inside one lock, so a concurrent close of the same handle
            // cannot race with it.
            lock(handlesLock) {
                if (handle != null && Handles.ContainsKey(handle)) {
                    Handles.Remove(handle);
                } else {
                    // Null and unknown handles fail the same way, so closing the same handle twice
                    // throws on the second call.
                    throw new TimeParseException("The handle '" + handle + "' is invalid.");
                }
            }
        }
        /// <summary>
        /// A handle that maps to anything other than a FormattedFileParser is rejected as a mode
        /// mismatch, and an unknown handle already fails inside getHandlesValue.
        /// </summary>
        public static FormattedFileParser GetReader(MIRORELContext context, string handle) {
            if (!StringUtil2.Tk(handle)) {
                Object obj = getHandlesValue(handle);
                if (obj is FormattedFileParser) {
                    return (FormattedFileParser)obj;
                } else {
                    throw new TimeParseException("The mode is not matched. The handle is not a valid EJSON handle.");
                }
            } else {
                // Without a handle the reader is opened afresh in read mode and is never put in
                // the table, so no handle exists for it.
                return (FormattedFileParser)CreateReaderObject(context, MODE_READ);
            }
        }

        private static object CreateReaderObject(MIRORELContext context, int mode) {
            // The uri input goes through context.MapPath before the Tk check, so the check sees
            // the mapped value.
            string uri = context.MapPath(context.GetInput("uri"));
            Object o;

            if (!StringUtil2.Tk(uri)) {
                try {
                    o = createObject(context, mode, uri);
                }catch(MIRORELException) {
                    throw;
                } catch (Exception e) {
                    throw new TimeParseException("Opening the XML file failed. " + StringUtil2.wZ(e));
                }
            }else {
                throw new TimeParseException("The attribute handle or uri is required by the current operation.");
            }
            return o;
        }

        private static Object createObject(MIRORELContext context, int mode, string uri) {
            try {
                var o = new JsonSource(uri);
                o.B("StringProcessingOptions=3");
                o.u(true);

                // Read mode first passes OperationKinds.DiskIoKeyword and "JsonRead" to D on the
                // connection object and then calls r with the uri; write mode calls E instead.
                if (mode == MODE_READ) {
                    ((IConnection)context.GetObject("connection"))
                    .D(OperationKinds.DiskIoKeyword,
                        "JsonRead");
                    o.r(uri);
                } else if (mode == MODE_WRITE) {
                    o.E(uri);
                } else {
                    throw new TimeParseException("Unknown open mode");
                }
                // x and P run after either mode branch, so an unknown mode throws before reaching
                // them.
                o.x();
                o.P();
                return o;
            }catch(MIRORELException) {
                throw;
            } catch (Exception e) {
                throw new TimeParseException("Opening the Json file failed. " + StringUtil2.wZ(e));
            }

        }

        private static String genHandleID() {
            lock(handlesLock) {
                String newHandle = null;
                // The loop skips any ID still in the table, and starting from null forces at least
                // one increment. For example, with the counter at 4 the next handle is "5".
                while (newHandle == null || Handles.ContainsKey(newHandle)) {
                    newHandle = "" + (++genhandleID);
                }
                return newHandle;
            }
        }

        private static Object getHandlesValue(string handle) {
            lock(handlesLock) {
                if (handle != null && Handles.ContainsKey(handle)) {
                    return Handles.k(handle);
                } else {
                    throw new TimeParseException("The handle '" + handle + "' is invalid.");
                }
            }
        }

        /// <summary>
        /// A path ending in "/" lists the children, or the array items when g() returns 1. A path
        /// without the slash yields one element for the node itself. A path that passes the Tk
        /// check or that OT rejects yields an empty queue.
        /// </summary>
        public static ItemQueue<JsonElement> ReadNodes(FormattedFileParser reader, string path) {
            if (reader == null) {
                throw new TimeParseException("Reader must be set");
            }
            ItemQueue<JsonElement> jsonList = new ItemQueue<JsonElement>();
            string currentPath = reader.dC();
            try {
                if (!StringUtil2.Tk(path)) {
                    if (reader.OT(path)) {
                        reader.OU(path);
                        if (path.EndsWith("/")) {
                            if (reader.g() == 1) {
                                ReadArrayNodes(jsonList, reader, path);
                            } else {
                                // Each child is entered through its W(i) path and left again with
                                // "..", so the next W call starts from the same parent.
                                int pathlen = reader.S();
                                if (pathlen > 0) {
                                    for (int i = 0; i < pathlen; i++) {
                                        JsonElement jentity = new JsonElement();
                                        string childPath = reader.W(i);
                                        reader.OU(childPath);
                                        jentity.SetName(reader.dX());
                                        jentity.SetPath(reader.M());
                                        jentity.SetKind(reader.dp());
                                        jentity.SetValue(reader.dC());
                                        jsonList.Add(jentity);
                                        reader.OU("..");
                                    }
                                } else {
                                    // A node with zero children comes back as a single element
                                    // named "@".
                                    JsonElement jentity = new JsonElement();
                                    jentity.SetName("@");
                                    jentity.SetPath(reader.M());
                                    jentity.SetKind(reader.dp());
                                    jentity.SetValue(reader.dC());
                                    jsonList.Add(jentity);
                                }
                            }
                        } else {
                            JsonElement jentity = new JsonElement();
                            jentity.SetName(reader.dX());
                            jentity.SetPath(reader.M());
                            jentity.SetKind(reader.dp());
                            jentity.SetValue(path);
                            jsonList.Add(jentity);
                        }
                    }
                }
            } finally {
                // Runs on both success and exception, passing the saved dC() value back to OU.
                reader.OU(currentPath);
            }
            return jsonList;
        }

        private static void ReadArrayNodes(ItemQueue<JsonElement> jsonList, FormattedFileParser reader, string path) {
            // Items are numbered from 1, and the walk stops at the first index that OT returns
            // false for, so a gap ends the list.
            int i = 1;
            string arrayPath = null;
            while (true) {
                arrayPath = getArrayPath(path, i);
                if (!reader.OT(arrayPath))
                    break;
                reader.OU(arrayPath);
                JsonElement jentity = new JsonElement();
                string name = "[" + i + "]";
                jentity.SetName(name);
                jentity.SetPath(reader.M());
                jentity.SetKind(reader.dp());
                jentity.SetValue(reader.dC());
                jsonList.Add(jentity);
                i++;
            }
        }

        /// <summary>
        /// Builds the indexed path with exactly one separator: for index 3, both "items/" and
        /// "items" give "items/[3]".
        /// </summary>
        private static string getArrayPath(string path, int index) {
            if (path.EndsWith("/")) {
                return path + "[" + index + "]";
            } else {
                return path + "/[" + index + "]";
            }
        }

        /// <summary>
        /// Returns dp() at the path. It returns null when the path passes the Tk check or OT
        /// returns false, and the finally block restores the earlier dC() value even on the early
        /// return.
        /// </summary>
        public static string ReadValue(FormattedFileParser reader, string path) {
            if (reader == null) {
                throw new TimeParseException("Reader must be set");
            }
            string currentPath = reader.dC();
            try {
                if (!StringUtil2.Tk(path)) {
                    if (reader.OT(path)) {
                        reader.OU(path);
                        return reader.dp();
                    }
                }
            } finally {
                reader.OU(currentPath);
            }
            return null;
        }

    }
    internal sealed partial class JsonSource : FormattedFileParser, IXPathSource {
        protected internal string source;

        public JsonSource(string source) {
            this.source = source;
        }

        public string GetOverride(string path) {
            return null;
        }

        public bool MatchesPath(string uri) {
            return source != null && this.source.Equals(uri);
        }
    }

}

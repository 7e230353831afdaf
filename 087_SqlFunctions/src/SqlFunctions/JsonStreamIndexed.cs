/*
 * Reads streamed JSON events and writes captured arrays, objects and scalars to ElementPath, each
 * under the name ValueNameMap gives its path. Capture runs in C. ProcessStartElement starts it at
 * a mapped container path, at the paths built in e and cxz, or at FirstValuePath; ProcessValue
 * keeps the latest scalar text in U, and ProcessEndElement closes containers and writes the
 * result. W holds the mapped names not yet seen, and WriteValue removes them and clears b once
 * none remain. A stored PendingError makes the three Process handlers return early.
 */
using System;

namespace SqlFunctions
{
    internal partial class JsonStreamIndexed
        : JsonNestedRowReader
    {
        public override void SetValueNames(SynchronizedHashtable r)
        {
            base.SetValueNames(r);

            if (((JsonStream) this).HasValueNames) {
                // W starts as a copy of every ValueNameMap key with empty values and serves only
                // as a set of names still to be found. b switches name matching in
                // ProcessStartElement and WriteValue on or off.
                W = new SynchronizedHashtable(ValueNameMap.GetCount());
                ItemEnumerator t = ValueNameMap.GetKeyReader();
                while (t.lA()) {
                    W.Put((string)t.lV(), "");
                }
                b = true;
            } else {
                b = false;
            }
        }

        public override void ProcessValue(string r)
        {
            if (((JsonStreamBase) this).PendingError != null) {
                return;
            }

            base.ProcessValue(r);

            try {
                if (!C.e()) {
                    U = r;
                }
            } catch (Exception t) {
                ((JsonStreamBase) this).PendingError = t;
            }
        }

        public override void ProcessStartElement(string r)
        {
            if (((JsonStreamBase) this).PendingError != null) {
                return;
            }

            base.ProcessStartElement(r);

            r = ResolveValue(r);

            String t = CurrentLocation.ToString();
            
            // A container at FirstValuePath is captured regardless of the path filter. n marks
            // this capture so that its result becomes FirstValue instead of an ElementPath entry.
            if (!FirstValueEmitted && !StringUtil2.ge(FirstValuePath) && (IsArrayOpen || IsObjectOpen) && XPathBuilder.IsSamePath(FirstValuePath, t)) {
                C.j(t);
                
                b = true;
                n = true;
            } else {
                if (!ElementPath.T() && !M) {
                    return;
                }

                /* 
                * when filtering by path we only want to encounter the arrays in the path
                */
                if (IsArrayOpen && CurrentLocation.GetLength() == ElementPath.P().Length && !JsonStreamBase.IsInsideArray(Parser, Parser.v() - 1)) {
                    return;
                }
            }

            try {
                if (b) {
                    if (IsArrayOpen || IsObjectOpen) {
                        String u = CurrentLocation.ToString();
                        // Capture begins at a mapped path unless C already holds a path that
                        // starts with u. W is set to null, so WriteValue stops removing names.
                        if (ValueNameMap.ContainsKey(u)) {
                            if (C.e() || !C.w().StartsWith(u)) {
                                C.j(u);
                                W = null;
                            }
                        } else if(C.e()) {
                            // An unmapped object or array entry can still match through its
                            // wildcard form, the location plus "/" plus WildcardReplacement. The
                            // capture then starts at that wildcard path.
                            if (IsObjectOpen || JsonStreamBase.IsInsideArray(Parser, Parser.v() - 1)) {
                                if (ValueNameMap.ContainsKey(u + "/" + JsonStreamBase.WildcardReplacement)) {
                                    u = u + "/" + JsonStreamBase.WildcardReplacement;
                                    C.j(u);
                                    W = null;
                                }
                            }
                        }
                        
                        // When j is set, the paths built in e and cxz are tried too. They are
                        // compared with IsSamePath instead of a prefix test.
                        if (j) {
                            String z = e.ToString();
                            if (ValueNameMap.ContainsKey(z)) {
                                if (C.e() || !XPathBuilder.IsSamePath(C.w(), z)) {
                                    C.j(z);
                                    W = null;
                                }
                            }
                            
                            String aa = cxz.ToString();
                            if (ValueNameMap.ContainsKey(aa)) {
                                if (C.e() || !XPathBuilder.IsSamePath(C.w(), aa)) {
                                    C.j(aa);
                                    W = null;
                                }
                            }
                        }
                    }

                    // The container that just opened, including one that started the capture, is
                    // pushed into C.
                    if (!C.e()) {
                        if (IsArrayOpen) {
                            C.n(GetPathPart(Parser.v() - 2, null));
                        }
                        else if (IsObjectOpen) {
                            C.T(GetPathPart((Parser.v() - 2), null));
                        }
                    }
                }
            } catch (Exception ab) {
                ((JsonStreamBase) this).PendingError = ab;
            }
        }

        public override void ProcessEndElement(string r)
        {
            if (((JsonStreamBase) this).PendingError != null) {
                return;
            }

            String t = ResolveValue(r);

            try {
                if (!C.e()) {
                    // terminate object
                    if (t.Equals("]")) {
                        C.v();
                        
                        if (C.L()) {
                            // get value of the current path
                            if (n && XPathBuilder.IsSamePath(FirstValuePath, C.w())) {
                                FirstValue = C.m();
                                n = false;
                            } else {
                                ElementPath.i(C.w(), (String)ValueNameMap.GetValue(C.w()), C.m());
                            }

                            C.k();
                            
                            PendingArrayStart = false;
                        }
                    } else if (t.Equals("}")) {
                        C.f();
                        
                        if (C.L()) {
                            // get value of the current path
                            if (n && XPathBuilder.IsSamePath(FirstValuePath, C.w())) {
                                FirstValue = C.m();
                                n = false;
                            } else {
                                ElementPath.i(C.w(), (String)ValueNameMap.GetValue(C.w()), C.m());
                            }

                            C.k();
                        }
                    } else if (StringUtil2.ge(t) || (Parser.s() != 0 && Parser.s() != 1)) {
                        if (!C.L()) {
                            C.n(t, U);
                            
                            Q = true;
                        }
                    }
                }

                base.ProcessEndElement(r);
            } catch (Exception u) {
                ((JsonStreamBase) this).PendingError = u;
            } finally {
                U = null;
                Q = false;
            }
        }

        protected internal override void WriteValue(string r)
        {
            // For a scalar just added to a capture, and only when base.Q holds, the index from
            // Parser.f is appended to e and then to cxz. Each resulting path that ValueNameMap
            // maps gets the current value, and TruncateToMark restores each builder for the next
            // value. The method then returns without calling base.WriteValue.
            if (Q && StringUtil2.ge(r)) {
                if (base.Q) {
                    // key
                    int t = Parser.v() - 1;
                    e.AppendIndex(Parser.f(t));
                    
                    String u = e.ToString();
                    
                    e.TruncateToMark();

                    if (ValueNameMap.ContainsKey(u)) {
                        ElementPath.i(u, (String)ValueNameMap.GetValue(u), CurrentValue);
                    }

                    // type
                    t = Parser.v() - 1;
                    cxz.AppendIndex(Parser.f(t));
                    
                    String z = cxz.ToString();
                    
                    cxz.TruncateToMark();

                    if (ValueNameMap.ContainsKey(z)) {
                        ElementPath.i(z, (String)ValueNameMap.GetValue(z), CurrentValue);
                    }
                }
                
                return;
            }

            // Each seen path is removed from W. Once W is empty, W is set to null and b is
            // cleared, so later start elements skip all name matching.
            if (!K && b && W != null && W.GetCount() > 0) {
                String aa = CurrentLocation.ToString();
                
                if (W.ContainsKey(aa)) {
                    W.Remove(aa);
                }
                
                if (j) {
                    String ab = e.ToString();
                    if (W.ContainsKey(ab)) {
                        W.Remove(ab);
                    }

                    String ac = cxz.ToString();
                    if (W.ContainsKey(ac)) {
                        W.Remove(ac);
                    }
                }
                
                if (W.GetCount() == 0) {
                    W = null;
                    b = false;
                }
            }

            base.WriteValue(r);
        }
    }
}

/*
 * Flattens streamed JSON events into path-to-value entries held in ElementPath, which
 * GetFlattenedMap exposes. ProcessStartElement decides where capture of nested containers begins
 * and extends the cxy path builder. ProcessValue feeds scalar text to DefaultStartState, and
 * ProcessEndElement closes captures in Context and emits entries. Exceptions from these handlers
 * are stored in PendingError instead of being thrown, and C bounds which array indices are
 * emitted.
 */
using System;

namespace SqlFunctions
{
    internal partial class JsonStreamFlatten
        : JsonStream
    {
        public override TypedHashtable<string, string> GetFlattenedMap()
        {
            return ElementPath.f();
        }

        public override void SetValueNames(SynchronizedHashtable b)
        {
            // This always throws, whatever b is, so no value-name map can be set on this reader.
            throw new ProviderException("JsonStreamFlatten", "ElementMap is not available here.  Please use JsonStream, JsonStreamIndexed or JsonStreamAggregates");
        }

        public override void SetLowerCase(bool b)
        {
            base.SetLowerCase(b);
            // cxy gets the same flag through SetEscaping, which keeps it in step with the base
            // setting.
            cxy.SetEscaping(b);
        }

        public override void ProcessValue(string b)
        {
            base.ProcessValue(b);

            try {
                // Text reaches DefaultStartState only while Context.e() is false.
                // ProcessEndElement hands that text to Context.n and resets it in its finally
                // block.
                if (!Context.e()) {
                    DefaultStartState.oS(b);
                }
            } catch (Exception l) {
                PendingError = l;
            }
        }

        public override void ProcessStartElement(string b)
        {
            // A stored error stops all later start handling. ProcessEndElement has no such check
            // and still runs.
            if (PendingError != null) {
                return;
            }

            base.ProcessStartElement(b);

            b = ResolveValue(b);

            if (!ElementPath.T()) {
                return;
            }

            /* 
            * when filtering by path we only want to encounter the arrays in the path
            */
            if (HasRepeatingNames && IsArrayOpen && CurrentLocation.GetLength() == ElementPath.P().Length) {
                return;
            }

            try {
                // With Context.e() true, a capture starts only at an open container that is deeper
                // than ElementPath.P(). Its full location becomes the Context start path, and when
                // W is set its kind is recorded in Options.
                if (Context.e()) {
                    if (IsObjectOpen && !O) {
                        if (CurrentLocation.GetLength() > ElementPath.P().Length) {
                            String l = CurrentLocation.ToString();
                            Context.j(l);

                            if (W) {
                                Options.i(l, "object");
                            }
                        }
                    } else if (IsArrayOpen && CurrentLocation.GetLength() > ElementPath.P().Length) {
                        String r = CurrentLocation.ToString();
                        Context.j(r);

                        if (W) {
                            Options.i(r, "array");
                        }

                        // With an index limit, cxy gets only this element's path part when it
                        // already holds a path; when it is empty, it is seeded with the whole
                        // location.
                        if (HasIndexLimit()) {
                            /*
                            * We may need to store an array index.  Start path isn't covered by this.
                            */
                            if (cxy.GetLength() > 0) {
                                cxy.AppendElement(GetPathPart(Parser.v() - 2, null));
                            } else {
                                cxy.AppendText(r);
                            }
                        }
                    }
                } else {
                    if (cxy.GetLength() > 0) {
                        if (IsArrayOpen || IsObjectOpen) {
                            // Starts at Parser.v() - 2 and steps back while IsInsideArray holds,
                            // so t ends on the first position where it does not.
                            int t = Parser.v() - 2;
                            for (; JsonStreamBase.IsInsideArray(Parser, t); t--) {
                            }

                            // Within the limit, a "[" at t appends its index to cxy, and anything
                            // else pushes a mark that a later TruncateToMark returns to. Out of
                            // limit, cxy is reset, which empties it so the branches that need a
                            // non-empty cxy are skipped.
                            if (IsWithinIndexLimit(Parser.f(t))) {
                                if ("[".Equals(Parser.L(t))) {
                                    cxy.AppendIndex(Parser.f(t));
                                } else {
                                    cxy.PushMark();
                                }

                                /*
                                * We only care about the imediate parent of the element
                                */
                                if (Context.j() < 2) {
                                    if (IsObjectOpen && !O) {
                                        String z = cxy.ToString();
                                        Context.j(z);

                                        if (W) {
                                            Options.i(z, "array");
                                        }
                                    } else if (IsArrayOpen && HasIndexLimit()) {
                                        String aa = cxy.ToString();
                                        Context.j(aa);

                                        if (W) {
                                            Options.i(aa, "array");
                                        }
                                    }
                                }
                            } else {
                                cxy.Reset();
                            }
                        }
                        // flatten 
                        else {
                            cxy.AppendElement(b);
                        }
                    }
                 }

                // This runs after a capture may have just begun, so the container that opened it
                // is also pushed into Context: arrays through n, objects through T.
                if (!Context.e()) {
                    if (IsArrayOpen) {
                        Context.n(GetPathPart(Parser.v() - 2, null));
                    }
                    else if (IsObjectOpen) {
                        Context.T(GetPathPart((Parser.v() - 2), null));
                    }
                }
            } catch (Exception ab) {
                PendingError = ab;
            }
        }

        public override void ProcessEndElement(string b)
        {
            try {
                String l = ResolveValue(b);

                // r chooses between indexed and plain entries and decides whether cxy is truncated
                // at the end.
                bool r = StringUtil2.ge(l);

                if (!Context.e()) {
                    // terminate object
                    if (l.Equals("]")) {
                        Context.v();
                        
                        // When Context.L() holds after closing, Context.w() and Context.m() become
                        // one entry. Context.k() then runs before the next capture can start.
                        if (Context.L()) {
                            AddFlatEntry(Context.w(), Context.m());
                            
                            Context.k();
                            
                            PendingArrayStart = false;
                        }
                    } else if (l.Equals("}")) {
                        Context.f();
                        
                        if (Context.L()) {
                            AddFlatEntry(Context.w(), Context.m());
                            
                            Context.k();
                        }
                    } else if (r || (Parser.s() != 0 && Parser.s() != 1)) {
                        if (Context.j() < 2 && cxy.GetLength() > 0) {
                            if (r) {
                                // For an indexed scalar, the index comes from Parser.f at the last
                                // position. With C of 3, indices 0, 1 and 2 are emitted and 3 is
                                // skipped. TruncateToMark then drops the index so the next sibling
                                // starts from the same prefix.
                                int t = Parser.f(Parser.v() - 1);
                                
                                if (IsWithinIndexLimit(t)) {
                                    cxy.AppendIndex(t);
                                    
                                    AddFlatEntry(cxy.ToString(), CurrentValue);
                                    
                                    cxy.TruncateToMark();
                                }
                            } else {
                                AddFlatEntry(cxy.ToString(), CurrentValue);
                            }
                        }

                        if (!Context.L()) {
                            Context.n(l, DefaultStartState.ToString());
                        }
                    }
                } else if (r && CurrentLocation.GetLength() == ElementPath.P().Length) {
                    int u = Parser.f(Parser.v() - 1);
                    if (IsWithinIndexLimit(u)) {
                        CurrentLocation.AppendIndex(u);

                        AddFlatEntry(CurrentLocation.ToString(), CurrentValue);
                        
                        CurrentLocation.TruncateToMark();
                    }
                }
                
                /* 
                avoid leaving nested values in the accumulator
                */
                if (!r) {
                    cxy.TruncateToMark();
                }

                base.ProcessEndElement(b);
            } catch (Exception z) {
                PendingError = z;
            } finally {
                // This runs even after an exception, so text collected for one element never
                // carries into the next.
                DefaultStartState.n(0);
            }
        }

        protected internal override void WriteValue(string b)
        {
            string l = CurrentLocation.ToString();
            if (!FirstValueEmitted && !StringUtil2.ge(FirstValuePath) && XPathBuilder.IsSamePath(FirstValuePath, l)) {
                FirstValue = CurrentValue;
            }

            if (ElementPath.T() && Context.e()) {
                ElementPath.MJ(l, CurrentValue);
            }
        }

        /// <summary>
        /// End-element handling sends its entries through this virtual, so a subclass can redirect
        /// them. WriteValue calls ElementPath.MJ directly instead.
        /// </summary>
        protected internal virtual void AddFlatEntry(string b, string l)
        {
            ElementPath.MJ(b, l);
        }

        private bool HasIndexLimit()
        {
            return (C != 0);
        }

        private bool IsWithinIndexLimit(int b)
        {
            // A negative C accepts every index. A positive C accepts 0 to C - 1; for example, C =
            // 2 accepts 0 and 1.
            return (C < 0 || b < C);
        }
    }
}

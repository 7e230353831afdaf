/*
 * Models one EDI data element, which is either simple with a text value or composite with child
 * EdiElement components kept in the inherited list. An attached schema rule supplies the id and
 * label, decides whether the element is composite and optional, and gives each child its rule by
 * position. WriteTo serializes the element with the given delimiters and trims empty optional
 * trailing components unless told not to. Emit and ValidateChildren send per-component checks and
 * missing-component errors to an ErrorReporter.
 */
namespace DataAccess
{
    internal sealed class EdiElement : ElementList
    {
        /// <summary>
        /// Element content; the setters never leave it null, and IsEmpty tests it.
        /// </summary>
        private string value;
        /// <summary>
        /// Taken from the schema rule's GetValue; SetRawValue can overwrite it.
        /// </summary>
        private string id;
        private string label;
        private ElementRuleBase schema;
        private bool useSchemaDefault;
        private int position;

        public EdiElement()
        {
            this.value = "";
            schema = null;
            useSchemaDefault = false;
            position = 0;
            label = "";
            this.id = "";
        }

        public void SetSchema(ElementRuleBase d)
        {
            SetSchemaAndValue(d, "");
        }

        /// <summary>
        /// Resets the element fully: value (null becomes ""), position and children. It then
        /// reloads id and label from the rule, or clears them when there is none. It calls
        /// base.ClearChildren because this class's own ClearChildren only returns a name.
        /// </summary>
        public void SetSchemaAndValue(ElementRuleBase d, string j)
        {
            schema = d;
            this.value = ((j != null) ? j : "");
            position = 0;
            base.ClearChildren();
            if (schema != null)
            {
                this.id = schema.GetValue();
                label = schema.GetLabel();
            }
            else
            {
                this.id = "";
                label = "";
            }
        }

        /// <summary>
        /// The label is returned only when useSchemaDefault is set and the label is non-empty;
        /// otherwise id is returned, even if empty. It names the element in errors.
        /// </summary>
        public string GetEffectiveValue()
        {
            if (useSchemaDefault && label.Length > 0)
            {
                return label;
            }
            return this.id;
        }

        /// <summary>
        /// Clears nothing and only picks a name. Under useSchemaDefault it returns the schema's
        /// value. Otherwise it returns id unless StringUtil2.TQ(id) is true, in which case it
        /// returns label.
        /// </summary>
        public string ClearChildren()
        {
            if (useSchemaDefault && GetSchema() != null)
            {
                return GetSchema().GetValue();
            }
            if (!StringUtil2.TQ(this.id))
            {
                return this.id;
            }
            return label;
        }

        public void SetRawValue(string d)
        {
            this.id = d;
        }

        /// <summary>
        /// Applies the flag to every child recursively, so a composite and its components switch
        /// together.
        /// </summary>
        public void SetUseSchemaDefault(bool d)
        {
            useSchemaDefault = d;
            for (int j = 0; j < this.GetSize(); j++)
            {
                GetChild(j).SetUseSchemaDefault(useSchemaDefault);
            }
        }

        public string GetValue()
        {
            return this.value;
        }

        public void SetValue(string d)
        {
            this.value = d;
            if (this.value == null)
            {
                this.value = "";
            }
        }

        /// <summary>
        /// Indexes at or past the child count throw the exception built by EdiHelper.b. Negative
        /// indexes reach the list indexer, which throws ArgumentOutOfRangeException.
        /// </summary>
        public string GetChildValue(int d)
        {
            if (d >= this.GetSize())
            {
                throw EdiHelper.b(GetEffectiveValue(), d);
            }
            return GetChild(d).GetValue();
        }

        /// <summary>
        /// Valid indexes run up to the schema's child count minus one, or up to 999999998 without a
        /// schema. Missing children up to the index are created on demand.
        /// </summary>
        public void SetChildValue(int d, string j)
        {
            if (d < 0 || d >= this.GetMaxChildCount())
            {
                throw EdiHelper.b(GetEffectiveValue(), d);
            }
            GetOrCreateChild(d).SetValue(j);
        }

        public ElementRuleBase GetSchema()
        {
            return schema;
        }

        /// <summary>
        /// Unlike SetSchema, this keeps value and children and only refreshes id and label. For a
        /// composite, it attaches the group's rule at each index to the existing child at that
        /// index.
        /// </summary>
        public void AttachSchema(ElementRuleBase d)
        {
            schema = d;
            if (schema != null)
            {
                this.id = schema.GetValue();
                label = schema.GetLabel();
                if (schema.IsLengthTwo())
                {
                    ComplexElementGroup j = (ComplexElementGroup) schema;
                    for (int k = 0; k < this.GetSize(); k++)
                    {
                        GetChild(k).AttachSchema(j.GetChildAt(k));
                    }
                }
            }
        }

        /// <summary>
        /// Without a schema, having any children is what makes an element composite.
        /// </summary>
        public bool IsComposite()
        {
            if (schema != null)
            {
                return schema.IsLengthTwo();
            }
            return this.GetSize() > 0;
        }

        public EdiElement GetChildOrNull(int d)
        {
            if (this.GetSize() <= d)
            {
                return null;
            }
            return GetChild(d);
        }

        public int GetChildCount()
        {
            return this.GetSize();
        }

        /// <summary>
        /// Walks back from the end, dropping each trailing child that is empty when this element or
        /// that child is optional. It stops at the first non-empty child, or at an empty child
        /// where both are required. Example: children A, B, "", "" with the last two optional gives
        /// 2.
        /// </summary>
        public int GetTrimmedCount()
        {
            int d;
            for (d = this.GetSize(); d > 0; d--)
            {
                EdiElement j = GetChild(d - 1);
                if (!j.IsEmpty() || (!this.IsOptional() && !j.IsOptional()))
                {
                    break;
                }
            }
            return d;
        }

        public bool IsOptional()
        {
            return schema == null || schema.IsOptional();
        }

        public bool IsEmpty()
        {
            return this.value == null || this.value.Length == 0;
        }

        /// <summary>
        /// The child receives the group's rule for the index it is about to take, so children must
        /// be added in order. A child that already has a rule, or a parent without one, is added
        /// unchanged. A simple parent rule with a rule-less child throws EdiException 1099.
        /// </summary>
        public void AddChildWithSchema(EdiElement d)
        {
            int j = this.GetSize();
            if (d.GetSchema() == null && schema != null)
            {
                if (schema.IsLengthTwo())
                {
                    ComplexElementGroup k = (ComplexElementGroup) schema;
                    d.AttachSchema(k.GetChildAt(j));
                }
                else
                {
                    string m = "Schema says component " + GetEffectiveValue() + " is simple, but document contains composites.";
                    throw new EdiException(1099, m);
                }
            }
            AddChild(d);
        }

        /// <summary>
        /// A simple element is written only if it is required or has a value. A composite writes
        /// all its children when j is true, otherwise GetTrimmedCount of them. The mark from
        /// d.GetDecimalMark() goes between each pair and not after the last, so children A and B
        /// give A, the mark, then B.
        /// </summary>
        public void WriteTo(Delimiters d, bool j, System.Text.StringBuilder k)
        {
            if (!IsComposite())
            {
                if (!this.IsOptional() || !IsEmpty())
                {
                    EdiWriterBase.b((SimpleDataElement) schema, GetValue(), d, k);
                }
            }
            else
            {
                for (int m = j ? GetChildCount() : GetTrimmedCount(), p = 0; p < m; p++)
                {
                    GetChild(p).WriteTo(d, j, k);
                    if (p < m - 1)
                    {
                        k.Append(d.GetDecimalMark());
                    }
                }
            }
        }

        /// <summary>
        /// j is this element's position within segment d and is passed on with the check.
        /// </summary>
        public void Emit(EdiSegment d, int j, ErrorReporter k)
        {
            if (IsComposite())
            {
                this.ValidateChildren(d, j, k);
            }
            else
            {
                EdiSegment.C(d, k, (SimpleDataElement) schema, GetValue(), j, 0);
            }
        }

        /// <summary>
        /// Composite children are cloned as well, so the copy does not share them with this
        /// element.
        /// </summary>
        public override object Clone()
        {
            // position is not copied and stays 0; the value is copied only for a simple element.
            EdiElement copy = new EdiElement();
            copy.schema = schema;
            copy.id = this.id;
            copy.label = label;
            copy.SetUseSchemaDefault(useSchemaDefault);
            if (IsComposite())
            {
                for (int i = 0; i < this.GetSize(); i++)
                {
                    copy.AddChildWithSchema((EdiElement) GetChild(i).Clone());
                }
            }
            else
            {
                copy.value = this.value;
            }
            return copy;
        }

        /// <summary>
        /// Returns the child at d, creating it if that slot is null or past the end. Past the end,
        /// an empty filler is added at each index in between, each with the group's rule for its
        /// index. Example: with one child, d = 3 adds fillers at 1 and 2 and the new child at 3.
        /// Without a schema, group is null and new elements get no rule.
        /// </summary>
        private EdiElement GetOrCreateChild(int d)
        {
            ComplexElementGroup group = (ComplexElementGroup) schema;
            int count = this.GetSize();
            EdiElement child = null;
            if (d < count)
            {
                child = GetChild(d);
            }
            if (child == null)
            {
                child = new EdiElement();
                ApplyChildSchema(child, group, d);
                if (d < count)
                {
                    ReplaceChild(child, d);
                }
                else
                {
                    for (int i = count; i < d; i++)
                    {
                        EdiElement filler = new EdiElement();
                        ApplyChildSchema(filler, group, i);
                        AddChild(filler);
                    }
                    AddChild(child);
                }
                child = GetChild(d);
            }
            return child;
        }

        /// <summary>
        /// A schema rule that is not a ComplexElementGroup fails at this cast.
        /// </summary>
        private int GetMaxChildCount()
        {
            if (schema == null)
            {
                return 999999999;
            }
            return ((ComplexElementGroup) schema).GetValue();
        }

        private void ApplyChildSchema(EdiElement d, ComplexElementGroup j, int k)
        {
            if (j != null)
            {
                d.SetSchema(j.GetChildAt(k));
            }
        }

        /// <summary>
        /// Forwards to the reporter with the segment's S() and C() values and the fixed arguments
        /// "000" and "8".
        /// </summary>
        private void ReportError(ErrorReporter d, int j, string k, EdiSegment m, string p, int s, int t, int u)
        {
            d.WriteSegmentChecked(j, k, m.S(), m.C(), "000", "8", p, s, t, u);
        }

        /// <summary>
        /// Returns without checking when there is no reporter, or when the element is optional and
        /// has no children or an empty first child. Otherwise each child is checked at its 1-based
        /// position. If the group expects more children than are present, only the first absent one
        /// is examined, and error 13 is reported when it is required. Example: a group of 4 with 2
        /// children checks only the member at index 2.
        /// </summary>
        private void ValidateChildren(EdiSegment d, int j, ErrorReporter k)
        {
            if (k == null)
            {
                return;
            }
            if (this.IsOptional() && (this.GetSize() <= 0 || GetChild(0).IsEmpty()))
            {
                return;
            }
            for (int i = 0; i < this.GetSize(); i++)
            {
                GetChild(i).Emit(d, i + 1, k);
            }
            if (schema != null)
            {
                ComplexElementGroup group = (ComplexElementGroup) schema;
                if (group.GetValue() > this.GetSize())
                {
                    ElementRuleBase missing = group.GetChildAt(this.GetSize());
                    if (!missing.IsOptional())
                    {
                        string m = "Sub component " + missing.GetValue() + " is required, but it's missing.";
                        ReportError(k, 13, m, d, "1", j, d.R(j), d.E(j));
                    }
                }
            }
        }
    }
}

/*
 * Base for element rules holding a value, label, pattern, usage and occurrence, with subclasses
 * supplying the length bounds. Usage and occurrence start at 1, and Reset returns every field to
 * its constructed state.
 */
using System;

namespace DataAccess
{
    internal abstract class ElementRuleBase : BaseCommand
    {
        private string value = "";

        private string label = "";

        private int usage;

        private string pattern = "";

        private int occurrence;

        public ElementRuleBase()
        {
            this.usage = 1;
            occurrence = 1;
        }

        public virtual void Reset()
        {
            this.usage = 1;
            occurrence = 1;
            this.pattern = "";
            value = "";
            this.label = "";
        }

        public int GetOccurrence()
        {
            return occurrence;
        }

        public void SetOccurrence(int newOccurrence)
        {
            occurrence = newOccurrence;
        }

        public int GetUsage()
        {
            return this.usage;
        }

        public void SetUsage(int newUsage)
        {
            this.usage = newUsage;
        }

        public string GetValue()
        {
            return value;
        }

        public void SetValue(string newValue)
        {
            value = newValue;
        }

        public string GetLabel()
        {
            return this.label;
        }

        public void SetLabel(string newLabel)
        {
            this.label = newLabel;
        }

        public string GetPattern()
        {
            return this.pattern;
        }

        public void SetPattern(string newPattern)
        {
            this.pattern = newPattern;
        }

        /// <summary>
        /// A usage of 0 or less means optional, so the default of 1 makes a new rule required.
        /// </summary>
        public bool IsOptional()
        {
            return GetUsage() <= 0;
        }

        /// <summary>
        /// Compares the five own fields, the strings by ordinal Equals. Length bounds and base
        /// state are ignored. other is dereferenced, so it must not be null.
        /// </summary>
        public virtual bool IsEquivalentTo(ElementRuleBase other)
        {
            return value.Equals(other.value) && this.label.Equals(other.label) && this.usage == other.usage && occurrence == other.occurrence && this.pattern.Equals(other.pattern);
        }

        public bool IsLengthTwo()
        {
            return GetMinLength() == 2;
        }

        public virtual EdiDocumentNode GetValueSource()
        {
            return null;
        }

        public abstract int GetMinLength();

        public abstract int GetMaxLength();

        /// <summary>
        /// Base state is copied first, then all five own fields, with usage and occurrence read
        /// through other's getters.
        /// </summary>
        public virtual void CopyFrom(ElementRuleBase other)
        {
            base.CopyFrom(other);
            value = other.value;
            this.label = other.label;
            this.pattern = other.pattern;
            this.usage = other.GetUsage();
            occurrence = other.GetOccurrence();
        }
    }
}

/*
 * Holds one parameter: a key, a current value, a default value, a link, a description and a detail
 * as settable strings, plus a collection of types and a dictionary of possible values that callers
 * edit in place. Clone copies every field into a new instance, so the clone shares its source's
 * collection and dictionary objects. Equality, hashing and ToString walk the same members in the
 * same order. Because the two collections compare by reference, two instances can be equal only
 * when one was cloned from the other, directly or through a chain of clones.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using System.Runtime.CompilerServices;

namespace MyKernel.BI.Helper.ParamsCDATA
{
    public sealed class ParamCDATA: IEquatable<ParamCDATA>
    {
    	/// <summary>
    	/// Readonly and assigned only in the constructors, so an instance keeps the same collection
    	/// object for its whole lifetime; callers change its contents through Types.
    	/// </summary>
    	private readonly ICollection<EnumTypeParamCDATA> types;
    	private EnumClesParamsCDATA cle;
    	private String valeur;
    	private readonly IDictionary<EnumValeursParamsCDATA, ValeurParamCDATA> valeursPossibles;
    	private String valeurParDefaut;
    	private String urlLienCDATA;
    	private String description;
    	private String detail;

        /// <summary>
        /// Shallow copy used by Clone: the key and strings are copied, but types and
        /// valeursPossibles are the same objects, so adding to the clone's Types also changes the
        /// source's.
        /// </summary>
        private ParamCDATA(ParamCDATA that)
        {
            this.types = that.types;
            this.cle = that.cle;
            this.valeur = that.valeur;
            this.valeursPossibles = that.valeursPossibles;
            this.valeurParDefaut = that.valeurParDefaut;
            this.urlLienCDATA = that.urlLienCDATA;
            this.description = that.description;
            this.detail = that.detail;
        }
        /// <summary>
        /// Starts with an empty Collection and Dictionary, every string null and Cle at its enum
        /// default.
        /// </summary>
        public ParamCDATA()
        {
        	this.types = new Collection<EnumTypeParamCDATA>();
            this.valeursPossibles = new Dictionary<EnumValeursParamsCDATA, ValeurParamCDATA>();
        }

        /// <summary>
        /// Always typeof(ParamCDATA); since the class is sealed, the type check in Equals always
        /// holds and the hash gets a constant seed.
        /// </summary>
        private Type Type => typeof(ParamCDATA);
        public ICollection<EnumTypeParamCDATA> Types => types;
        public EnumClesParamsCDATA Cle
        {
            get => cle;
            set => cle = value;
        }
        public String Valeur
        {
            get => valeur;
            set => valeur = value;
        }
        public IDictionary<EnumValeursParamsCDATA, ValeurParamCDATA> ValeursPossibles => valeursPossibles;
        public String ValeurParDefaut
        {
            get => valeurParDefaut;
            set => valeurParDefaut = value;
        }
        public String UrlLienCDATA
        {
            get => urlLienCDATA;
            set => urlLienCDATA = value;
        }
        public String Description
        {
            get => description;
            set => description = value;
        }
        public String Detail
        {
            get => detail;
            set => detail = value;
        }

        public override String ToString()
        {
        	// Produces text of the form ParamCDATA { Types = ..., Cle = ..., ..., Detail = ... };
        	// PrintMembers always returns true, so the space before the closing brace is always
        	// added.
        	var stringBuilder = new StringBuilder(nameof(ParamCDATA));
            stringBuilder.Append(" {");
            if (PrintMembers(stringBuilder))
                stringBuilder.Append(' ');
            stringBuilder.Append('}');
            return stringBuilder.ToString();
        }

        private Boolean PrintMembers(StringBuilder builder)
        {
            // Throws InsufficientExecutionStackException when the stack is nearly exhausted,
            // rather than overflowing it.
            RuntimeHelpers.EnsureSufficientExecutionStack();
            builder.Append("Types");
            builder.Append(" = ");
            // The collection goes through its ToString, which for Collection and Dictionary gives
            // the type name, not the items; the null strings below append nothing, so a null
            // Valeur prints as "Valeur = ,".
            builder.Append(Types);
            builder.Append(", ");
            builder.Append("Cle");
            builder.Append(" = ");
            builder.Append(Cle.ToString());
            builder.Append(", ");
            builder.Append("Valeur");
            builder.Append(" = ");
            builder.Append(Valeur);
            builder.Append(", ");
            builder.Append("ValeursPossibles");
            builder.Append(" = ");
            builder.Append(ValeursPossibles);
            builder.Append(", ");
            builder.Append("ValeurParDefaut");
            builder.Append(" = ");
            builder.Append(ValeurParDefaut);
            builder.Append(", ");
            builder.Append("UrlLienCDATA");
            builder.Append(" = ");
            builder.Append(UrlLienCDATA);
            builder.Append(", ");
            builder.Append("Description");
            builder.Append(" = ");
            builder.Append(Description);
            builder.Append(", ");
            builder.Append("Detail");
            builder.Append(" = ");
            builder.Append(Detail);
            return true;
        }

        public static Boolean operator !=(ParamCDATA? left, ParamCDATA? right)
        {
            return !(left == right);
        }
        
        public static Boolean operator ==(ParamCDATA? left, ParamCDATA? right)
        {
            // Both null gives true via ReferenceEquals; a null left with a non-null right gives
            // false; otherwise the typed Equals decides.
            return ReferenceEquals(left, right) || left is not null && left.Equals(right);
        }

        public override int GetHashCode()
        {
            // Folds the member hashes in Equals' order, multiplying the running value by
            // -1521134295 before each addition; the collections add reference-based hashes.
            // Because most inputs are settable, an instance stored in a hash set or used as a
            // dictionary key is found only while those properties keep the values they had when it
            // was added.
            return (((((((EqualityComparer<Type>.Default.GetHashCode(Type) * -1521134295 + EqualityComparer<ICollection<EnumTypeParamCDATA>>.Default.GetHashCode(Types)) * -1521134295 + EqualityComparer<EnumClesParamsCDATA>.Default.GetHashCode(Cle)) * -1521134295 + EqualityComparer<String?>.Default.GetHashCode(Valeur)) * -1521134295 + EqualityComparer<IDictionary<EnumValeursParamsCDATA, ValeurParamCDATA>>.Default.GetHashCode(ValeursPossibles)) * -1521134295 + EqualityComparer<String?>.Default.GetHashCode(ValeurParDefaut)) * -1521134295 + EqualityComparer<String?>.Default.GetHashCode(UrlLienCDATA)) * -1521134295 + EqualityComparer<String?>.Default.GetHashCode(Description)) * -1521134295 + EqualityComparer<String?>.Default.GetHashCode(Detail);
        }

        public override Boolean Equals(Object obj)
        {
            // A non-ParamCDATA object or null becomes null through the cast and compares unequal.
            return Equals(obj as ParamCDATA);
        }
        
        public Boolean Equals(ParamCDATA? other)
        {
            // Strings compare by ordinal content, Cle by value, and Types and ValeursPossibles by
            // reference, since Collection and Dictionary do not override Equals.
            return ReferenceEquals(this, other) || other is not null && Type == other.Type && EqualityComparer<ICollection<EnumTypeParamCDATA>>.Default.Equals(Types, other.Types) && EqualityComparer<EnumClesParamsCDATA>.Default.Equals(Cle, other.Cle) && EqualityComparer<String?>.Default.Equals(Valeur, other.Valeur) && EqualityComparer<IDictionary<EnumValeursParamsCDATA, ValeurParamCDATA>>.Default.Equals(ValeursPossibles, other.ValeursPossibles) && EqualityComparer<String?>.Default.Equals(ValeurParDefaut, other.ValeurParDefaut) && EqualityComparer<String?>.Default.Equals(UrlLienCDATA, other.UrlLienCDATA) && EqualityComparer<String?>.Default.Equals(Description, other.Description) && EqualityComparer<String?>.Default.Equals(Detail, other.Detail);
        }

        public ParamCDATA Clone()
        {
            return new ParamCDATA(this);
        }
    }
}

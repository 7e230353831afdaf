/*
 * Holds one cell style made of nullable attributes (font, colors, bold, italic, underline,
 * strikeout, size, six border thicknesses, wrap, angle and alignments), where null means the
 * attribute is not set. Charger resets every attribute, reads each one from a GroupePersistantDico
 * by its primary key or an alternate Gray key, converts Gray text through the private converters,
 * and ends with a post-load step. Enregistrer writes back only the set attributes, under the
 * primary keys. Equals compares every style attribute, and GetHashCode caches a hash over a subset
 * of them that the matching setters clear. CreerDiffAvec builds a new Format holding only what
 * another format sets differently, and Copy and CreerInstance support duplication.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MyBuilder.BI.BI.Interface;
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyKernel.BI.Attribut;
using GalroVik.FW.Diagnostics;
using MyTableur.FW.FW.MyEnum;
using System.Diagnostics;
using MyPersistance.FW.Persistance.Interface;
using System.Drawing;
using MyTableur.FW.FW.Interface;

namespace MyBuilder.BI.BI.Classe
{
    [ClasseAutomatizedAttribute( Cle = "Format", HasPostCharger = true)]
	[DebuggerDisplay( "Tag = {Tag}" )]
    public partial class Format: IReadOnlyFormat, IReadOnlyFormatPodium, IEquatable<Format>, IFormatPodium, IEnregistrable, ICopyable
	{
		/// <summary>
		/// Created once in the constructor with this instance; being readonly, it cannot be
		/// replaced afterwards.
		/// </summary>
		private readonly EspionGC espionGC;
		/// <summary>
		/// Shown by the debugger display attribute; Tag and the two drillable flags below take no
		/// part in Equals, GetHashCode, Copy, Charger or Enregistrer, so Copy does not carry them
		/// over and a save and load does not restore them.
		/// </summary>
		public string Tag { get; set; }
		public bool IsDrillable { get; set; }
		public bool IsSecondaryDrillable { get; set; }

		/// <summary>
		/// Initialiser runs first so every style attribute starts null; Initialiser does not touch
		/// IdentifiantPourExecution, so each new instance gets its own GUID string here until Copy
		/// or Charger overwrites it.
		/// </summary>
		public Format()
		{
			this.Initialiser();
			this.espionGC = EspionGC.Creer(this, false);
			this.IdentifiantPourExecution = Guid.NewGuid().ToString();
		}

		/// <summary>
		/// Treats two nulls as equal and one null as different; when both are set it compares only
		/// the alpha, red, green and blue channels, so a named color and one built from the same
		/// ARGB values count as equal, unlike Color's own equality. Example: Color.Red against
		/// Color.FromArgb(255, 255, 0, 0) returns true here.
		/// </summary>
		private static bool CompareNullableColor(Color? x, Color? y)
		{
			if (x.HasValue && y.HasValue)
			{
				Color vx = x.Value;
				Color vy = y.Value;

				if (vx.A != vy.A) return false;
				if (vx.R != vy.R) return false;
				if (vx.G != vy.G) return false;
				if (vx.B != vy.B) return false;
			}
			else
			{
				// Reached when at least one side is null: both null falls through to true, exactly
				// one set returns false.
				if (x.HasValue || y.HasValue) return false;
			}

			return true;
		}

		/// <summary>
		/// Same rule as CompareNullableColor written as nested checks, used by Equals: set against
		/// set compares channels, set against null is false, null against null is true.
		/// </summary>
		private static bool AreColorEqual(Color? value, Color? other)
		{
			if (value.HasValue)
			{
				Color vv = value.Value;
				if (other.HasValue)
				{
					Color ov = other.Value;
					return vv.A == ov.A && vv.R == ov.R && vv.G == ov.G && vv.B == ov.B;
				}

				return false;
			}

			return !other.HasValue;
		}

		/// <summary>
		/// Returns a new Format holding only the attributes that otherFormat sets and that differ
		/// from formatBase; attributes otherFormat leaves null stay null even when formatBase sets
		/// them. With a null argument it returns a format with every attribute null. Example: base
		/// Size 10 and Bold true, other Size 12, Bold true and Italic null, gives a result with
		/// Size 12 and everything else null.
		/// </summary>
		internal static Format CreerDiffAvec(Format formatBase, Format otherFormat)
		{
			// The constructor clears every attribute and gives the result its own new identifier,
			// not one taken from either input.
			var result = new Format();

			if (formatBase == null || otherFormat == null)
				return result;

			// Font names are compared ignoring case here while Equals compares them
			// case-sensitively, so "Arial" against "ARIAL" puts no font in the diff even though
			// the two formats are not Equal.
			if (string.IsNullOrEmpty(otherFormat.FontName) == false
				&& (string.Equals(formatBase.FontName, otherFormat.FontName, StringComparison.OrdinalIgnoreCase) == false)
				)
				result.FontName = otherFormat.FontName;

			// Colors go through CompareNullableColor, so only a difference in the ARGB channels
			// counts.
			if (otherFormat.BackColor.HasValue && !CompareNullableColor(formatBase.BackColor, otherFormat.BackColor))
				result.BackColor = otherFormat.BackColor;
		
			if (otherFormat.ForeColor.HasValue && !CompareNullableColor(formatBase.ForeColor, otherFormat.ForeColor))
				result.ForeColor = otherFormat.ForeColor;

			// Lifted nullable comparison: a null base value against a set value counts as a
			// difference, so base null and other false puts false in the result.
			if (otherFormat.IsItalic.HasValue && formatBase.IsItalic != otherFormat.IsItalic)
				result.IsItalic = otherFormat.IsItalic;

			if (otherFormat.IsSouligne.HasValue && formatBase.IsSouligne != otherFormat.IsSouligne)
				result.IsSouligne = otherFormat.IsSouligne;

			if (otherFormat.IsGras.HasValue && formatBase.IsGras != otherFormat.IsGras)
				result.IsGras = otherFormat.IsGras;

			if (otherFormat.Size.HasValue && formatBase.Size!= otherFormat.Size)
				result.Size = otherFormat.Size;

			if (otherFormat.BorderColor.HasValue && !CompareNullableColor(formatBase.BorderColor, otherFormat.BorderColor))
				result.BorderColor = otherFormat.BorderColor;

			if (otherFormat.TotalColor.HasValue && !CompareNullableColor(formatBase.TotalColor, otherFormat.TotalColor))
				result.TotalColor = otherFormat.TotalColor;

			if (otherFormat.PositiveColor.HasValue && !CompareNullableColor(formatBase.PositiveColor, otherFormat.PositiveColor))
				result.PositiveColor = otherFormat.PositiveColor;

			if (otherFormat.NegativeColor.HasValue && !CompareNullableColor(formatBase.NegativeColor, otherFormat.NegativeColor))
				result.NegativeColor = otherFormat.NegativeColor;

			// Border thicknesses, wrap, angle and alignments follow the same pattern: taken only
			// when set in otherFormat and unequal to the base value.
			if (otherFormat.BordH.HasValue && formatBase.BordH != otherFormat.BordH)
				result.BordH = otherFormat.BordH;

			if (otherFormat.BordB.HasValue && formatBase.BordB != otherFormat.BordB)
				result.BordB = otherFormat.BordB;

			if (otherFormat.BordG.HasValue && formatBase.BordG != otherFormat.BordG)
				result.BordG = otherFormat.BordG;

			if (otherFormat.BordD.HasValue && formatBase.BordD != otherFormat.BordD)
				result.BordD = otherFormat.BordD;

			if (otherFormat.BordIV.HasValue && formatBase.BordIV != otherFormat.BordIV)
				result.BordIV = otherFormat.BordIV;

			if (otherFormat.BordIH.HasValue && formatBase.BordIH != otherFormat.BordIH)
				result.BordIH = otherFormat.BordIH;

			if (otherFormat.RenvoiL.HasValue && formatBase.RenvoiL != otherFormat.RenvoiL)
				result.RenvoiL = otherFormat.RenvoiL;

			if (otherFormat.Degre.HasValue && formatBase.Degre != otherFormat.Degre)
				result.Degre = otherFormat.Degre;

			if (otherFormat.Horz.HasValue && formatBase.Horz!= otherFormat.Horz)
				result.Horz = otherFormat.Horz;

			if (otherFormat.Vert.HasValue && formatBase.Vert!= otherFormat.Vert)
				result.Vert = otherFormat.Vert;

			if (otherFormat.IsBarre.HasValue && formatBase.IsBarre != otherFormat.IsBarre)
				result.IsBarre = otherFormat.IsBarre;

			return result;
		}

#region core
#region FontName
            /// <summary>
            /// The save condition here matches the empty check in Enregistrer; this key and Gray
            /// key must stay in step with the pair Charger reads.
            /// </summary>
            [ProprieteAutomatized(Cle = "FontName", CleGray = "PNom", ValeurParDefaut = null, ConditionEnregistrer = "!String.IsNullOrEmpty(FontName)")]
            public string FontName
            {
                get { return this._FontName; }
                set 
            { 
            this._FontName = value;
            // Clears the cached hash because FontName is one of the values GetHashCode combines;
            // the BackColor, ForeColor, IsItalic, IsGras, IsBarre and Size setters do the same for
            // the same reason.
            this._HashCode = null;
            }
            }
#endregion
#region BackColor
            [ProprieteAutomatized(Cle = "BackColor", CleGray = "Fond", NomFonctionConvertionGrayPink = "ConvertisseurGrayHelper.ConvertColorNullableGrey", ValeurParDefaut = null)]
            public System.Nullable<System.Drawing.Color> BackColor
            {
                get { return this._BackColor; }
                set 
            { 
            this._BackColor = value;
            this._HashCode = null;
            }
            }
#endregion
#region ForeColor
            [ProprieteAutomatized(Cle = "ForeColor", CleGray = "PCouleur", NomFonctionConvertionGrayPink = "ConvertisseurGrayHelper.ConvertColorNullableGrey", ValeurParDefaut = null)]
            public System.Nullable<System.Drawing.Color> ForeColor
            {
                get { return this._ForeColor; }
                set 
            { 
            this._ForeColor = value;
            this._HashCode = null;
            }
            }
#endregion
#region BorderColor
            [ProprieteAutomatized(Cle = "BorderColor", CleGray = "ColorBord", NomFonctionConvertionGrayPink = "ConvertisseurGrayHelper.ConvertColorNullableGrey", ValeurParDefaut = null)]
            public System.Nullable<System.Drawing.Color> BorderColor
            {
                get { return this._BorderColor; }
                // No hash reset here because BorderColor is not part of GetHashCode; the same
                // holds for every other setter that only assigns.
                set { this._BorderColor = value; }
            }
#endregion
#region TotalColor
            [ProprieteAutomatized(Cle = "TotalColor", ValeurParDefaut = null)]
            public System.Nullable<System.Drawing.Color> TotalColor
            {
                get { return this._TotalColor; }
                set { this._TotalColor = value; }
            }
#endregion
#region PositiveColor
            [ProprieteAutomatized(Cle = "PositiveColor", ValeurParDefaut = null)]
            public System.Nullable<System.Drawing.Color> PositiveColor
            {
                get { return this._PositiveColor; }
                set { this._PositiveColor = value; }
            }
#endregion
#region NegativeColor
            [ProprieteAutomatized(Cle = "NegativeColor", ValeurParDefaut = null)]
            public System.Nullable<System.Drawing.Color> NegativeColor
            {
                get { return this._NegativeColor; }
                set { this._NegativeColor = value; }
            }
#endregion
#region IsItalic
            [ProprieteAutomatized(Cle = "IsItalic", CleGray = "PItalic", ValeurParDefaut = null)]
            public System.Nullable<bool> IsItalic
            {
                get { return this._IsItalic; }
                set
            {
                this._IsItalic = value;
                this._HashCode = null;
            }
            }
#endregion
#region IsSouligne
            /// <summary>
            /// The stored key is IsSubRow and the Gray key PUnderline; Charger and Enregistrer use
            /// these same names for IsSouligne.
            /// </summary>
            [ProprieteAutomatized(Cle = "IsSubRow", CleGray = "PUnderline", ValeurParDefaut = null)]
            public System.Nullable<bool> IsSouligne
            {
                get { return this._IsSouligne; }
                set { this._IsSouligne = value; }
            }
#endregion
#region IsGras
            [ProprieteAutomatized(Cle = "Bold", CleGray = "PBold", ValeurParDefaut = null)]
            public System.Nullable<bool> IsGras
            {
                get { return this._IsGras; }
                set
            {
                this._IsGras = value;
                this._HashCode = null;
            }
            }
#endregion
#region IsBarre
            [ProprieteAutomatized(Cle = "IsStrikeOut", CleGray = "PStrikeOut", ValeurParDefaut = null)]
            public System.Nullable<bool> IsBarre
            {
                get { return this._IsBarre; }
                set
            {
                this._IsBarre = value;
                this._HashCode = null;
            }
            }
#endregion
#region Size
            [ProprieteAutomatized(Cle = "Size", CleGray = "PTaille", ValeurParDefaut = null)]
            public System.Nullable<int> Size
            {
                get { return this._Size; }
                set
            {
                this._Size = value;
                this._HashCode = null;
            }
            }
#endregion
#region BordH
            /// <summary>
            /// Parses Gray border text: a leading eeb prefix, matched ignoring case, is cut off and
            /// the rest parsed, falling back to the full text. Any result other than None becomes
            /// Ligne, so Gray data only yields no border or a plain line, whatever thickness it
            /// named. If neither parse succeeds, TryParse leaves the enum's default value, which
            /// then goes through the same None check.
            /// </summary>
            private static System.Nullable<EnumEpaisseurBordure> ConvertEnumEpaisseurBordureGrey(string value)
            {
                string cleseul = value;
                if (value.StartsWith("eeb", System.StringComparison.OrdinalIgnoreCase))
                    cleseul = value.Substring(3);
                EnumEpaisseurBordure result;
                if (!Enum.TryParse(cleseul, out result))
                    Enum.TryParse(value, out result);
                if (result != EnumEpaisseurBordure.None)
                    result = EnumEpaisseurBordure.Ligne;
                return result;
            }

            /// <summary>
            /// Charger reads this edge with the same BorderHeight and BordH pair and the converter
            /// named here; Enregistrer writes only BorderHeight.
            /// </summary>
            [ProprieteAutomatized(Cle = "BorderHeight", CleGray = "BordH", NomFonctionConvertionGrayPink = "ConvertEnumEpaisseurBordureGrey", ValeurParDefaut = null)]
            public System.Nullable<EnumEpaisseurBordure> BordH
            {
                get { return this._BordH; }
                set { this._BordH = value; }
            }
#endregion
#region BordB
            [ProprieteAutomatized(Cle = "BorderB", CleGray = "BordB", NomFonctionConvertionGrayPink = "ConvertEnumEpaisseurBordureGrey", ValeurParDefaut = null)]
            public System.Nullable<EnumEpaisseurBordure> BordB
            {
                get { return this._BordB; }
                set { this._BordB = value; }
            }
#endregion
#region BordG
            [ProprieteAutomatized(Cle = "BorderG", CleGray = "BordG", NomFonctionConvertionGrayPink = "ConvertEnumEpaisseurBordureGrey", ValeurParDefaut = null)]
            public System.Nullable<EnumEpaisseurBordure> BordG
            {
                get { return this._BordG; }
                set { this._BordG = value; }
            }
#endregion
#region BordD
            [ProprieteAutomatized(Cle = "BorderD", CleGray = "BordD", NomFonctionConvertionGrayPink = "ConvertEnumEpaisseurBordureGrey", ValeurParDefaut = null)]
            public System.Nullable<EnumEpaisseurBordure> BordD
            {
                get { return this._BordD; }
                set { this._BordD = value; }
            }
#endregion
#region BordIV
            [ProprieteAutomatized(Cle = "BorderDIV", CleGray = "BordIV", NomFonctionConvertionGrayPink = "ConvertEnumEpaisseurBordureGrey", ValeurParDefaut = null)]
            public System.Nullable<EnumEpaisseurBordure> BordIV
            {
                get { return this._BordIV; }
                set { this._BordIV = value; }
            }
#endregion
#region BordIH
            [ProprieteAutomatized(Cle = "BorderDIH", CleGray = "BordIH", NomFonctionConvertionGrayPink = "ConvertEnumEpaisseurBordureGrey", ValeurParDefaut = null)]
            public System.Nullable<EnumEpaisseurBordure> BordIH
            {
                get { return this._BordIH; }
                set { this._BordIH = value; }
            }
#endregion
#region RenvoiL
            [ProprieteAutomatized(Cle = "ReturnL", CleGray = "RenvoiL", ValeurParDefaut = null)]
            public System.Nullable<bool> RenvoiL
            {
                get { return this._RenvoiL; }
                set { this._RenvoiL = value; }
            }
#endregion
        /// <summary>
        /// Strips one leading lowercase o, a case-sensitive check unlike the prefix tests of the
        /// other converters, then parses, falling back to the full text; if both fail the enum's
        /// default value is returned rather than null. Only ChargerPostProgrammerInner uses it, for
        /// the Orientation entry.
        /// </summary>
        private static System.Nullable<EnumOrientation> ConvertEnumOrientationGrey(string value)
        {
            string cleseul = value;
            if ((value.Length > 0) && (value[0] == 'o'))
                cleseul = value.Substring(1);
            EnumOrientation result;
            if (!Enum.TryParse(cleseul, out result))
                Enum.TryParse(value, out result);
            return result;
        }
#region Degre
            /// <summary>
            /// Rotation in degrees; ChargerPostProgrammerInner may overwrite a loaded value with 90
            /// when a Gray Orientation entry reads Vertical.
            /// </summary>
            [ProprieteAutomatized(Cle = "Degree", CleGray = "Degre", ValeurParDefaut = null)]
            public System.Nullable<int> Degre
            {
                get { return this._Degre; }
                set { this._Degre = value; }
            }
#endregion
        /// <summary>
        /// Same pattern as the border converter without the None mapping: text starting with eah,
        /// ignoring case, is shortened before parsing, with the full text as fallback and the
        /// enum's default value if neither parses.
        /// </summary>
        private static System.Nullable<EnumAlignementHorizontal> ConvertEnumAlignementHorizontalGrey(string value)
        {
            string cleseul = value;
            if (value.StartsWith("eah", System.StringComparison.OrdinalIgnoreCase))
                cleseul = value.Substring(2);
            EnumAlignementHorizontal result;
            if (!Enum.TryParse(cleseul, out result))
                Enum.TryParse(value, out result);
            return result;
        }
#region Horz
            [ProprieteAutomatized(Cle = "Horizontal", CleGray = "Horz", NomFonctionConvertionGrayPink = "ConvertEnumAlignementHorizontalGrey", ValeurParDefaut = null)]
            public System.Nullable<EnumAlignementHorizontal> Horz
            {
                get { return this._Horz; }
                set { this._Horz = value; }
            }
#endregion
        /// <summary>
        /// Counterpart of the horizontal converter for vertical alignment, keyed on the eav prefix.
        /// </summary>
        private static System.Nullable<EnumAlignementVertical> ConvertEnumAlignementVerticalGrey(string value)
        {
            string cleseul = value;
            if (value.StartsWith("eav", System.StringComparison.OrdinalIgnoreCase))
                cleseul = value.Substring(2);
            EnumAlignementVertical result;
            if (!Enum.TryParse(cleseul, out result))
                Enum.TryParse(value, out result);
            return result;
        }
#region Vert
            [ProprieteAutomatized(Cle = "Vertical", CleGray = "Vert", NomFonctionConvertionGrayPink = "ConvertEnumAlignementVerticalGrey", ValeurParDefaut = null)]
            public System.Nullable<EnumAlignementVertical> Vert
            {
                get { return this._Vert; }
                set { this._Vert = value; }
            }
#endregion
#region Backup
            /// <summary>
            /// Holds an opaque object that only the internal overload can set; Initialiser does not
            /// clear it and it is never compared, hashed, copied or persisted here.
            /// </summary>
            private object Backup()
            {
                return this._Backup;
            }

            internal void Backup(object value)
            {
                this._Backup = value;
            }
#endregion
            /// <summary>
            /// Compares every style attribute, FontName case-sensitively and colors by ARGB
            /// channels; nullable values match when both are null or both hold the same value. Tag,
            /// the drillable flags, IdentifiantPourExecution and the backup object are ignored, so
            /// two formats with different identifiers but the same style are Equal.
            /// </summary>
            public bool Equals(Format other)
            {
                bool result;
                if (object.ReferenceEquals(this, other))
                {
                    result = true;
                }
                else if (other == null)
                {
                    result = false;
                }
                else
                {
                    result = string.Equals(this.FontName, other.FontName) && Format.AreColorEqual(this.BackColor, other.BackColor) && Format.AreColorEqual(this.ForeColor, other.ForeColor) && Format.AreColorEqual(this.BorderColor, other.BorderColor) && Format.AreColorEqual(this.TotalColor, other.TotalColor) && Format.AreColorEqual(this.PositiveColor, other.PositiveColor) && Format.AreColorEqual(this.NegativeColor, other.NegativeColor) && this.IsItalic == other.IsItalic && this.IsSouligne == other.IsSouligne && this.IsGras == other.IsGras && this.Size == other.Size && this.BordH == other.BordH && this.BordB == other.BordB && this.BordG == other.BordG && this.BordD == other.BordD && this.BordIV == other.BordIV && this.BordIH == other.BordIH && this.RenvoiL == other.RenvoiL && this.Degre == other.Degre && this.Horz == other.Horz && this.Vert == other.Vert && this.IsBarre == other.IsBarre;
                }
                return result;
            }
            /// <summary>
            /// Combines only bold, back and fore color as ARGB integers, size, strikeout, italic
            /// and font name, a subset of what Equals compares, so formats that are Equal feed the
            /// same values to the helper. The result is cached in _HashCode and rebuilt only after
            /// a setter of one of these attributes clears it; changing such an attribute while the
            /// format sits in a hashed collection changes its hash there.
            /// </summary>
            public override int GetHashCode()
            {
                if (!this._HashCode.HasValue)
                {
                    this._HashCode = new System.Nullable<int>(MyCore.FW.Helper.HashCodeHelper.GetHashCode(new object[]
                    {
                this.IsGras,
                this.BackColor.HasValue ? (object)this.BackColor.Value.ToArgb() : null,
                this.ForeColor.HasValue ? (object)this.ForeColor.Value.ToArgb() : null,
                this.Size,
                this.IsBarre,
                this.IsItalic,
                this.FontName
                    }));
                }
                return this._HashCode.Value;
            }
            /// <summary>
            /// Anything that is not a Format, including null, is unequal; otherwise the typed
            /// Equals decides.
            /// </summary>
            public override bool Equals(object obj)
            {
                Format fMT = obj as Format;
                bool result;
                if (fMT != null)
                {
                    result = this.Equals(fMT);
                }
                else
                {
                    result = false;
                }
                return result;
            }
#endregion
        /// <summary>
        /// Saved only when Enregistrer runs with ExecutionTCPIP; IsInitialiser false matches
        /// Initialiser leaving it alone, so a load without an ID entry keeps the identifier already
        /// on the instance.
        /// </summary>
        [ProprieteAutomatized(Cle = "ID", ValeurParDefaut = null, ConditionEnregistrer = "args == EnumEnregistrerArgs.ExecutionTCPIP", IsChargerSiPropExiste = true, IsInitialiser = false)]
        public string IdentifiantPourExecution
        {
            get { return this._IdentifiantPourExecution; }
            set { this._IdentifiantPourExecution = value; }
        }
        /// <summary>
        /// Runs after every attribute has been read, so what it sets wins over those values. A
        /// BorderHomogenius entry read as false, with true as the default, clears all six border
        /// thicknesses and the border color, and the entry is removed once read. For Gray loads an
        /// Orientation entry equal to Vertical forces Degre to 90, replacing any Degree read
        /// earlier. It returns a new result to which nothing is added.
        /// </summary>
        private RetourAvecListErreur ChargerPostProgrammerInner(GroupePersistantDico groupe, bool isChargerDepuisGray)
        {
            if (groupe.Contains("BorderHomogenius"))
            {
                if (!groupe.GetProprieteAndRemove<bool>("BorderHomogenius", true))
                {
                    this.BordH = null;
                    this.BordB = null;
                    this.BordG = null;
                    this.BordD = null;
                    this.BordIV = null;
                    this.BordIH = null;
                    this.BorderColor = null;
                }
            }
            if (isChargerDepuisGray && groupe.Contains("Orientation"))
            {
                EnumOrientation? enumOrientation = groupe.GetProprieteAsNullableAndRemove<EnumOrientation>("Orientation", new Func<string, EnumOrientation?>(Format.ConvertEnumOrientationGrey));
                if (enumOrientation.HasValue && enumOrientation.Value == EnumOrientation.Vertical)
                {
                    this.Degre = new int?(90);
                }
            }
            return new RetourAvecListErreur();
        }
        /// <summary>
        /// Gives Copy a blank target: a new Format with every attribute null and its own
        /// identifier.
        /// </summary>
        public virtual ICopyable CreerInstance()
        {
            return new Format();
        }
        /// <summary>
        /// Initialiser runs first so any attribute missing from the group ends up null instead of
        /// keeping its previous value. Each read takes the primary key and, for most attributes, an
        /// alternate Gray key, removing the entry it consumed; Gray text for colors, borders and
        /// alignments goes through the named converters. The ID is read only when present, then the
        /// post step adjusts borders and angle, and its errors are merged only when it reports
        /// failure.
        /// </summary>
        public virtual RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            this.Initialiser();
            RetourAvecListErreur retourAvecListErreur = new RetourAvecListErreur();
            this.FontName = groupe.GetProprieteAndRemove<string>("FontName", "PNom", null, null);
            this.BackColor = groupe.GetProprieteAsNullableAndRemove<Color>("BackColor", "Fond", null, new Func<string, Color?>(ConvertisseurGrayHelper.ConvertColorNullableGrey));
            this.ForeColor = groupe.GetProprieteAsNullableAndRemove<Color>("ForeColor", "PCouleur", null, new Func<string, Color?>(ConvertisseurGrayHelper.ConvertColorNullableGrey));
            this.BorderColor = groupe.GetProprieteAsNullableAndRemove<Color>("BorderColor", "ColorBord", null, new Func<string, Color?>(ConvertisseurGrayHelper.ConvertColorNullableGrey));
            // Total, positive and negative colors have no Gray key or converter, so only their
            // primary keys are read.
            this.TotalColor = groupe.GetProprieteAsNullableAndRemove<Color>("TotalColor", null, null, null);
            this.PositiveColor = groupe.GetProprieteAsNullableAndRemove<Color>("PositiveColor", null, null, null);
            this.NegativeColor = groupe.GetProprieteAsNullableAndRemove<Color>("NegativeColor", null, null, null);
            this.IsItalic = groupe.GetProprieteAsNullableAndRemove<bool>("IsItalic", "PItalic", null, null);
            this.IsSouligne = groupe.GetProprieteAsNullableAndRemove<bool>("IsSubRow", "PUnderline", null, null);
            this.IsGras = groupe.GetProprieteAsNullableAndRemove<bool>("Bold", "PBold", null, null);
            this.IsBarre = groupe.GetProprieteAsNullableAndRemove<bool>("IsStrikeOut", "PStrikeOut", null, null);
            this.Size = groupe.GetProprieteAsNullableAndRemove<int>("Size", "PTaille", null, null);
            this.BordH = groupe.GetProprieteAsNullableAndRemove<EnumEpaisseurBordure>("BorderHeight", "BordH", null, new Func<string, EnumEpaisseurBordure?>(Format.ConvertEnumEpaisseurBordureGrey));
            this.BordB = groupe.GetProprieteAsNullableAndRemove<EnumEpaisseurBordure>("BorderB", "BordB", null, new Func<string, EnumEpaisseurBordure?>(Format.ConvertEnumEpaisseurBordureGrey));
            this.BordG = groupe.GetProprieteAsNullableAndRemove<EnumEpaisseurBordure>("BorderG", "BordG", null, new Func<string, EnumEpaisseurBordure?>(Format.ConvertEnumEpaisseurBordureGrey));
            this.BordD = groupe.GetProprieteAsNullableAndRemove<EnumEpaisseurBordure>("BorderD", "BordD", null, new Func<string, EnumEpaisseurBordure?>(Format.ConvertEnumEpaisseurBordureGrey));
            this.BordIV = groupe.GetProprieteAsNullableAndRemove<EnumEpaisseurBordure>("BorderDIV", "BordIV", null, new Func<string, EnumEpaisseurBordure?>(Format.ConvertEnumEpaisseurBordureGrey));
            this.BordIH = groupe.GetProprieteAsNullableAndRemove<EnumEpaisseurBordure>("BorderDIH", "BordIH", null, new Func<string, EnumEpaisseurBordure?>(Format.ConvertEnumEpaisseurBordureGrey));
            this.RenvoiL = groupe.GetProprieteAsNullableAndRemove<bool>("ReturnL", "RenvoiL", null, null);
            this.Degre = groupe.GetProprieteAsNullableAndRemove<int>("Degree", "Degre", null, null);
            this.Horz = groupe.GetProprieteAsNullableAndRemove<EnumAlignementHorizontal>("Horizontal", "Horz", null, new Func<string, EnumAlignementHorizontal?>(Format.ConvertEnumAlignementHorizontalGrey));
            this.Vert = groupe.GetProprieteAsNullableAndRemove<EnumAlignementVertical>("Vertical", "Vert", null, new Func<string, EnumAlignementVertical?>(Format.ConvertEnumAlignementVerticalGrey));
            // Guarded by Contains so a missing ID keeps the identifier from the constructor or
            // from an earlier load.
            if (groupe.Contains("ID"))
            {
                this.IdentifiantPourExecution = groupe.GetProprieteAndRemove<string>("ID", null, null);
            }
            RetourAvecListErreur retourAvecListErreur2 = this.ChargerPostProgrammerInner(groupe, isChargerDepuisGray);
            if (!retourAvecListErreur2.IsOperationReussie)
            {
                retourAvecListErreur.AddRange(retourAvecListErreur2);
            }
            return retourAvecListErreur;
        }
        /// <summary>
        /// Writes each attribute only when it is set, always under the primary key and never the
        /// Gray key, so a format loaded from Gray data is saved in the primary form. Null
        /// attributes write nothing, and Initialiser in Charger turns their absence back into null.
        /// BorderHomogenius and Orientation are never written; their effects already sit in the
        /// border and Degre values.
        /// </summary>
        public virtual void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            // An empty font name is skipped like a null one, so it reloads as null.
            if (!string.IsNullOrEmpty(this.FontName))
            {
                groupe.AjouterValeur<string>(this.FontName, "FontName", null);
            }
            if (this.BackColor.HasValue)
            {
                groupe.AjouterValeur<Color>(this.BackColor.Value, "BackColor");
            }
            if (this.ForeColor.HasValue)
            {
                groupe.AjouterValeur<Color>(this.ForeColor.Value, "ForeColor");
            }
            if (this.BorderColor.HasValue)
            {
                groupe.AjouterValeur<Color>(this.BorderColor.Value, "BorderColor");
            }
            if (this.TotalColor.HasValue)
            {
                groupe.AjouterValeur<Color>(this.TotalColor.Value, "TotalColor");
            }
            if (this.PositiveColor.HasValue)
            {
                groupe.AjouterValeur<Color>(this.PositiveColor.Value, "PositiveColor");
            }
            if (this.NegativeColor.HasValue)
            {
                groupe.AjouterValeur<Color>(this.NegativeColor.Value, "NegativeColor");
            }
            if (this.IsItalic.HasValue)
            {
                groupe.AjouterValeur<bool>(this.IsItalic.Value, "IsItalic");
            }
            if (this.IsSouligne.HasValue)
            {
                groupe.AjouterValeur<bool>(this.IsSouligne.Value, "IsSubRow");
            }
            if (this.IsGras.HasValue)
            {
                groupe.AjouterValeur<bool>(this.IsGras.Value, "Bold");
            }
            if (this.IsBarre.HasValue)
            {
                groupe.AjouterValeur<bool>(this.IsBarre.Value, "IsStrikeOut");
            }
            if (this.Size.HasValue)
            {
                groupe.AjouterValeur<int>(this.Size.Value, "Size");
            }
            if (this.BordH.HasValue)
            {
                groupe.AjouterValeur<EnumEpaisseurBordure>(this.BordH.Value, "BorderHeight");
            }
            if (this.BordB.HasValue)
            {
                groupe.AjouterValeur<EnumEpaisseurBordure>(this.BordB.Value, "BorderB");
            }
            if (this.BordG.HasValue)
            {
                groupe.AjouterValeur<EnumEpaisseurBordure>(this.BordG.Value, "BorderG");
            }
            if (this.BordD.HasValue)
            {
                groupe.AjouterValeur<EnumEpaisseurBordure>(this.BordD.Value, "BorderD");
            }
            if (this.BordIV.HasValue)
            {
                groupe.AjouterValeur<EnumEpaisseurBordure>(this.BordIV.Value, "BorderDIV");
            }
            if (this.BordIH.HasValue)
            {
                groupe.AjouterValeur<EnumEpaisseurBordure>(this.BordIH.Value, "BorderDIH");
            }
            if (this.RenvoiL.HasValue)
            {
                groupe.AjouterValeur<bool>(this.RenvoiL.Value, "ReturnL");
            }
            if (this.Degre.HasValue)
            {
                groupe.AjouterValeur<int>(this.Degre.Value, "Degree");
            }
            if (this.Horz.HasValue)
            {
                groupe.AjouterValeur<EnumAlignementHorizontal>(this.Horz.Value, "Horizontal");
            }
            if (this.Vert.HasValue)
            {
                groupe.AjouterValeur<EnumAlignementVertical>(this.Vert.Value, "Vertical");
            }
            // The identifier is saved only for ExecutionTCPIP, matching the save condition on
            // IdentifiantPourExecution.
            if (args == EnumEnregistrerArgs.ExecutionTCPIP)
            {
                groupe.AjouterValeur<string>(this.IdentifiantPourExecution, "ID", null);
            }
        }
        /// <summary>
        /// Overwrites every style attribute and the identifier from the source, so the copy shares
        /// the source's IdentifiantPourExecution; Tag, the drillable flags and the backup object
        /// keep their current values, and copyArgs is not read. A source that is not a Format
        /// raises InterneException naming both types.
        /// </summary>
        public virtual void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            Format format = elementACopier as Format;
            if (format == null)
            {
                throw new InterneException(string.Concat(new object[]
                {
                    "Impossible de copier le Premier procédé (",
                    elementACopier.GetType(),
                    ") dans un Premier procédé (",
                    base.GetType()
                }));
            }
            // Each assignment goes through its setter, so the cached hash is cleared where
            // GetHashCode depends on the value.
            this.FontName = format.FontName;
            this.BackColor = format.BackColor;
            this.ForeColor = format.ForeColor;
            this.BorderColor = format.BorderColor;
            this.TotalColor = format.TotalColor;
            this.PositiveColor = format.PositiveColor;
            this.NegativeColor = format.NegativeColor;
            this.IsItalic = format.IsItalic;
            this.IsSouligne = format.IsSouligne;
            this.IsGras = format.IsGras;
            this.IsBarre = format.IsBarre;
            this.Size = format.Size;
            this.BordH = format.BordH;
            this.BordB = format.BordB;
            this.BordG = format.BordG;
            this.BordD = format.BordD;
            this.BordIV = format.BordIV;
            this.BordIH = format.BordIH;
            this.RenvoiL = format.RenvoiL;
            this.Degre = format.Degre;
            this.Horz = format.Horz;
            this.Vert = format.Vert;
            this.IdentifiantPourExecution = format.IdentifiantPourExecution;
        }
        /// <summary>
        /// Resets every style attribute to null, meaning unset, and leaves
        /// IdentifiantPourExecution, Tag, the drillable flags and the backup object untouched. The
        /// setters clear the cached hash as a side effect. Called from the constructor and at the
        /// start of Charger.
        /// </summary>
        protected virtual void Initialiser()
        {
            this.FontName = null;
            this.BackColor = null;
            this.ForeColor = null;
            this.BorderColor = null;
            this.TotalColor = null;
            this.PositiveColor = null;
            this.NegativeColor = null;
            this.IsItalic = null;
            this.IsSouligne = null;
            this.IsGras = null;
            this.IsBarre = null;
            this.Size = null;
            this.BordH = null;
            this.BordB = null;
            this.BordG = null;
            this.BordD = null;
            this.BordIV = null;
            this.BordIH = null;
            this.RenvoiL = null;
            this.Degre = null;
            this.Horz = null;
            this.Vert = null;
        }

        /// <summary>
        /// Returns the constant FORMAT for every instance; being virtual, a derived type may return
        /// another key.
        /// </summary>
        public virtual string Cle
        {
            get
            {
                return "FORMAT";
            }
        }
        /// <summary>
        /// Backing fields for the style attributes: null in any of them means the attribute is
        /// unset, which Enregistrer skips and Equals matches only against another null.
        /// </summary>
        private string _FontName;
        private System.Nullable<Color> _BackColor;
        private System.Nullable<Color> _ForeColor;
        private System.Nullable<Color> _BorderColor;
        private System.Nullable<Color> _TotalColor;
        private System.Nullable<Color> _PositiveColor;
        private System.Nullable<Color> _NegativeColor;
        private System.Nullable<bool> _IsItalic;
        private System.Nullable<bool> _IsSouligne;
        private System.Nullable<bool> _IsGras;
        private System.Nullable<bool> _IsBarre;
        private System.Nullable<int> _Size;
        private System.Nullable<EnumEpaisseurBordure> _BordH;
        private System.Nullable<EnumEpaisseurBordure> _BordB;
        private System.Nullable<EnumEpaisseurBordure> _BordG;
        private System.Nullable<EnumEpaisseurBordure> _BordD;
        private System.Nullable<EnumEpaisseurBordure> _BordIV;
        private System.Nullable<EnumEpaisseurBordure> _BordIH;
        private System.Nullable<bool> _RenvoiL;
        private System.Nullable<int> _Degre;
        private System.Nullable<EnumAlignementHorizontal> _Horz;
        private System.Nullable<EnumAlignementVertical> _Vert;
        /// <summary>
        /// Opaque value reachable only through the two Backup overloads.
        /// </summary>
        private object _Backup;
        /// <summary>
        /// Cached result of GetHashCode; null means it is recomputed on the next call.
        /// </summary>
        private System.Nullable<int> _HashCode;
        private string _IdentifiantPourExecution;
    }
}

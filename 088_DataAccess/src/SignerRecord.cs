/*
 * Value record for one signer certificate entry, with equality over all seven fields.
 */
using System;

namespace DataAccess
{
	internal sealed class SignerRecord
	{
		public int Index;

		public string Alias;

		public string Thumbprint;

		public bool IsValid;

		public string Subject;

		public string Issuer;

		public string SerialNumber;

		public SignerRecord(int index, string alias, string thumbprint, bool isValid, string subject, string issuer, string serialNumber)
		{
			this.Index = index;
			this.Alias = alias;
			this.Thumbprint = thumbprint;
			this.IsValid = isValid;
			this.Subject = subject;
			this.Issuer = issuer;
			this.SerialNumber = serialNumber;
		}

		/// <summary>
		/// Formats as "&lt;Index&gt;: &lt;Subject&gt;(&lt;Issuer&gt;, s/n: &lt;SerialNumber&gt;,
		/// &lt;Thumbprint&gt;)", with no space before the parenthesis.
		/// </summary>
		public override string ToString()
		{
			return string.Concat(new object[]
			{
				this.Index,
				": ",
				this.Subject,
				"(",
				this.Issuer,
				", s/n: ",
				this.SerialNumber,
				", ",
				this.Thumbprint,
				")"
			});
		}

		/// <summary>
		/// Every field must match; string fields use ==, so two nulls count as equal.
		/// </summary>
		public override bool Equals(object obj)
		{
			SignerRecord other = obj as SignerRecord;
			return other != null && this.Index == other.Index && this.Alias == other.Alias && this.Thumbprint == other.Thumbprint && this.IsValid == other.IsValid && this.Subject == other.Subject && this.Issuer == other.Issuer && this.SerialNumber == other.SerialNumber;
		}

		/// <summary>
		/// XORs the hash codes of all seven fields, so every string field must be non-null or a
		/// NullReferenceException is thrown; records equal under Equals get equal hashes.
		/// </summary>
		public override int GetHashCode()
		{
			return this.Index.GetHashCode() ^ this.Alias.GetHashCode() ^ this.Thumbprint.GetHashCode() ^ this.IsValid.GetHashCode() ^ this.Subject.GetHashCode() ^ this.Issuer.GetHashCode() ^ this.SerialNumber.GetHashCode();
		}
	}
}

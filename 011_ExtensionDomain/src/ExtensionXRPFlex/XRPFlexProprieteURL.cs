/*
 * Holds the connection settings for one remote endpoint (a URL plus basic-auth credentials) as
 * immutable objects with value equality, and builds them only after validation. The factory copies
 * a URL string and the credentials' login and password into a flat DTO, runs the FluentValidation
 * validator on it, and returns either the validator's errors or a success wrapping the new
 * settings object. The settings and URL types compare and hash by their fields, so two instances
 * built from the same values are equal. The validator checks only the URL and the login; the
 * password is carried but not checked.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;
using Extension.Domain.Commun;
using Extension.Domain.Propriete;
using FluentValidation;
using FluentValidation.Results;

namespace Extension.Domain.ExtensionXRPFlex
{
    /// <summary>
    /// Wraps a single URL string; equality, hashing and ToString all use that string, and a null
    /// URL is allowed.
    /// </summary>
    public sealed class XRPFlexProprieteURL : IEquatable<XRPFlexProprieteURL>
    {
        private readonly string url;

        public XRPFlexProprieteURL(string url)
        {
            this.url = url;
        }

        /// <summary>
        /// Used only by Clone, so a clone always carries the same string reference as the original.
        /// </summary>
        private XRPFlexProprieteURL(XRPFlexProprieteURL original)
        {
            url = original.url;
        }

        /// <summary>
        /// Compared in Equals and mixed into GetHashCode; as the class is sealed it is always this
        /// one type.
        /// </summary>
        private Type EqualityContract => typeof(XRPFlexProprieteURL);
        
        public string Url => url;
        /// <summary>
        /// Uses IsNullOrEmpty, not IsNullOrWhiteSpace: null and "" give false, but " " counts as
        /// configured even though the validator below would reject it.
        /// </summary>
        public bool IsConfigured => !string.IsNullOrEmpty(Url);

        /// <summary>
        /// Lets a plain string be passed wherever this type is expected; ValiderEtCreer relies on
        /// this when it hands its string url to Creer.
        /// </summary>
        public static implicit operator XRPFlexProprieteURL(string url) => new(url);
        public void Deconstruct(out string url) => url = Url;
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder("XRPFlexProprieteURL");
            builder.Append(" { ");
            if (PrintMembers(builder))
                builder.Append(' ');
            builder.Append('}');
            return builder.ToString();
        }
        public static bool operator !=(XRPFlexProprieteURL? left, XRPFlexProprieteURL? right) => !(left == right);
        /// <summary>
        /// The reference check first makes null == null true; otherwise a null left side gives
        /// false without calling Equals.
        /// </summary>
        public static bool operator ==(XRPFlexProprieteURL? left, XRPFlexProprieteURL? right) => ReferenceEquals(left, right) || (left is not null && left.Equals(right));
        /// <summary>
        /// Combines the type hash and the URL hash with a fixed multiplier, so equal URLs always
        /// give equal hashes; a null URL hashes as 0 through the default comparer.
        /// </summary>
        public override int GetHashCode() => EqualityComparer<Type>.Default.GetHashCode(EqualityContract) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(url);
        public override bool Equals(object? obj) => Equals(obj as XRPFlexProprieteURL);
        public bool Equals(XRPFlexProprieteURL? other) => ReferenceEquals(this, other) || (other is not null && EqualityContract == other.EqualityContract && EqualityComparer<string>.Default.Equals(url, other.url));
        public XRPFlexProprieteURL Clone() => new (this);
        private bool PrintMembers(StringBuilder builder)
        {
            RuntimeHelpers.EnsureSufficientExecutionStack();

            builder.Append($"{nameof(Url)} = {Url}");
            builder.Append($", {nameof(IsConfigured)} = {IsConfigured.ToString()}");
            return true;
        }
    }

    /// <summary>
    /// Groups a URL and basic-auth settings. The constructor is private, so outside code gets
    /// instances only through Factory or Clone.
    /// </summary>
    public sealed class XRPFlexProprietes : IEquatable<XRPFlexProprietes>
    {
        private readonly XRPFlexProprieteURL url;
        private readonly ProprieteODataBasicAuth basicAuth;

        /// <summary>
        /// Stores both references as given, with no null check; Factory.Creer passes its arguments
        /// straight through.
        /// </summary>
        private XRPFlexProprietes(XRPFlexProprieteURL url, ProprieteODataBasicAuth basicAuth)
        {
            this.url = url;
            this.basicAuth = basicAuth;
        }
        
        private XRPFlexProprietes(XRPFlexProprietes original)
        {
            url = original.url;
            basicAuth = original.basicAuth;
        }

        private Type EqualityContract => typeof(XRPFlexProprietes);

        public bool IsConfigured => Url.IsConfigured && BasicAuth.IsConfigured;
        public XRPFlexProprieteURL Url => url;
        public ProprieteODataBasicAuth BasicAuth => basicAuth;
        public void Deconstruct(out XRPFlexProprieteURL url, out ProprieteODataBasicAuth basicAuth)
        {
            url = Url;
            basicAuth = BasicAuth;
        }
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder("XRPFlexProprietes");
            builder.Append(" { ");
            if (PrintMembers(builder))
                builder.Append(' ');
            builder.Append('}');
            return builder.ToString();
        }
        public static bool operator !=(XRPFlexProprietes? left, XRPFlexProprietes? right) => !(left == right);
        public static bool operator ==(XRPFlexProprietes? left, XRPFlexProprietes? right) => ReferenceEquals(left, right) || (left is not null && left.Equals(right));
        /// <summary>
        /// Same hashing scheme as the URL type, chained over the URL and then the auth object, so
        /// the order of the fields matters for the hash value.
        /// </summary>
        public override int GetHashCode() => (EqualityComparer<Type>.Default.GetHashCode(EqualityContract) * -1521134295 + EqualityComparer<XRPFlexProprieteURL>.Default.GetHashCode(url)) * -1521134295 + EqualityComparer<ProprieteODataBasicAuth>.Default.GetHashCode(basicAuth);
        public override bool Equals(object? obj) => Equals(obj as XRPFlexProprietes);
        public bool Equals(XRPFlexProprietes? other) => ReferenceEquals(this, other) || (other is not null && EqualityContract == other.EqualityContract && EqualityComparer<XRPFlexProprieteURL>.Default.Equals(url, other.url) && EqualityComparer<ProprieteODataBasicAuth>.Default.Equals(basicAuth, other.basicAuth));
        public XRPFlexProprietes Clone() => new (this);
        private bool PrintMembers(StringBuilder builder)
        {
            RuntimeHelpers.EnsureSufficientExecutionStack();

            builder.Append($"{nameof(IsConfigured)} = {IsConfigured.ToString()}");
            builder.Append($", {nameof(Url)} = {Url}");
            builder.Append($", {nameof(BasicAuth)} = {BasicAuth}");
            return true;
        }
        
        /// <summary>
        /// Nested so that it can call the private constructor; it needs a validator for the flat
        /// DTO form.
        /// </summary>
        public sealed class Factory
        {
            private readonly IValidator<XRPFlexProprietesDTO> validatorPoco;

            public Factory(IValidator<XRPFlexProprietesDTO> validatorPoco)
            {
                this.validatorPoco = validatorPoco;
            }
            
            /// <summary>
            /// Builds without any validation; callers that start from raw input should use
            /// ValiderEtCreer instead.
            /// </summary>
            public XRPFlexProprietes Creer(XRPFlexProprieteURL url, ProprieteODataBasicAuth basicAuth)
            {
                return new XRPFlexProprietes(url, basicAuth);
            }
            
            /// <summary>
            /// basicAuth must not be null, since its Login and Password are read before validation
            /// runs.
            /// </summary>
            public RetourAvecListCodeErreur<XRPFlexProprietes> ValiderEtCreer(string url, ProprieteODataBasicAuth basicAuth)
            {
                // Flattens the inputs into a DTO because the validator is written against the
                // DTO's string properties, not against the domain types.
                ValidationResult resultatValidator = validatorPoco.Validate(new XRPFlexProprietesDTO(url, basicAuth.Login, basicAuth.Password));
    
                // Returns every error the validator collected; no settings object is built in that
                // case.
                if (!resultatValidator.IsValid)
                    return RetourAvecListCodeErreur<XRPFlexProprietes>.Erreur(resultatValidator.Errors);
                
                // The string url is converted to the URL type implicitly here, so the object built
                // holds exactly the string that was validated.
                return RetourAvecListCodeErreur<XRPFlexProprietes>.Reussi(Creer(url, basicAuth));
            }
        }
    }

    /// <summary>
    /// Flat string form of the settings, used as the validator's input. Its equality, hash and
    /// ToString cover all three fields, including the password.
    /// </summary>
    public sealed class XRPFlexProprietesDTO : IEquatable<XRPFlexProprietesDTO>
    {
        private readonly string url;
        private readonly string login;
        private readonly string motDePasse;

        public XRPFlexProprietesDTO(string Url, string Login, string MotDePasse)
        {
            url = Url;
            login = Login;
            motDePasse = MotDePasse;
        }

        private XRPFlexProprietesDTO(XRPFlexProprietesDTO original)
        {
            url = original.url;
            login = original.login;
            motDePasse = original.motDePasse;
        }

        private Type EqualityContract => typeof(XRPFlexProprietesDTO);

        /// <summary>
        /// The init accessors write to the same readonly fields the constructor sets, so object
        /// initializers can override a value once, at creation time.
        /// </summary>
        public string Url { get => url; init => url = value; }
        public string Login { get => login; init => login = value; }
        public string MotDePasse { get => motDePasse; init => motDePasse = value; }
        
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder("XRPFlexProprietesDTO");
            builder.Append(" { ");
            if (PrintMembers(builder))
                builder.Append(' ');
            builder.Append('}');
            return builder.ToString();
        }
        private bool PrintMembers(StringBuilder builder)
        {
            RuntimeHelpers.EnsureSufficientExecutionStack();

            builder.Append($"{nameof(Url)} = {Url}");
            builder.Append($", {nameof(Login)} = {Login}");
            builder.Append($", {nameof(MotDePasse)} = {MotDePasse}");
            return true;
        }
        public static bool operator !=(XRPFlexProprietesDTO? left, XRPFlexProprietesDTO? right) => !(left == right);
        public static bool operator ==(XRPFlexProprietesDTO? left, XRPFlexProprietesDTO? right) => ReferenceEquals(left, right) || (left is not null && left.Equals(right));
        /// <summary>
        /// Chains the type hash and the three string hashes in field order, giving equal hashes for
        /// DTOs that Equals treats as equal.
        /// </summary>
        public override int GetHashCode() => ((EqualityComparer<Type>.Default.GetHashCode(EqualityContract) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(url)) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(login)) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(motDePasse);
        public override bool Equals(object? obj) => Equals(obj as XRPFlexProprietesDTO);
        public bool Equals(XRPFlexProprietesDTO? other) => ReferenceEquals(this, other) || (other is not null && EqualityContract == other.EqualityContract && EqualityComparer<string>.Default.Equals(url, other.url) && EqualityComparer<string>.Default.Equals(login, other.login) && EqualityComparer<string>.Default.Equals(motDePasse, other.motDePasse));
        public XRPFlexProprietesDTO Clone() => new (this);
        public void Deconstruct(out string Url, out string Login, out string MotDePasse)
        {
            Url = this.Url;
            Login = this.Login;
            MotDePasse = this.MotDePasse;
        }
    }

    /// <summary>
    /// Produces the error codes that ValiderEtCreer returns. Each rule stops at its first failure,
    /// so a field yields at most one error.
    /// </summary>
    public sealed class XRPFlexProprietesDTOValidator : AbstractValidator<XRPFlexProprietesDTO>
    {
        public XRPFlexProprietesDTOValidator()
        {
            // The Stop cascade means a null or blank URL fails with the "required" code only, so
            // the regex step never calls TrimEnd on a null value. Trailing slashes are trimmed
            // before matching.
            RuleFor(dto => dto.Url)
                .Cascade(CascadeMode.Stop)
                .Must(url => !string.IsNullOrWhiteSpace(url))
                    .WithErrorCode(ErreurPersistance.ProprieteRestDTOUrlRequis.ToString())
                    .WithMessage("L'URL est requis")
                .Must(url => _UrlRegex.IsMatch(url.TrimEnd('/')))
                    .WithErrorCode(ErreurPersistance.ProprieteRestDTOUrlInvalide.ToString())
                    .WithMessage("L'URL doit être une URL Web valide (http ou https)");

            // Only presence is checked: a null, empty or whitespace login fails with the "login
            // required" code; there is no rule for the password.
            RuleFor(dto => dto.Login)
                .Cascade(CascadeMode.Stop)
                .Must(login => !string.IsNullOrWhiteSpace(login))
                    .WithErrorCode(ErreurPersistance.ProprieteRestDTOLoginRequis.ToString())
                    .WithMessage("Le login est requis");
        }
        
        private static readonly System.Text.RegularExpressions.Regex _UrlRegex = new (@"^(http|https)://", System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Compiled);
    }
}

using System;

namespace Extension.API.DTO;
/// <summary>
/// Data of the extension
/// </summary>
    public sealed record ExtensionDto
    {
        /// <summary>
        /// No argument is checked, so nulls are stored as given. "this." is needed because each
        /// parameter shadows the property of the same name.
        /// </summary>
        public ExtensionDto(string IdExtension, string Name, string ProductKey, string Version, string Type,
            bool IsFullyConfigured, string Description)
        {
            this.IdExtension = IdExtension;
            this.Name = Name;
            this.ProductKey = ProductKey;
            this.Version = Version;
            this.Type = Type;
            this.IsFullyConfigured = IsFullyConfigured;
            this.Description = Description;
        }

        /// <summary>
        /// Identifier of the extension
        /// </summary>
        public string IdExtension { get; init; }

        /// <summary>
        /// Name of the extension
        /// </summary>
        public string Name { get; init; }

        /// <summary>
        /// Product name of the extension
        /// </summary>
        public string ProductKey { get; init; }

        /// <summary>
        /// Version of the extension
        /// </summary>
        public string Version { get; init; }

        /// <summary>
        /// Type of the extension
        /// </summary>
        public string Type { get; init; }
    
        /// <summary>
        /// Configured fully or no the extension 
        /// </summary>
        public bool IsFullyConfigured { get; init; }
        
        /// <summary>
        /// Description of the extension
        /// </summary>
        public string Description { get; init; }

        /// <summary>
        /// Outputs follow the constructor order, so "var (id, name, key, version, type, full, desc)
        /// = dto" lines up. Swapping any of the six strings still compiles; only moving
        /// IsFullyConfigured breaks the build.
        /// </summary>
        public void Deconstruct(out string IdExtension, out string Name, out string ProductKey, out string Version,
            out string Type, out bool IsFullyConfigured, out string Description)
        {
            IdExtension = this.IdExtension;
            Name = this.Name;
            ProductKey = this.ProductKey;
            Version = this.Version;
            Type = this.Type;
            IsFullyConfigured = this.IsFullyConfigured;
            Description = this.Description;
        }
    }

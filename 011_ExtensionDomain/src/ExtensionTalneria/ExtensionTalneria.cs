using Extension.Domain.Commun;

namespace Extension.Domain.ExtensionTalneria
{
	/// <summary>
	/// Entité pour l'extension TalneRia.
	/// </summary>
	public sealed class ExtensionTalneria : ExtensionBase
	{
		/// <summary>
		/// This is the value GetExtensionType returns to identify this extension kind.
		/// </summary>
		public const string TYPE_NAME = "TALNERIA";

		private readonly TalneriaProprietes _proprietesTalneria;

		/// <summary>
		/// Constructeur de l'extension Talneria.
		/// </summary>
		/// <param name="id">Identifiant de l'extension.</param>
		/// <param name="extensionProprietes">Propriétés pour l'extension.</param>
		/// <param name="proprietesTalneria">Propriétés Talneria.</param>
		public ExtensionTalneria(ExtensionId id, ExtensionProprietes extensionProprietes, TalneriaProprietes proprietesTalneria)
			: base(id, extensionProprietes)
		{
			// These are the settings the update compares against and restores when a new
			// connection fails.
			_proprietesTalneria = proprietesTalneria;
		}

		/// <inheritdoc/>
		public override string Type => TYPE_NAME;

		/// <inheritdoc/>
		public override bool IsConfigured => ProprietesTalneria.IsConfigured;

		/// <summary>
		/// Propriétés Talneria
		/// </summary>
		public TalneriaProprietes ProprietesTalneria => _proprietesTalneria;
	}
}

namespace DataAccess {
	/// <summary>
	/// Adds no behavior; it exposes IsLessFormatter under another name.
	/// </summary>
	internal class LessFormatterAlias : IsLessFormatter {}
}

/*
 * Declares PassThroughVariant, an empty subclass inheriting all behaviour from PathRoot.
 */
namespace SqlFunctions {
	internal class PassThroughVariant : PathRoot { }
}

/*
 * Holds the assembly containing this type in a private static field.
 */
using System.Reflection;

internal static class AssemblyHolder
{
	private static readonly Assembly AssemblyRUI = typeof(AssemblyHolder).Assembly;
}

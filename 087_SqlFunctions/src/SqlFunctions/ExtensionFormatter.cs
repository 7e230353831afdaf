/*
 * Declares ExtensionFormatter as an empty subclass that takes all behaviour from IsLess.
 */
using System.Security.Cryptography;

namespace SqlFunctions {
	internal class ExtensionFormatter : IsLess { }
} // SqlFunctions

using System;
using System.Runtime.CompilerServices;

/// <summary>
/// Holds a delegate to <see cref="RuntimeHelpers.InitializeArray"/>.
/// </summary>
internal static class ArrayInitializer
{
    /// <summary>
    /// The delegate is created once per process when the type is initialized.
    /// </summary>
    private static readonly InitializeArrayCallback initializeArray = new InitializeArrayCallback(RuntimeHelpers.InitializeArray);

    private delegate void InitializeArrayCallback(Array array, RuntimeFieldHandle fieldHandle);
}

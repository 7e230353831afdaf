[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Shell.Tests")]

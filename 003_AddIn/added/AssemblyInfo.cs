using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Builder.AddIn.Tests")]
[assembly: InternalsVisibleTo("Builder.AddIn.Example")]

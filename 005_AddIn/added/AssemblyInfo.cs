using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Builder.Word.AddIn.Tests")]
[assembly: InternalsVisibleTo("Builder.Word.AddIn.Example")]

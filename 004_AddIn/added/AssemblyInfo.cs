using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Builder.PowerPoint.AddIn.Tests")]
[assembly: InternalsVisibleTo("Builder.PowerPoint.AddIn.Example")]

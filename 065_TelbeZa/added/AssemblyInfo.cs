using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("ServiceServer.Tests")]

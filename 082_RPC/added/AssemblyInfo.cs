[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("ServiceServer.Tests")]

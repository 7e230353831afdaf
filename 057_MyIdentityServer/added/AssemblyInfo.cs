[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("MyIdentity.Server.Tests")]

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("MyIdentity.Server.Tests")]
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("ServerIdentity.Tests")]
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Extension.API.Tests")]

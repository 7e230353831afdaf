[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("ServiceServer.Tests")]
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Extension.API.Tests")]
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("ServiceServer")]
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("TelbeZa.Tests")]

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("MyKernel.Server.Tests")]

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("MyData.RUI.Tests")]

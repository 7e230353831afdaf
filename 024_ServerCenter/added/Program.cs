using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Hosting;

namespace ServerCenter
{
    /// <summary>The Center web server's start: the host runs Startup.</summary>
    public sealed class Program
    {
        public static void Main(string[] args)
            => Host.CreateDefaultBuilder(args).ConfigureWebHostDefaults(web => web.UseStartup<Startup>()).Build().Run();
    }
}

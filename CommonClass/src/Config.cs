/*
 * Loads appsettings.json once, from the entry assembly's folder, and serves string values by key.
 */
using Microsoft.Extensions.Configuration;
using System.IO;
using System.Reflection;

namespace CommonClass
{
    public class Config
    {
        private static IConfiguration configuration;
        static Config()
        {
            var builder = new ConfigurationBuilder()
                .SetBasePath(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location))
                .AddJsonFile("appsettings.json", optional: true, reloadOnChange: true);

            configuration = builder.Build();
        }

        public static string Get(string name)
        {
            return configuration[name];
        }
    }
}

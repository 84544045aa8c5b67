/*
 * Starts the service as a generic host running NotificationService as its hosted worker under the
 * Windows service lifetime. A bootstrap file logger is created first so that failures while the
 * host is built or started are captured. UseSerilog then replaces it with a logger read from app
 * configuration and registered services, plus the same file sink. Any startup exception is logged
 * as fatal, and the log is flushed on exit.
 */
using CommonClass;
using LODRNotificationService;
using Serilog;
using Serilog.Core;
using Serilog.Events;
using Serilog.Settings.Configuration;


var logFile = Path.Combine(AppContext.BaseDirectory, "Logs", "NotificationService.txt");
Directory.CreateDirectory(Path.GetDirectoryName(logFile)); //ensure folder exists

Log.Logger = new LoggerConfiguration().WriteTo.File
    (logFile,
    retainedFileCountLimit: 31,
    outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level:u3}] {Message:lj}{NewLine}{Exception}"
    ).CreateBootstrapLogger();

try
{
    var builder = Host.CreateDefaultBuilder(args)
        .ConfigureServices((hostContext, services) =>
        {
            services.AddHostedService<NotificationService>();
        })
        .UseSerilog((hostContext, services, configuration) => configuration
       		.ReadFrom.Configuration(hostContext.Configuration)
       		.ReadFrom.Services(services)
            .WriteTo.File
            (logFile,
            retainedFileCountLimit: 31,
            outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level:u3}] {Message:lj}{NewLine}{Exception}"
            )
       		)
        .UseWindowsService();

    Log.Information("Starting notification service.");
    // Run blocks until the host shuts down.
    builder.Build().Run();
}
catch (Exception ex)
{
    Log.Fatal(ex, "Notification service failed initiation.");
}
finally
{
    Log.CloseAndFlush();
}

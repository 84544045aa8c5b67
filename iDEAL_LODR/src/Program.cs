/*
 * Configures and starts the web host: Serilog writing to a file beside the program, MVC with
 * Newtonsoft JSON that keeps property names as declared, in-memory session, cookie authentication,
 * the captcha service and the scoped authorization filter used by controllers. Session is enabled
 * after routing and before authentication, so filters and actions can read session values such as
 * LoginId. URLs that name no controller or action go to Login/Index.
 */
using DNTCaptcha.Core;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.Extensions.FileProviders;
using Newtonsoft.Json.Serialization;
using Serilog;

var builder = WebApplication.CreateBuilder(args);

// The models write through Serilog's static Log; its file sits beside the program.
builder.Host.UseSerilog((context, configuration) => configuration
    .ReadFrom.Configuration(context.Configuration)
    .WriteTo.File(Path.Combine(AppContext.BaseDirectory, "Logs", "iDEAL_LODR.txt"),
        outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level:u3}] {Message:lj}{NewLine}{Exception}"));

// Actions return DataTables and UPPER_SNAKE names: Newtonsoft, names as declared.
builder.Services.AddControllersWithViews()
    .AddNewtonsoftJson(options => options.SerializerSettings.ContractResolver = new DefaultContractResolver());
builder.Services.AddDistributedMemoryCache();
builder.Services.AddSession();
builder.Services.AddHttpContextAccessor();
builder.Services.AddScoped<CustomAuthorizationFilter>();
builder.Services.AddAuthentication(CookieAuthenticationDefaults.AuthenticationScheme).AddCookie();
builder.Services.AddDNTCaptcha();

var app = builder.Build();

app.UseStaticFiles();
// A second static file provider serves the files under node_modules at the /lib URL path.
app.UseStaticFiles(new StaticFileOptions
{
    FileProvider = new PhysicalFileProvider(Path.Combine(app.Environment.ContentRootPath, "node_modules")),
    RequestPath = "/lib"
});
app.UseRouting();
app.UseSession();
app.UseAuthentication();
app.UseAuthorization();
app.MapControllerRoute(
    name: "default",
    pattern: "{controller=Login}/{action=Index}/{id?}");

app.Run();

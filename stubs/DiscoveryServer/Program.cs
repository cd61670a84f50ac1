// Stand-in for the sign-in service and the web API; also serves the built client (http://localhost:5000).
using System.Globalization;
using DiscoveryServer.Api;
using DiscoveryServer.SignIn;
using DiscoveryServer.Store;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.Extensions.Options;

var builder = WebApplication.CreateBuilder(args);

// The data file beside the project (dotnet run) or beside the built server (tests).
var seedPath = new[]
{
    Path.Combine(builder.Environment.ContentRootPath, "Data", "seed.json"),
    Path.Combine(AppContext.BaseDirectory, "Data", "seed.json"),
}.First(File.Exists);
builder.Services.AddSingleton(_ => DataStore.Load(seedPath));
builder.Services.AddSingleton<SigningKey>();
builder.Services.AddSingleton<SignInState>();

builder.Services.AddAuthentication(JwtBearerDefaults.AuthenticationScheme).AddJwtBearer();
builder.Services.AddSingleton<IConfigureOptions<JwtBearerOptions>, BearerOptions>();
builder.Services.AddAuthorization();

var app = builder.Build();

if (app.Environment.IsDevelopment())
{
    app.UseWebAssemblyDebugging();
}

app.UseBlazorFrameworkFiles();
app.UseStaticFiles();
// Each call runs in the browser's language (Accept-Language), the one the client writes the filters' numbers in.
app.UseRequestLocalization(o => o.AddSupportedCultures(CultureInfo.GetCultures(CultureTypes.AllCultures).Select(c => c.Name).ToArray()));
app.UseRouting();
app.UseAuthentication();
app.UseAuthorization();

app.MapSignIn();
app.MapApi();
app.MapFallbackToFile("index.html");

app.Run();

/// <summary>Reachable by the tests' WebApplicationFactory&lt;Program&gt;.</summary>
public partial class Program
{
    /// <summary>
    /// The API checks bearer tokens against the run's signing key and audience. The issuer is the
    /// origin the token was asked on, which differs between a browser and the tests, so only the
    /// key vouches for it.
    /// </summary>
    private sealed class BearerOptions(SigningKey key) : IConfigureNamedOptions<JwtBearerOptions>
    {
        public void Configure(string? name, JwtBearerOptions options)
        {
            options.MapInboundClaims = false;
            options.TokenValidationParameters.IssuerSigningKey = key.Key;
            options.TokenValidationParameters.ValidateIssuer = false;
            options.TokenValidationParameters.ValidAudience = SignInEndpoints.ApiAudience;
            options.TokenValidationParameters.NameClaimType = "name";
            options.TokenValidationParameters.RoleClaimType = "role";
        }

        public void Configure(JwtBearerOptions options) => Configure(Options.DefaultName, options);
    }
}

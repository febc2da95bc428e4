/*
 * Hosts the app as server-side Blazor: static files first, then the Blazor hub, with every other
 * path falling back to the _Host page.
 */
using System.Net.Http;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;

var builder = WebApplication.CreateBuilder(args);
builder.Services.AddRazorPages();
builder.Services.AddServerSideBlazor();
// Registered as scoped, so each circuit gets its own HttpClient.
builder.Services.AddScoped<HttpClient>();

var app = builder.Build();
app.UseStaticFiles();
app.MapBlazorHub();
app.MapFallbackToPage("/_Host");
app.Run();

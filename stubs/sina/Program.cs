// Stand-in for sports.sina.com.cn: serves the .shtml and .html pages under this folder over HTTPS, at sina's paths.
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.StaticFiles;
using Microsoft.Extensions.FileProviders;

var app = WebApplication.Create(args);
var types = new FileExtensionContentTypeProvider();
types.Mappings.Clear();
types.Mappings[".shtml"] = "text/html; charset=utf-8";
types.Mappings[".html"] = "text/html; charset=utf-8";
app.UseStaticFiles(new StaticFileOptions { FileProvider = new PhysicalFileProvider(app.Environment.ContentRootPath), ContentTypeProvider = types });
app.Run();

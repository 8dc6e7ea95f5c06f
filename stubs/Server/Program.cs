// Stand-in for the game's servers (not the real ones): serves the content files and keeps the
// tournaments service's state in memory, seeded from a JSON file.
// Options: --urls http://localhost:5080  --content DIR  --seed FILE
using Microsoft.Extensions.FileProviders;

public static class ServerProgram
{
    public static void Main(string[] args)
    {
        Build(args).Run();
    }

    public static WebApplication Build(string[] args)
    {
        WebApplicationBuilder builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
        builder.Logging.ClearProviders();
        WebApplication app = builder.Build();
        string content = Path.GetFullPath(app.Configuration["content"] ?? Path.Combine(AppContext.BaseDirectory, "content"));
        string seed = app.Configuration["seed"] ?? Path.Combine(AppContext.BaseDirectory, "tournaments.json");
        app.UseStaticFiles(new StaticFileOptions { FileProvider = new PhysicalFileProvider(content), RequestPath = "/content" });
        Tournaments.Map(app, new Tournaments(File.ReadAllText(seed)));
        return app;
    }
}

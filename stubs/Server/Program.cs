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
        // Relative paths are looked up beside the server, where content/ and the seeds are copied.
        string content = Path.Combine(AppContext.BaseDirectory, app.Configuration["content"] ?? "content");
        string seed = Path.Combine(AppContext.BaseDirectory, app.Configuration["seed"] ?? "tournaments.json");
        app.UseStaticFiles(new StaticFileOptions { FileProvider = new PhysicalFileProvider(content), RequestPath = "/content" });
        Tournaments.Map(app, new Tournaments(File.ReadAllText(seed)));
        return app;
    }
}

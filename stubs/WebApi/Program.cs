// Replacement for App1's web API on ASP.NET Core's own server, 127.0.0.1:5080 unless --urls says otherwise.
// Its data, from data.json, is kept in memory; it prints every change it makes.
using System.Text.Json.Nodes;

Api.Build(args).Run();

public static class Api
{
    public static JsonNode Data;

    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        builder.WebHost.UseUrls(builder.Configuration["urls"] ?? "http://127.0.0.1:5080");
        builder.Logging.ClearProviders();
        var app = builder.Build();
        var folder = AppContext.BaseDirectory;
        Data = JsonNode.Parse(File.ReadAllText(folder + "data.json"));
        var logs = Data["logs"].AsArray();

        app.MapGet("/api/GetResponseControlMembers", (HttpRequest request) => Data["members"].AsArray().Select(member =>
        {
            var copy = member.DeepClone();
            copy["ImageUrl"] = $"{request.Scheme}://{request.Host}/photos/{member["ImageUrl"]}";
            return copy;
        }));
        app.MapGet("/photos/{name}", (string name) => Results.File(folder + Path.GetFileName(name), "image/png"));

        app.MapPost("/api/PostEmergencyCallLogs", (JsonArray posted) =>
        {
            foreach (var log in posted.Select(log => log.DeepClone()))
            {
                log["emergency_log_id"] = logs.Count + 1;
                logs.Add(log);
                Console.WriteLine("stored call log " + log.ToJsonString());
            }
        });

        app.MapPost("/api/SaveProfile", (HttpRequest request) =>
        {
            var user = Data["users"].AsArray().FirstOrDefault(u => u["users_id"].ToString() == request.Form["users_id"]);
            if (user == null) return "No such user";
            foreach (var field in request.Form.Where(q => q.Key != "users_id" && user.AsObject().ContainsKey(q.Key)))
                user[field.Key] = field.Value.ToString();
            Console.WriteLine("updated user " + user.ToJsonString());
            return "OK";
        });
        return app;
    }
}

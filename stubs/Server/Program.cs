// Stand-in for the app's two web services (config keys nodejs-api-base and user-api-base): templates, promo codes, mobile users, data sync.
using System.Collections.Concurrent;
using System.Text.Json;
using System.Text.Json.Nodes;

var builder = WebApplication.CreateBuilder(args);
if (builder.Configuration["urls"] == null) builder.WebHost.UseUrls("http://localhost:5080");
// Keep the property names as written (PascalCase, the app's DTO names).
builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.PropertyNamingPolicy = null);
var app = builder.Build();

// The data files sit in the output folder (copied there by the build) and start with a comment line.
T Load<T>(string file) => JsonSerializer.Deserialize<T>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, file)),
    new JsonSerializerOptions { ReadCommentHandling = JsonCommentHandling.Skip });
var templates = Load<Dictionary<string, List<Tpl>>>("templates.json");
var promos = Load<List<Promo>>("promos.json");
var users = new ConcurrentDictionary<string, string>(StringComparer.OrdinalIgnoreCase); // e-mail -> key
var backups = new ConcurrentDictionary<string, string>(); // provider key -> SyncData JSON

List<Tpl> TemplatesOf(HttpRequest req) =>
    templates.TryGetValue(req.Headers["UserId"].ToString(), out var list) ? list : new List<Tpl>();

app.MapGet("/templates", (HttpRequest req) =>
    TemplatesOf(req).Select(t => new { t.Id, t.Sequence, t.Name, t.AuthorId, t.AuthorName }));

// One template as a package: section types and sections with the mappings that tie them together,
// each in the order the data file lists them.
app.MapGet("/templates/{id:int}/package", (int id, HttpRequest req) =>
{
    var t = TemplatesOf(req).FirstOrDefault(x => x.Id == id);
    if (t == null) return Results.NotFound();
    var types = t.SectionTypes.Select((st, i) => (st, seq: i + 1)).ToList();
    var secs = t.SectionTypes.SelectMany(st => st.Sections.Select((s, i) => (st, s, seq: i + 1))).ToList();
    return Results.Ok(new
    {
        t.Id, t.Name, t.Sequence,
        SectionTypes = types.Select(x => new { x.st.Id, x.st.Name, Sequence = x.seq }),
        Sections = secs.Select(x => new { x.s.Id, x.s.Name, x.s.Content, Sequence = x.seq }),
        SectionTypeSectionMappings = secs.Select((x, n) => new { Id = n + 1, SectionTypeId = x.st.Id, SectionId = x.s.Id, Sequence = x.seq }),
        TemplateSectionTypeMappings = types.Select((x, n) => new { Id = n + 1, SectionTypeId = x.st.Id, TemplateId = t.Id, Sequence = x.seq })
    });
});

app.MapPost("/userpromos/apply", (JsonObject body) =>
{
    var code = body["code"]?.ToString().Trim();
    var p = promos.FirstOrDefault(x => string.Equals(x.Code, code, StringComparison.OrdinalIgnoreCase));
    if (p == null) return Results.Ok(new { Status = "error", Message = "Invalid promo code." });
    if (p.ExpiryDate < DateTime.Today) return Results.Ok(new { Status = "error", Message = $"Promo code expired on {p.ExpiryDate:yyyy-MM-dd}." });
    return Results.Ok(new { Status = "ok", p.ExpiryDate });
});

// Registers a mobile user; the answer body is the user's key (the same key again for a known e-mail).
app.MapPost("/MobileUsers/CreateMobileUser", (JsonObject body) =>
{
    var email = body["email"]?.ToString().Trim();
    if (string.IsNullOrEmpty(email)) return Results.BadRequest("email is required");
    return Results.Text(users.GetOrAdd(email, _ => Guid.NewGuid().ToString()));
});

app.MapPost("/api/DataSync/BackupUserData", async (HttpRequest req) =>
{
    var json = await new StreamReader(req.Body).ReadToEndAsync();
    var key = JsonNode.Parse(json, new JsonNodeOptions { PropertyNameCaseInsensitive = true })?["AppData"]?["ProviderKey"]?.ToString();
    if (string.IsNullOrEmpty(key)) return Results.BadRequest("AppData.ProviderKey is required");
    backups[key] = json;
    return Results.Ok();
});

app.MapGet("/api/DataSync/RestoreUserData", (string providerKey) =>
    backups.TryGetValue(providerKey ?? "", out var json) ? Results.Text(json, "application/json") : Results.NotFound());

app.Run();

record Section(int Id, string Name, string Content);
record SectionType(int Id, string Name, List<Section> Sections);
record Tpl(int Id, string Name, int Sequence, int AuthorId, string AuthorName, List<SectionType> SectionTypes);
record Promo(string Code, DateTime ExpiryDate);

// Stand-in for the signing web API that AssinadorV2 logs in to; the real one can't be had here.
// Listening on 127.0.0.1, it serves the login that Authentication.Auth calls, RegisterConnection,
// GetXML and SaveXML as Main.cs calls them (Bearer token checked), and the hub "SigningHub" over the
// ASP.NET SignalR 2 protocol: negotiate, connect, start, abort and ping, with server-sent events as
// its one transport.
// For the person running it: POST /queue?user=U&tag=T with an XML file as the body queues it for U
// and pushes SigningRequestCreated to U's registered connection; every signed XML that the program
// saves is written to the --out folder as <id>.xml.
//
//   dotnet stubs/SigningApi/bin/Debug/net10.0/SigningApi.dll --urls http://127.0.0.1:5000 --users joao:senha,maria:1234 --out signed
using System.Collections.Concurrent;
using System.Text.Json;
using System.Threading.Channels;

var app = WebApplication.CreateBuilder(args).Build();
var users = (app.Configuration["users"] ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries)
    .Select(pair => pair.Split(':', 2)).ToDictionary(pair => pair[0], pair => pair[1]);
var outDir = Directory.CreateDirectory(app.Configuration["out"] ?? "signed").FullName;
var tokens = new ConcurrentDictionary<string, string>();                  // token -> user
var userConnections = new ConcurrentDictionary<string, string>();         // user -> SignalR connection id
var connections = new ConcurrentDictionary<string, Channel<string>>();    // connection id -> messages to push
var queues = new ConcurrentDictionary<string, ConcurrentQueue<object>>(); // user -> signing requests
var lastId = 0;

string? UserOf(HttpContext ctx) =>
    tokens.TryGetValue(ctx.Request.Headers.Authorization.ToString().Replace("Bearer ", ""), out var user) ? user : null;

// Main.cs joins a base address that ends in "/" with "/api/...".
app.Use((ctx, next) => { ctx.Request.Path = new PathString(ctx.Request.Path.Value!.Replace("//", "/")); return next(); });
app.UseRouting();

app.MapPost("/api/Auth/Login", (Login login) =>
{
    if (login.User == null || !users.TryGetValue(login.User, out var password) || password != login.Password)
        return Results.Unauthorized();
    var token = Guid.NewGuid().ToString("N");
    tokens[token] = login.User;
    return Results.Text(token);
});

app.MapPost("/api/Certificate/RegisterConnection", (HttpContext ctx, Registration registration) =>
{
    if (UserOf(ctx) is not { } user) return Results.Unauthorized();
    userConnections[user] = registration.ConnectionId;
    return Results.Ok();
});

app.MapGet("/api/Certificate/GetXML", (HttpContext ctx) =>
{
    if (UserOf(ctx) is not { } user) return Results.Unauthorized();
    if (!queues.TryGetValue(user, out var queue) || !queue.TryDequeue(out var request)) return Results.NotFound();
    // The JSON object comes wrapped in double quotes, as Main.cs expects.
    return Results.Text("\"" + JsonSerializer.Serialize(request) + "\"", "application/json");
});

app.MapPost("/api/Certificate/SaveXML", async (HttpContext ctx, Signed signed) =>
{
    if (UserOf(ctx) is null) return Results.Unauthorized();
    var file = Path.Combine(outDir, Path.GetFileName(signed.Id) + ".xml");
    await File.WriteAllTextAsync(file, signed.XMLSigned);
    Console.WriteLine("Saved " + file);
    return Results.Ok();
});

app.MapPost("/queue", async (HttpContext ctx, string user, string tag) =>
{
    using var body = new MemoryStream();
    await ctx.Request.Body.CopyToAsync(body);
    var id = Interlocked.Increment(ref lastId).ToString();
    queues.GetOrAdd(user, _ => new()).Enqueue(new { XML = Convert.ToBase64String(body.ToArray()), Tag = tag, CertificateDataId = id });
    if (userConnections.TryGetValue(user, out var connectionId) && connections.TryGetValue(connectionId, out var channel))
        channel.Writer.TryWrite(JsonSerializer.Serialize(new { C = id, M = new[] { new { H = "SigningHub", M = "SigningRequestCreated", A = new[] { id } } } }));
    return Results.Text(id);
});

app.MapGet("/signalr/negotiate", () =>
{
    var id = Guid.NewGuid().ToString();
    connections[id] = Channel.CreateUnbounded<string>();
    return Results.Text(JsonSerializer.Serialize(new
    {
        Url = "/signalr", ConnectionToken = id, ConnectionId = id, KeepAliveTimeout = (double?)null, DisconnectTimeout = 30.0,
        ConnectionTimeout = 110.0, TryWebSockets = false, ProtocolVersion = "1.5", TransportConnectTimeout = 5.0, LongPollDelay = 0.0
    }), "application/json");
});

app.MapGet("/signalr/connect", async (HttpContext ctx, string connectionToken) =>
{
    if (!connections.TryGetValue(connectionToken, out var channel)) { ctx.Response.StatusCode = 404; return; }
    ctx.Response.ContentType = "text/event-stream";
    await ctx.Response.WriteAsync("data: initialized\n\ndata: {\"C\":\"0\",\"S\":1,\"M\":[]}\n\n");
    await ctx.Response.Body.FlushAsync();
    try
    {
        await foreach (var message in channel.Reader.ReadAllAsync(ctx.RequestAborted))
        {
            await ctx.Response.WriteAsync("data: " + message + "\n\n");
            await ctx.Response.Body.FlushAsync();
        }
    }
    catch (OperationCanceledException) { }
    connections.TryRemove(connectionToken, out _);
});

app.MapGet("/signalr/start", () => Results.Text("{\"Response\":\"started\"}", "application/json"));
app.MapGet("/signalr/ping", () => Results.Text("{\"Response\":\"pong\"}", "application/json"));
app.MapPost("/signalr/abort", (string connectionToken) =>
{
    if (connections.TryRemove(connectionToken, out var channel)) channel.Writer.TryComplete();
    return Results.Ok();
});

app.Run();

record Login(string? User, string? Password);
record Registration(string ConnectionId);
record Signed(string Id, string XMLSigned);

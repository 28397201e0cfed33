// Does the hosting panel's part, which cannot be had here: creates the plugin with the saved settings, a
// console logger and a transport to the GoDaddy stand-in, then calls one operation a line from standard input.
using System.Reflection;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using GoDaddyApi;
using Hostpanel.Sdk.Plugins.Provisioning;
using Hostpanel.Sdk.Plugins.Registrar;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Renrelia.Hostpanel.Plugins.GoDaddy.Application;

// The registrar settings under the names the plugin reads (api_username, api_key, client_ip, test_mode), and
// the stand-in account's own key pair under standin_key and standin_secret, the saved pair where none is given.
IConfiguration settings = new ConfigurationBuilder().AddEnvironmentVariables().AddCommandLine(args).Build();
var godaddy = new GoDaddyApiHandler(
    settings["standin_key"] ?? settings["api_username"] ?? "",
    settings["standin_secret"] ?? settings["api_key"] ?? "");

// Log lines go to standard error, so standard output holds the results alone.
using var logging = LoggerFactory.Create(builder =>
    builder.AddConsole(options => options.LogToStandardErrorThreshold = LogLevel.Trace));
var plugin = new GoDaddyRegistrarPlugin(
    settings, logging.CreateLogger<GoDaddyRegistrarPlugin>(), new StandInTransport(godaddy));

// A context given without a connection gets the saved settings, read as GetStatusAsync reads them.
var connection = new RegistrarConnection(settings["api_username"], settings["api_key"], null, settings["client_ip"],
    bool.TryParse(settings["test_mode"], out bool testMode) && testMode);
var json = new JsonSerializerOptions(JsonSerializerDefaults.Web)
{
    Converters = { new JsonStringEnumConverter() },
    Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
};
MethodInfo[] operations = typeof(GoDaddyRegistrarPlugin).GetInterfaces()
    .Where(type => type.Namespace!.StartsWith("Hostpanel.Sdk.", StringComparison.Ordinal))
    .SelectMany(type => type.GetMethods())
    .ToArray();

while (Console.ReadLine() is { } line)
{
    string[] parts = line.Trim().Split(' ', 2);
    if (parts[0].Length == 0)
    {
        continue;
    }

    try
    {
        MethodInfo operation = operations.SingleOrDefault(method => method.Name == parts[0])
            ?? throw new ArgumentException($"{parts[0]} is not an operation of the plugin's interfaces.");
        ParameterInfo[] parameters = operation.GetParameters();
        object?[] arguments = [CancellationToken.None];
        if (parameters.Length == 2)
        {
            JsonObject context = JsonNode.Parse(parts.Length > 1 ? parts[1] : "{}")!.AsObject();
            context["connection"] ??= JsonSerializer.SerializeToNode(connection, json);
            arguments = [context.Deserialize(parameters[0].ParameterType, json), CancellationToken.None];
        }

        // Called through the SDK interface that declares the operation, as the panel calls it.
        var task = (Task)operation.Invoke(plugin, arguments)!;
        await task;
        object? result = task.GetType().GetProperty("Result")!.GetValue(task);
        Console.WriteLine(JsonSerializer.Serialize(new { operation = parts[0], result }, json));
    }
    catch (Exception exception)
    {
        Exception thrown = exception is TargetInvocationException { InnerException: { } inner } ? inner : exception;
        Console.WriteLine(JsonSerializer.Serialize(
            new { operation = parts[0], exception = thrown.GetType().Name, thrown.Message }, json));
    }
}

/// <summary>The panel's transport, here with every client sending to the one GoDaddy stand-in.</summary>
internal sealed class StandInTransport(HttpMessageHandler handler) : IPanelTransport
{
    // The handler outlives each client, so what one call changes the next one sees.
    public HttpClient CreateClient() => new(handler, disposeHandler: false);
}

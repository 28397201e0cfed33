// Stands in for GoDaddy's Domains API v1, which cannot be reached here: one account held in memory and
// answered in process, for the calls the plugin makes and no others.
using System.Globalization;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace GoDaddyApi;

/// <summary>
/// GoDaddy's Domains API for one account, as an HTTP handler that the panel's transport hands to the plugin's
/// HttpClient. It answers the two API hosts and works on the account's domains, contacts and zones.
/// </summary>
public sealed class GoDaddyApiHandler : HttpMessageHandler
{
    private const int DefaultTtl = 3600;

    private static readonly string[] Hosts = ["api.godaddy.com", "api.ote-godaddy.com"];

    private static readonly string[] CommonTlds = ["com", "net", "org"];

    private static readonly string[] Roles = ["contactRegistrant", "contactAdmin", "contactTech", "contactBilling"];

    private static readonly string[] ContactFields = ["nameFirst", "nameLast", "email", "phone"];

    private static readonly string[] AddressFields = ["address1", "city", "state", "postalCode", "country"];

    private readonly string _credential;

    private readonly SortedDictionary<string, HeldDomain> _domains = new(StringComparer.OrdinalIgnoreCase);

    private readonly Lock _gate = new();

    private long _lastOrder = 1000;

    /// <summary>The account that the key pair opens.</summary>
    public GoDaddyApiHandler(string key, string secret) => _credential = key + ":" + secret;

    /// <summary>
    /// No call is ever throttled here: every request is answered at once and none gets a 429,
    /// unlike GoDaddy, which limits how many calls a key may make each minute.
    /// </summary>
    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken ct)
    {
        Uri uri = request.RequestUri!;
        // Any other host fails as one that cannot be reached does.
        if (!Hosts.Contains(uri.Host, StringComparer.OrdinalIgnoreCase))
        {
            throw new HttpRequestException(HttpRequestError.NameResolutionError, $"{uri.Host} cannot be reached.");
        }

        JsonNode? body = request.Content is null ? null : JsonNode.Parse(await request.Content.ReadAsStringAsync(ct));
        (HttpStatusCode status, JsonNode? answer) = request.Headers.Authorization is { Scheme: "sso-key" } auth
            && auth.Parameter == _credential
                ? Answer(request.Method.Method, uri, body)
                : Error(HttpStatusCode.Unauthorized, "UNABLE_TO_AUTHENTICATE", "The key pair is not this account's.");

        var response = new HttpResponseMessage(status) { RequestMessage = request };
        if (answer is not null)
        {
            response.Content = new StringContent(answer.ToJsonString(), Encoding.UTF8, "application/json");
        }

        return response;
    }

    private (HttpStatusCode, JsonNode?) Answer(string method, Uri uri, JsonNode? body)
    {
        string[] path = uri.AbsolutePath.Split('/', StringSplitOptions.RemoveEmptyEntries)
            .Select(Uri.UnescapeDataString).ToArray();
        Dictionary<string, string> query = uri.Query.TrimStart('?').Split('&', StringSplitOptions.RemoveEmptyEntries)
            .Select(pair => pair.Split('=', 2))
            .ToDictionary(pair => pair[0], pair => Uri.UnescapeDataString(pair.Length > 1 ? pair[1] : ""));

        // One account's state is changed by one call at a time.
        lock (_gate)
        {
            return (method, path) switch
            {
                ("GET", ["v1", "domains"]) => List(query),
                ("GET", ["v1", "domains", "available"]) => Available(query["domain"]),
                ("GET", ["v1", "domains", "agreements"]) => Agreements(query),
                ("GET", ["v1", "domains", "suggest"]) => Suggest(query),
                ("POST", ["v1", "domains", "purchase"]) => Purchase(body!.AsObject()),
                ("POST", ["v1", "domains", var name, "transfer"]) => Transfer(name, body!.AsObject()),
                ("GET", ["v1", "domains", var name]) => With(name, Detail),
                ("PATCH", ["v1", "domains", var name]) => With(name, held => Change(held, body!.AsObject())),
                ("POST", ["v1", "domains", var name, "renew"]) => With(name, held => Renew(held, body!.AsObject())),
                ("PATCH", ["v1", "domains", var name, "contacts"]) =>
                    With(name, held => ChangeContacts(held, body!.AsObject())),
                ("GET", ["v1", "domains", var name, "records"]) => With(name, held => Records(held.Records)),
                ("PATCH", ["v1", "domains", var name, "records"]) =>
                    With(name, held => AddRecords(held, body!.AsArray())),
                ("GET", ["v1", "domains", var name, "records", var type, var host]) =>
                    With(name, held => Records(held.Set(type, host))),
                ("PUT", ["v1", "domains", var name, "records", var type, var host]) =>
                    With(name, held => ReplaceSet(held, type, host, body!.AsArray())),
                ("DELETE", ["v1", "domains", var name, "records", var type, var host]) =>
                    With(name, held => DeleteSet(held, type, host)),
                _ => Error(HttpStatusCode.NotFound, "NOT_FOUND", "No such call."),
            };
        }
    }

    private (HttpStatusCode, JsonNode?) List(Dictionary<string, string> query)
    {
        int limit = int.Parse(query.GetValueOrDefault("limit", "1000"), CultureInfo.InvariantCulture);
        string? marker = query.GetValueOrDefault("marker");
        IEnumerable<JsonNode> rows = _domains.Values
            .Where(held => marker is null || StringComparer.OrdinalIgnoreCase.Compare(held.Name, marker) > 0)
            .Take(limit)
            .Select(held => new JsonObject
            {
                ["domain"] = held.Name,
                ["status"] = held.Status,
                ["expires"] = Stamp(held.Expires),
            });
        return Ok(new JsonArray([.. rows]));
    }

    /// <summary>
    /// Here a name counts as taken only when this one account holds it, and every answer is
    /// definitive. GoDaddy checks every registrant's names and can answer with definitive set to
    /// false.
    /// </summary>
    private (HttpStatusCode, JsonNode?) Available(string name) =>
        Ok(new JsonObject
        {
            ["domain"] = name,
            ["available"] = IsName(name) && !_domains.ContainsKey(name),
            ["definitive"] = true,
        });

    private static (HttpStatusCode, JsonNode?) Agreements(Dictionary<string, string> query)
    {
        IEnumerable<JsonNode> agreements = AgreementKeys(query["tlds"], query["privacy"] == "true",
                query["forTransfer"] == "true")
            .Select(key => new JsonObject { ["agreementKey"] = key });
        return Ok(new JsonArray([.. agreements]));
    }

    /// <summary>
    /// Suggestions here are only recombinations of the query's own words under the TLDs asked.
    /// GoDaddy's suggestions come from its own search instead.
    /// </summary>
    private (HttpStatusCode, JsonNode?) Suggest(Dictionary<string, string> query)
    {
        string[] words = new string(query["query"].ToLowerInvariant()
                .Select(static character => char.IsAsciiLetterOrDigit(character) ? character : ' ').ToArray())
            .Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string[] tlds = query.TryGetValue("tlds", out string? asked) ? asked.Split(',') : CommonTlds;
        int limit = int.Parse(query.GetValueOrDefault("limit", "10"), CultureInfo.InvariantCulture);

        // The words joined, joined with hyphens, then each word alone, under each TLD asked.
        IEnumerable<string> stems = new[] { string.Concat(words), string.Join('-', words) }.Concat(words);
        IEnumerable<JsonNode> names = stems
            .SelectMany(stem => tlds.Select(tld => stem + "." + tld.Trim().ToLowerInvariant()))
            .Where(name => IsName(name) && !_domains.ContainsKey(name))
            .Distinct()
            .Take(limit)
            .Select(name => new JsonObject { ["domain"] = name });
        return Ok(new JsonArray([.. names]));
    }

    /// <summary>
    /// A purchase here takes no payment and so never fails on billing. GoDaddy charges the account
    /// and can refuse the order for payment.
    /// </summary>
    private (HttpStatusCode, JsonNode?) Purchase(JsonObject body)
    {
        string name = (string)body["domain"]!;
        if (_domains.ContainsKey(name) || !IsName(name))
        {
            return Error(HttpStatusCode.UnprocessableEntity, "DOMAIN_NOT_AVAILABLE", $"{name} cannot be registered.");
        }

        JsonObject consent = body["consent"]?.AsObject() ?? [];
        string tld = name[(name.IndexOf('.') + 1)..];
        string[] wanted = AgreementKeys(tld, (bool?)body["privacy"] == true, forTransfer: false);
        string[] given = consent["agreementKeys"]?.AsArray().Select(key => (string)key!).ToArray() ?? [];
        int period = (int?)body["period"] ?? 1;
        string? invalid =
            !DateTimeOffset.TryParse((string?)consent["agreedAt"], CultureInfo.InvariantCulture, out _)
                ? "consent.agreedAt"
            : !IPAddress.TryParse((string?)consent["agreedBy"], out _) ? "consent.agreedBy"
            : !wanted.Order().SequenceEqual(given.Order()) ? "consent.agreementKeys"
            : MissingContactField(body)
              ?? (period is < 1 or > 10 ? "period" : null);
        if (invalid is not null)
        {
            return InvalidBody(invalid);
        }

        var held = new HeldDomain(name)
        {
            Expires = DateTimeOffset.UtcNow.AddYears(period),
            Locked = true,
            Privacy = (bool?)body["privacy"] ?? false,
            RenewAuto = (bool?)body["renewAuto"] ?? true,
            NameServers = body["nameServers"]?.AsArray().Select(server => (string)server!).ToList() ?? [],
        };
        held.TakeContacts(body);
        _domains.Add(name, held);
        return Ordered();
    }

    private (HttpStatusCode, JsonNode?) Transfer(string name, JsonObject body)
    {
        if (_domains.ContainsKey(name) || !IsName(name))
        {
            return InvalidBody("domain");
        }

        if (string.IsNullOrWhiteSpace((string?)body["authCode"]))
        {
            return InvalidBody("authCode");
        }

        // The domain stays pending: the losing registrar's side of a transfer is not played here.
        var held = new HeldDomain(name)
        {
            Status = "PENDING_TRANSFER",
            Privacy = (bool?)body["privacy"] ?? false,
            RenewAuto = (bool?)body["renewAuto"] ?? false,
        };
        held.TakeContacts(body);
        _domains.Add(name, held);
        return Ordered();
    }

    private (HttpStatusCode, JsonNode?) Detail(HeldDomain held)
    {
        var detail = new JsonObject
        {
            ["domain"] = held.Name,
            ["status"] = held.Status,
            ["expires"] = Stamp(held.Expires),
            ["renewAuto"] = held.RenewAuto,
            ["privacy"] = held.Privacy,
            ["locked"] = held.Locked,
            ["nameServers"] = new JsonArray([.. held.NameServers.Select(server => (JsonNode)server)]),
            ["authCode"] = held.AuthCode,
        };
        foreach (string role in Roles)
        {
            detail[role] = held.Contacts[role]?.DeepClone();
        }

        return Ok(detail);
    }

    private static (HttpStatusCode, JsonNode?) Change(HeldDomain held, JsonObject body)
    {
        held.Locked = (bool?)body["locked"] ?? held.Locked;
        held.RenewAuto = (bool?)body["renewAuto"] ?? held.RenewAuto;
        held.NameServers = body["nameServers"]?.AsArray().Select(server => (string)server!).ToList() ?? held.NameServers;
        return (HttpStatusCode.NoContent, null);
    }

    private (HttpStatusCode, JsonNode?) Renew(HeldDomain held, JsonObject body)
    {
        int period = (int?)body["period"] ?? 1;
        if (period is < 1 or > 10)
        {
            return InvalidBody("period");
        }

        held.Expires = (held.Expires ?? DateTimeOffset.UtcNow).AddYears(period);
        return Ordered();
    }

    private static (HttpStatusCode, JsonNode?) ChangeContacts(HeldDomain held, JsonObject body)
    {
        if (MissingContactField(body) is { } missing)
        {
            return InvalidBody(missing);
        }

        held.TakeContacts(body);
        return (HttpStatusCode.NoContent, null);
    }

    private static (HttpStatusCode, JsonNode?) Records(IEnumerable<JsonObject> records) =>
        Ok(new JsonArray([.. records.Select(record => record.DeepClone())]));

    private static (HttpStatusCode, JsonNode?) AddRecords(HeldDomain held, JsonArray records)
    {
        foreach (JsonNode? record in records)
        {
            held.Records.Add(Stored(record!.DeepClone().AsObject()));
        }

        return (HttpStatusCode.OK, null);
    }

    private static (HttpStatusCode, JsonNode?) ReplaceSet(HeldDomain held, string type, string host, JsonArray items)
    {
        List<JsonObject> set = held.Set(type, host).ToList();
        held.Records.RemoveAll(set.Contains);
        foreach (JsonNode? item in items)
        {
            JsonObject record = item!.DeepClone().AsObject();
            record["type"] = type;
            record["name"] = host;
            held.Records.Add(Stored(record));
        }

        return (HttpStatusCode.OK, null);
    }

    private static (HttpStatusCode, JsonNode?) DeleteSet(HeldDomain held, string type, string host)
    {
        List<JsonObject> set = held.Set(type, host).ToList();
        if (set.Count == 0)
        {
            return Error(HttpStatusCode.NotFound, "NOT_FOUND", $"No {type} records at {host}.");
        }

        held.Records.RemoveAll(set.Contains);
        return (HttpStatusCode.NoContent, null);
    }

    private (HttpStatusCode, JsonNode?) With(string name, Func<HeldDomain, (HttpStatusCode, JsonNode?)> act) =>
        _domains.TryGetValue(name, out HeldDomain? held)
            ? act(held)
            : Error(HttpStatusCode.NotFound, "NOT_FOUND", $"{name} is not held by this account.");

    private (HttpStatusCode, JsonNode?) Ordered() =>
        Ok(new JsonObject { ["orderId"] = ++_lastOrder });

    /// <summary>The agreements a registration or a transfer under the TLD calls for, and privacy's when asked.</summary>
    private static string[] AgreementKeys(string tld, bool privacy, bool forTransfer)
    {
        string agreement = (forTransfer ? "TRANSFER_" : "REGISTRATION_") + tld.ToUpperInvariant().Replace('.', '_');
        return privacy ? [agreement, "PRIVACY"] : [agreement];
    }

    /// <summary>The path of the first field that a role's contact leaves out; <c>null</c> when all are there.</summary>
    private static string? MissingContactField(JsonObject body)
    {
        foreach (string role in Roles)
        {
            JsonNode? contact = body[role];
            string? missing = contact is null ? "" : ContactFields.FirstOrDefault(field => IsBlank(contact[field]));
            missing ??= AddressFields.Where(field => IsBlank(contact?["addressMailing"]?[field]))
                .Select(field => "addressMailing." + field).FirstOrDefault();
            if (missing is not null)
            {
                return missing.Length == 0 ? role : role + "." + missing;
            }
        }

        return null;
    }

    private static bool IsBlank(JsonNode? node) => string.IsNullOrWhiteSpace((string?)node);

    /// <summary>The record as the zone keeps it: its name in lower case, as DNS names know no case, and a TTL.</summary>
    private static JsonObject Stored(JsonObject record)
    {
        record["name"] = ((string?)record["name"])?.ToLowerInvariant();
        record["ttl"] ??= DefaultTtl;
        return record;
    }

    /// <summary>Letters, digits and inner hyphens in two labels or more.</summary>
    private static bool IsName(string name) =>
        name.Length <= 253 && name.Split('.') is { Length: >= 2 } labels && labels.All(static label =>
            label.Length is >= 1 and <= 63 && label[0] != '-' && label[^1] != '-'
            && label.All(static character => char.IsAsciiLetterOrDigit(character) || character == '-'));

    private static string? Stamp(DateTimeOffset? time) =>
        time?.UtcDateTime.ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'", CultureInfo.InvariantCulture);

    private static (HttpStatusCode, JsonNode?) Ok(JsonNode answer) => (HttpStatusCode.OK, answer);

    private static (HttpStatusCode, JsonNode?) InvalidBody(string path) =>
        Error(HttpStatusCode.UnprocessableEntity, "INVALID_BODY", $"{path} is not valid.", path);

    private static (HttpStatusCode, JsonNode?) Error(HttpStatusCode status, string code, string message,
        string? path = null) =>
        (status, new JsonObject
        {
            ["code"] = code,
            ["message"] = message,
            ["fields"] = path is null
                ? new JsonArray()
                : new JsonArray(new JsonObject { ["path"] = path, ["code"] = code, ["message"] = message }),
        });

    /// <summary>One domain the account holds, with its contacts and its zone.</summary>
    private sealed class HeldDomain(string name)
    {
        public string Name { get; } = name;

        public string Status { get; init; } = "ACTIVE";

        public DateTimeOffset? Expires { get; set; }

        public bool Locked { get; set; }

        public bool Privacy { get; init; }

        public bool RenewAuto { get; set; }

        public List<string> NameServers { get; set; } = [];

        public string AuthCode { get; } = Convert.ToHexString(RandomNumberGenerator.GetBytes(8));

        public JsonObject Contacts { get; } = [];

        public List<JsonObject> Records { get; } = [];

        /// <summary>The records of one type under one name, the name matched whatever its case.</summary>
        public IEnumerable<JsonObject> Set(string type, string host) => Records.Where(record =>
            (string?)record["type"] == type && string.Equals((string?)record["name"], host, StringComparison.OrdinalIgnoreCase));

        public void TakeContacts(JsonObject body)
        {
            foreach (string role in Roles)
            {
                Contacts[role] = body[role]?.DeepClone();
            }
        }
    }
}

namespace Renrelia.Hostpanel.Plugins.GoDaddy.Domain.Enums;

/// <summary>Which GoDaddy environment a connection targets.</summary>
internal enum GoDaddyEnvironment
{
    /// <summary>The live production environment.</summary>
    Production = 1,

    /// <summary>The OTE test environment.</summary>
    Ote = 2
}

/// <summary>GoDaddy's own domain statuses, finer than the SDK's three.</summary>
internal enum GoDaddyDomainStatus
{
    /// <summary>ACTIVE.</summary>
    Active = 1,

    /// <summary>PENDING, an in-flight registration or transfer.</summary>
    Pending = 2,

    /// <summary>FAILED.</summary>
    Failed = 3
}

/// <summary>
/// The domain-level failures, mapped from GoDaddy error codes by <see cref="Infrastructure.Mapping.GoDaddyFailures" />.
/// These carry domain meaning beyond the transient kinds.
/// </summary>
internal enum GoDaddyFailure
{
    /// <summary>404: domain unknown, or DNS zone inactive.</summary>
    NotFound = 1,

    /// <summary>DOMAIN_AVAILABLE, DOMAIN_NOT_AVAILABLE, DOMAINS_NOT_AVAILABLE.</summary>
    DomainUnavailable = 2,

    /// <summary>An INVALID_CONTACT_* code on a contact-shaped request body.</summary>
    ContactInvalid = 3,

    /// <summary>INSUFFICIENT_FUNDS.</summary>
    InsufficientFunds = 4,

    /// <summary>ACCESS_DENIED.</summary>
    AccessDenied = 5,

    /// <summary>INVALID_REQUEST, INVALID_BODY, INVALID_METHOD, UNREADABLE_CONTENT.</summary>
    InvalidRequest = 6,

    /// <summary>Legal-action locks, UNPROCESSABLE_ENTITY, BILLING_FREQUENCY_CHANGE, REACHED_MAX_SIZE.</summary>
    StateConflict = 7,

    /// <summary>The db code "One of them is missing" on a registrant-contact request.</summary>
    ConsentAddressMissing = 8,

    /// <summary>The db code "addr must not be banned".</summary>
    ConsentAddressInvalid = 9
}

/// <summary>Why a transport-level attempt never got a definitive answer.</summary>
internal enum GoDaddyUnavailableKind
{
    /// <summary>429 that survived the Retry-After wait.</summary>
    RateLimited = 1,

    /// <summary>5xx, gateway timeout.</summary>
    ServerError = 2,

    /// <summary>HttpRequestException whose inner exception is a timeout, or an OperationCanceledException from the request's own timeout.</summary>
    Timeout = 3,

    /// <summary>HttpRequestException otherwise: DNS, refused connection, TLS.</summary>
    Unreachable = 4
}

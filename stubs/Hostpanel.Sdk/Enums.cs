// Stands in for the hosting panel's SDK (Hostpanel.Sdk), which cannot be had here: only what the plugin calls.
namespace Hostpanel.Sdk.Plugins.Enums;

/// <summary>Why a registrar refused an operation.</summary>
public enum RegistrarRefusalReason
{
    AccessDenied,
    AdminContactRequired,
    CouldNotBeEncoded,
    DataNotAvailable,
    IncompleteContacts,
    InsufficientFunds,
    InvalidContact,
    InvalidDomainName,
    InvalidNameserver,
    MissingEppCode,
    NameserversNotSet,
    NotEligible,
    NothingToDo,
    OperationFailed,
    Other,
    ProviderProblem,
    ProviderRejected,
    Unavailable,
    UnsupportedExtendedAttribute,
}

/// <summary>What a connection test found.</summary>
public enum PanelConnectionOutcome
{
    Connected,
    InvalidSettings,
    AccessDenied,
    CouldNotConnect,
}

/// <summary>The DNS record types the panel knows; a registrar may write only some of them.</summary>
public enum RegistrarDnsRecordType
{
    A,
    Aaaa,
    Cname,
    Mx,
    Txt,
    Ns,
    Srv,
}

/// <summary>How a plugin reports its health on the panel's status page.</summary>
public enum PluginHealth
{
    Ok,
    Warning,
    Error,
}

/// <summary>Why a plugin's HTTP exchange gave no usable answer.</summary>
public enum PluginHttpFault
{
    ResponseTooLarge,
    ForeignHost,
    TimedOut,
    Unreachable,
}

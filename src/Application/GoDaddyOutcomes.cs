/*
 * Turns each GoDaddyFailure into the SDK's RegistrarRefusalReason and wraps it in the result shape
 * an operation returns. ReasonOf holds the whole mapping, and every other method here builds on
 * it. ValueFailure and ActionFailure are the two that answer NotFound as its own verdict instead
 * of a refusal, for value and value-less results. The caller passes whenInvalid, which decides
 * what InvalidRequest means in its context.
 */
using Hostpanel.Sdk.Plugins.Enums;
using Hostpanel.Sdk.Plugins.Results;
using Renrelia.Hostpanel.Plugins.GoDaddy.Domain.Enums;

namespace Renrelia.Hostpanel.Plugins.GoDaddy.Application;

/// <summary>
/// GoDaddy failures mapped onto the SDK's operation verdicts, where the refusals live.
/// </summary>
internal static class GoDaddyOutcomes
{
    /// <summary>
    /// Maps a failure to a refusal reason. InvalidRequest takes the caller's whenInvalid, so
    /// ReasonOf(InvalidRequest, InvalidContact) gives InvalidContact. NotFound, StateConflict and
    /// both consent-address failures all become ProviderRejected. Any enum value not listed throws
    /// ArgumentOutOfRangeException, so a new GoDaddyFailure member needs an arm here.
    /// </summary>
    public static RegistrarRefusalReason ReasonOf(GoDaddyFailure failure, RegistrarRefusalReason whenInvalid) => failure switch
    {
        GoDaddyFailure.DomainUnavailable => RegistrarRefusalReason.Unavailable,
        GoDaddyFailure.ContactInvalid => RegistrarRefusalReason.InvalidContact,
        GoDaddyFailure.InsufficientFunds => RegistrarRefusalReason.InsufficientFunds,
        GoDaddyFailure.AccessDenied => RegistrarRefusalReason.AccessDenied,
        GoDaddyFailure.InvalidRequest => whenInvalid,
        GoDaddyFailure.NotFound or GoDaddyFailure.StateConflict or GoDaddyFailure.ConsentAddressMissing or GoDaddyFailure.ConsentAddressInvalid
            => RegistrarRefusalReason.ProviderRejected,
        _ => throw new ArgumentOutOfRangeException(nameof(failure), failure, "Not a GoDaddy failure.")
    };

    /// <summary>
    /// Always refuses, even for NotFound, which ReasonOf turns into ProviderRejected. Use
    /// ValueFailure when a missing domain should surface as NotFound.
    /// </summary>
    public static ValueResult<T, RegistrarRefusalReason> Refused<T>(GoDaddyFailure failure, RegistrarRefusalReason whenInvalid)
        where T : class
        => ValueResult<T, RegistrarRefusalReason>.Refused(ReasonOf(failure, whenInvalid));

    /// <summary>
    /// NotFound answers NotFound; every other failure is refused.
    /// </summary>
    public static ValueResult<T, RegistrarRefusalReason> ValueFailure<T>(GoDaddyFailure failure, RegistrarRefusalReason whenInvalid)
        where T : class
        => failure == GoDaddyFailure.NotFound
            ? ValueResult<T, RegistrarRefusalReason>.NotFound()
            : Refused<T>(failure, whenInvalid);

    /// <summary>
    /// Applies the same NotFound split as ValueFailure to operations that return no value.
    /// </summary>
    public static OperationResult<RegistrarRefusalReason> ActionFailure(GoDaddyFailure failure, RegistrarRefusalReason whenInvalid)
        => failure == GoDaddyFailure.NotFound
            ? OperationResult<RegistrarRefusalReason>.NotFound()
            : OperationResult<RegistrarRefusalReason>.Refused(ReasonOf(failure, whenInvalid));

    /// <summary>
    /// Refuses with AccessDenied without taking a failure, for callers that decide on their own to
    /// deny.
    /// </summary>
    public static ValueResult<T, RegistrarRefusalReason> Denied<T>()
        where T : class
        => ValueResult<T, RegistrarRefusalReason>.Refused(RegistrarRefusalReason.AccessDenied);
}

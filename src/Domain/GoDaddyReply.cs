using Renrelia.Hostpanel.Plugins.GoDaddy.Domain.Enums;

namespace Renrelia.Hostpanel.Plugins.GoDaddy.Domain;

/// <summary>
/// The outcome of one exchange with GoDaddy, which either answered as expected or gave a reason for
/// there being no answer.
/// </summary>
/// <remarks>
/// Read the failure first: a refused reply carries no answer.
/// </remarks>
internal sealed class GoDaddyReply
{
    private GoDaddyReply(GoDaddyFailure? failure) => Failure = failure;

    public GoDaddyFailure? Failure { get; }

    /// <summary>
    /// It is shared because it holds no state, so test Failure for null rather than comparing
    /// references.
    /// </summary>
    public static readonly GoDaddyReply Accepted = new(failure: null);

    public static GoDaddyReply Refused(GoDaddyFailure failure) => new(failure);
}

/// <summary>
/// The outcome of one exchange that was to come back with something: a domain, the registry status of
/// one, or the record a delete is about to destroy.
/// </summary>
/// <remarks>
/// Generic over a reference type so that <see cref="Value"/> is never null: an answer that cannot be
/// used is a <see cref="GoDaddyFailure"/>, and asking a refused reply for its value throws.
/// </remarks>
internal sealed class GoDaddyReply<T> where T : class
{
    private readonly T? _value;

    /// <summary>
    /// The factories set exactly one of value and failure, which is what lets Value throw only on a
    /// refused reply.
    /// </summary>
    private GoDaddyReply(T? value, GoDaddyFailure? failure)
    {
        _value = value;
        Failure = failure;
    }

    /// <summary>
    /// Null only on an answered reply; check it before reading Value.
    /// </summary>
    public GoDaddyFailure? Failure { get; }

    /// <exception cref="InvalidOperationException">The call was refused, so there is no answer to read.</exception>
    public T Value => _value
        ?? throw new InvalidOperationException("A refused call read nothing.");

    public static GoDaddyReply<T> Answered(T value) => new(value, failure: null);

    /// <summary>
    /// A refused reply never carries a value, even a partial one.
    /// </summary>
    public static GoDaddyReply<T> Refused(GoDaddyFailure failure) => new(value: null, failure);
}

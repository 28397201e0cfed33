// Stands in for the hosting panel's SDK (Hostpanel.Sdk), which cannot be had here: only what the plugin calls.
namespace Hostpanel.Sdk.Plugins.Results;

/// <summary>How a plugin operation ended.</summary>
public enum ResultOutcome
{
    Done,
    AlreadyDone,
    Refused,
    NotFound,
    NotSupported,
}

/// <summary>The end of an operation that gives a value: the value, or the reason there is none.</summary>
public sealed class ValueResult<TValue, TReason>
    where TReason : struct, Enum
{
    private ValueResult(ResultOutcome outcome, TValue? value, TReason? reason)
    {
        Outcome = outcome;
        Value = value;
        Reason = reason;
    }

    public ResultOutcome Outcome { get; }

    public TValue? Value { get; }

    public TReason? Reason { get; }

    public static ValueResult<TValue, TReason> Done(TValue value) => new(ResultOutcome.Done, value, null);

    public static ValueResult<TValue, TReason> AlreadyDone(TValue value) => new(ResultOutcome.AlreadyDone, value, null);

    public static ValueResult<TValue, TReason> Refused(TReason reason) => new(ResultOutcome.Refused, default, reason);

    public static ValueResult<TValue, TReason> NotFound() => new(ResultOutcome.NotFound, default, null);

    public static ValueResult<TValue, TReason> NotSupported() => new(ResultOutcome.NotSupported, default, null);
}

/// <summary>The end of an operation that gives no value, and the reason when it was refused.</summary>
public sealed class OperationResult<TReason>
    where TReason : struct, Enum
{
    private OperationResult(ResultOutcome outcome, TReason? reason)
    {
        Outcome = outcome;
        Reason = reason;
    }

    public ResultOutcome Outcome { get; }

    public TReason? Reason { get; }

    public static OperationResult<TReason> Done() => new(ResultOutcome.Done, null);

    public static OperationResult<TReason> AlreadyDone() => new(ResultOutcome.AlreadyDone, null);

    public static OperationResult<TReason> Refused(TReason reason) => new(ResultOutcome.Refused, reason);

    public static OperationResult<TReason> NotFound() => new(ResultOutcome.NotFound, null);

    public static OperationResult<TReason> NotSupported() => new(ResultOutcome.NotSupported, null);
}

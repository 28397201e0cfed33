using System.Net.Http;

namespace Renrelia.Hostpanel.Plugins.GoDaddy.Infrastructure;

/// <summary>One call to the GoDaddy API with the body and the path spelled out at the call.</summary>
/// <remarks>
/// <see cref="NotFoundIsAbsence"/> marks an operation for which a <c>404</c> reports an absence rather than a
/// failure of the call.
/// </remarks>
internal sealed record GoDaddyCall(
    string Operation,
    HttpMethod Method,
    string PathAndQuery,
    string? JsonBody = null,
    bool NotFoundIsAbsence = false)
{
    /// <summary>Prints the operation and the method only, so the path and the body stay out of any log.</summary>
    private bool PrintMembers(System.Text.StringBuilder builder)
    {
        // Only these two members are appended, so PathAndQuery and JsonBody, which may carry
        // domain names and contact data, never appear in the printed form.
        builder.Append("Operation = ").Append(Operation);
        builder.Append(", Method = ").Append(Method);
        return true;
    }
}

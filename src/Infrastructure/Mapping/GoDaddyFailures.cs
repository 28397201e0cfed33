/*
 * Maps a reduced error to a failure category, looking at the HTTP status first and then the error
 * code. Null means the error fits no known category. Funding codes count as InsufficientFunds on
 * 403, 400, 409 and 422 replies.
 */
namespace Renrelia.Hostpanel.Plugins.GoDaddy.Infrastructure.Mapping;

using System.Net;
using Renrelia.Hostpanel.Plugins.GoDaddy.Domain.Enums;

internal static class GoDaddyFailures
{
    public const string DomainNotAvailableCode = "DOMAIN_NOT_AVAILABLE";

    public const string NoPaymentProfileCode = "NO_PAYMENT_PROFILE";

    public const string BillingDeclinedCode = "BILLING_DECLINED";

    public const string InvalidBodyCode = "INVALID_BODY";

    private const string ContactPath = "contact";

    /// <summary>
    /// A 404 means NotFound only when the caller says absence is known; otherwise it gives null. A
    /// 409 with no recognized code still counts as StateConflict.
    /// </summary>
    public static GoDaddyFailure? Classify(GoDaddyError error, bool absenceIsKnown) =>
        error.Status switch
        {
            HttpStatusCode.Unauthorized => GoDaddyFailure.AccessDenied,
            HttpStatusCode.Forbidden => IsFundingCode(error.Code) ? GoDaddyFailure.InsufficientFunds : GoDaddyFailure.AccessDenied,
            HttpStatusCode.NotFound => absenceIsKnown ? GoDaddyFailure.NotFound : null,
            HttpStatusCode.Conflict => ClassifyRefusal(error) ?? GoDaddyFailure.StateConflict,
            HttpStatusCode.BadRequest or HttpStatusCode.UnprocessableEntity => ClassifyRefusal(error),
            _ => null,
        };

    private static bool IsFundingCode(string? code) => code is NoPaymentProfileCode or BillingDeclinedCode;

    /// <summary>
    /// Funding codes win over every other code. INVALID_BODY becomes ContactInvalid when any path
    /// starts with "contact", compared ordinally: "contactAdmin.email" matches, "Contact" does not.
    /// </summary>
    private static GoDaddyFailure? ClassifyRefusal(GoDaddyError error)
    {
        if (IsFundingCode(error.Code))
        {
            return GoDaddyFailure.InsufficientFunds;
        }

        return error.Code switch
        {
            DomainNotAvailableCode => GoDaddyFailure.DomainUnavailable,
            InvalidBodyCode => error.FieldPaths.Any(path => path.StartsWith(ContactPath, StringComparison.Ordinal))
                ? GoDaddyFailure.ContactInvalid
                : GoDaddyFailure.InvalidRequest,
            _ => null,
        };
    }
}

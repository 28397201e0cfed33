/*
 * Tests the error path in three steps. GoDaddyErrorReader turns a status and a raw body into a
 * GoDaddyError, and GoDaddyFailures.Classify maps that to a GoDaddyFailure or to null.
 * GoDaddyOutcomes.ReasonOf then maps the failure to the refusal reason the host receives. An
 * expected empty string stands for a null classification.
 */
using System.Net;
using Hostpanel.Sdk.Plugins.Enums;
using Renrelia.Hostpanel.Plugins.GoDaddy.Application;
using Renrelia.Hostpanel.Plugins.GoDaddy.Domain.Enums;
using Renrelia.Hostpanel.Plugins.GoDaddy.Infrastructure.Mapping;
using Xunit;

namespace Renrelia.Hostpanel.Plugins.GoDaddy.Tests;

/// <summary>How an error answer is read, classified into a failure, and turned into a refusal reason.</summary>
public sealed class GoDaddyFailuresTests
{
    /// <summary>
    /// The same INVALID_BODY code splits on the field path: a consent path under 422 is an invalid
    /// request, and a contact path under 400 is an invalid contact.
    /// </summary>
    [Theory]
    [InlineData(HttpStatusCode.UnprocessableEntity, "consent.agreementKeys", nameof(GoDaddyFailure.InvalidRequest))]
    [InlineData(HttpStatusCode.BadRequest, "contactRegistrant.email", nameof(GoDaddyFailure.ContactInvalid))]
    public void InvalidBodyIsAnInvalidRequestOrAnInvalidContact(HttpStatusCode status, string path, string expected)
    {
        var error = new GoDaddyError(status, GoDaddyFailures.InvalidBodyCode, path.Length == 0 ? [] : [path]);

        Assert.Equal(expected, GoDaddyFailures.Classify(error, absenceIsKnown: false).ToString());
    }

    /// <summary>
    /// The status decides first, so a 401 is access denied whatever the body, and a 405 with
    /// INVALID_BODY gives null. A known code wins over a contact field path, as BILLING_DECLINED
    /// shows. Lower-case "invalid_body" and a non-JSON body both give null. A 404 becomes NotFound
    /// only when the caller says absence is known.
    /// </summary>
    [Theory]
    [InlineData(HttpStatusCode.Unauthorized, "", true, nameof(GoDaddyFailure.AccessDenied))]
    [InlineData(HttpStatusCode.Forbidden, """{"code":"ACCESS_DENIED"}""", true, nameof(GoDaddyFailure.AccessDenied))]
    [InlineData(HttpStatusCode.Forbidden, """{"code":"NO_PAYMENT_PROFILE"}""", true, nameof(GoDaddyFailure.InsufficientFunds))]
    [InlineData(HttpStatusCode.UnprocessableEntity, """{"code":"BILLING_DECLINED","fields":[{"path":"contactAdmin"}]}""", true, nameof(GoDaddyFailure.InsufficientFunds))]
    [InlineData(HttpStatusCode.UnprocessableEntity, """{"code":"DOMAIN_NOT_AVAILABLE"}""", true, nameof(GoDaddyFailure.DomainUnavailable))]
    [InlineData(HttpStatusCode.UnprocessableEntity, """{"code":"invalid_body","fields":[{"path":"contactAdmin"}]}""", true, "")]
    [InlineData(HttpStatusCode.UnprocessableEntity, "not json", true, "")]
    [InlineData(HttpStatusCode.Conflict, """{"code":"SOMETHING_ELSE"}""", true, nameof(GoDaddyFailure.StateConflict))]
    [InlineData(HttpStatusCode.NotFound, "", true, nameof(GoDaddyFailure.NotFound))]
    [InlineData(HttpStatusCode.NotFound, "", false, "")]
    [InlineData(HttpStatusCode.MethodNotAllowed, """{"code":"INVALID_BODY"}""", true, "")]
    public void ErrorAnswersClassifyByStatusThenByAWellFormedCode(
        HttpStatusCode status, string body, bool absenceIsKnown, string expected)
    {
        var failure = GoDaddyFailures.Classify(GoDaddyErrorReader.Read(status, body), absenceIsKnown);

        Assert.Equal(expected, failure?.ToString() ?? "");
    }

    [Theory]
    [InlineData(nameof(GoDaddyFailure.DomainUnavailable), RegistrarRefusalReason.Unavailable)]
    [InlineData(nameof(GoDaddyFailure.ContactInvalid), RegistrarRefusalReason.InvalidContact)]
    [InlineData(nameof(GoDaddyFailure.InsufficientFunds), RegistrarRefusalReason.InsufficientFunds)]
    [InlineData(nameof(GoDaddyFailure.AccessDenied), RegistrarRefusalReason.AccessDenied)]
    [InlineData(nameof(GoDaddyFailure.InvalidRequest), RegistrarRefusalReason.Other)]
    [InlineData(nameof(GoDaddyFailure.StateConflict), RegistrarRefusalReason.ProviderRejected)]
    public void EachFailureHasItsReasonAndAnInvalidRequestTheOperationsOwn(
        string failure, RegistrarRefusalReason expected)
    {
        // InvalidRequest has no reason of its own and takes the fallback passed in, here Other.
        Assert.Equal(expected, GoDaddyOutcomes.ReasonOf(Enum.Parse<GoDaddyFailure>(failure), RegistrarRefusalReason.Other));
    }
}

using System.Net;
using Renrelia.Hostpanel.Plugins.GoDaddy.Domain.Enums;
using Renrelia.Hostpanel.Plugins.GoDaddy.Infrastructure.Mapping;
using Xunit;

namespace Renrelia.Hostpanel.Plugins.GoDaddy.Tests;

/// <summary>How an error answer is read and classified into a failure.</summary>
public sealed class GoDaddyFailuresTests
{
    [Theory]
    [InlineData(HttpStatusCode.BadRequest, "", nameof(GoDaddyFailure.InvalidRequest))]
    [InlineData(HttpStatusCode.UnprocessableEntity, "consent.agreementKeys", nameof(GoDaddyFailure.InvalidRequest))]
    [InlineData(HttpStatusCode.BadRequest, "contactRegistrant.email", nameof(GoDaddyFailure.ContactInvalid))]
    [InlineData(HttpStatusCode.UnprocessableEntity, "contactAdmin", nameof(GoDaddyFailure.ContactInvalid))]
    public void InvalidBodyIsAnInvalidRequestOrAnInvalidContact(HttpStatusCode status, string path, string expected)
    {
        var error = new GoDaddyError(status, GoDaddyFailures.InvalidBodyCode, path.Length == 0 ? [] : [path]);

        Assert.Equal(expected, GoDaddyFailures.Classify(error, absenceIsKnown: false).ToString());
    }
}

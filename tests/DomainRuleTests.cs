/*
 * Checks the plugin's pure rule classes one by one, each with rows of input and the exact value
 * expected back, so no HTTP call is made. The rules are connection settings, consent addresses,
 * host names, nameserver lists, DNS record names, record comparison and replacement, record
 * acceptance, and status words. Throughout, an expected null means the input was refused outright
 * rather than repaired.
 */
using Hostpanel.Sdk.Plugins.Enums;
using Hostpanel.Sdk.Plugins.Registrar;
using Renrelia.Hostpanel.Plugins.GoDaddy.Domain;
using Renrelia.Hostpanel.Plugins.GoDaddy.Domain.Enums;
using Xunit;
using static Renrelia.Hostpanel.Plugins.GoDaddy.Tests.PluginHarness;

namespace Renrelia.Hostpanel.Plugins.GoDaddy.Tests;

/// <summary>The rules on credentials, addresses, names, records and status words that the jobs rest on.</summary>
public sealed class DomainRuleTests
{
    /// <summary>
    /// Traced rows: a padded key is accepted and gives the production base. Test mode picks the OTE
    /// host. A given URL must be https on the chosen environment's host, where case does not
    /// matter, with no path and no port. A production URL with test mode on is refused. A secret
    /// holding a line break is refused, and so is a null or empty key.
    /// </summary>
    [Theory]
    [InlineData(" key1 ", "secret_1", null, false, "https://api.godaddy.com/")]
    [InlineData("key1", "secret-1", null, true, "https://api.ote-godaddy.com/")]
    [InlineData("key1", "secret1", "https://API.GODADDY.COM", false, "https://api.godaddy.com/")]
    [InlineData("key1", "secret1", "https://api.godaddy.com", true, null)]
    [InlineData("key1", "secret1", "http://api.godaddy.com/", false, null)]
    [InlineData("key1", "secret1", "https://api.godaddy.com/v1", false, null)]
    [InlineData("key1", "secret1", "https://api.godaddy.com:8443/", false, null)]
    [InlineData("key1", "secret1\r\nX-Other: 1", null, false, null)]
    [InlineData(null, "secret1", null, false, null)]
    [InlineData("", "secret1", null, false, null)]
    public void ConnectionNeedsCredentialsOfGoDaddysShapeAndItsEnvironmentsHost(
        string? key, string? secret, string? apiUrl, bool testMode, string? expectedBase)
    {
        var connection = GoDaddyConnection.TryCreate(new RegistrarConnection(key, secret, apiUrl, null, testMode));

        // A refused connection is null, so connection?.BaseUri gives null and matches the rows
        // that expect no base.
        Assert.Equal(expectedBase, connection?.BaseUri.ToString());
    }

    /// <summary>
    /// Padding is trimmed and IPv6 comes back in lower case. "10.1" is refused although
    /// IPAddress.TryParse accepts such shorthand, so the rule is stricter than the stub's check of
    /// agreedBy. A list of two addresses and an empty text are refused too.
    /// </summary>
    [Theory]
    [InlineData(" 192.0.2.10 ", "192.0.2.10")]
    [InlineData("2001:DB8::1", "2001:db8::1")]
    [InlineData("10.1", null)]
    [InlineData("192.0.2.10, 192.0.2.11", null)]
    [InlineData("", null)]
    public void ConsentAddressIsAFullIpv4OrAnIpv6Address(string text, string? expected)
    {
        Assert.Equal(expected, GoDaddyConsentAddress.TryParse(text));
    }

    /// <summary>
    /// Normalizing trims, lower-cases and drops one trailing root dot. A single label, an empty
    /// label, a leading hyphen and an underscore each give null.
    /// </summary>
    [Theory]
    [InlineData(" Example.COM. ", "example.com")]
    [InlineData("localhost", null)]
    [InlineData("a..b.com", null)]
    [InlineData("-a.com", null)]
    [InlineData("a_b.com", null)]
    public void HostNamesNormalizeToLowerCaseLabels(string text, string? expected)
    {
        Assert.Equal(expected, GoDaddyHostName.Normalize(text));
    }

    /// <summary>
    /// The servers are compared after normalizing, so "NS1.a.com" and "ns1.a.com." count as a
    /// repeat. One bad entry or a fourteenth server nulls the whole list rather than dropping the
    /// offender.
    /// </summary>
    [Fact]
    public void NameserverListsFailWholeOnABadRepeatedOrFourteenthServer()
    {
        Assert.Equal(["ns1.a.com", "ns2.a.com"], GoDaddyHostName.NormalizeServers(["NS1.a.com.", "ns2.a.com"]));
        Assert.Null(GoDaddyHostName.NormalizeServers(["NS1.a.com", "ns1.a.com."]));
        Assert.Null(GoDaddyHostName.NormalizeServers(["ns1.a.com", "bad"]));
        Assert.Null(GoDaddyHostName.NormalizeServers(Enumerable.Range(1, 14).Select(n => $"ns{n}.a.com")));
    }

    /// <summary>
    /// Record names accept the apex "@", underscore labels and a "*." wildcard, none of which a
    /// host name allows. A space, a trailing dot or an empty name is refused.
    /// </summary>
    [Theory]
    [InlineData("@", true)]
    [InlineData("_dmarc", true)]
    [InlineData("*.shop", true)]
    [InlineData("a b", false)]
    [InlineData("www.", false)]
    [InlineData("", false)]
    public void RecordNamesAreRelativeLabelsTheApexOrAWildcard(string host, bool expected)
    {
        Assert.Equal(expected, GoDaddyHostName.IsRecordName(host));
    }

    [Fact]
    public void SameRecordsIgnoreHostCaseAndTrailingDotsButNotTxtCaseOrMxPriority()
    {
        // Host and value compare without regard to case or trailing dot. TXT values, MX priority
        // and record type still have to match.
        Assert.True(GoDaddyDnsRecords.Same(Record("WWW", "Host.Example.com."), Record("www", "host.example.com")));
        Assert.False(GoDaddyDnsRecords.Same(Record("@", "v=spf1", RegistrarDnsRecordType.Txt),
            Record("@", "V=SPF1", RegistrarDnsRecordType.Txt)));
        Assert.False(GoDaddyDnsRecords.Same(Record("@", "mx.a.com", RegistrarDnsRecordType.Mx, priority: 10),
            Record("@", "mx.a.com", RegistrarDnsRecordType.Mx, priority: 20)));
        Assert.False(GoDaddyDnsRecords.Same(Record("www", "192.0.2.1"), Record("www", "192.0.2.1", RegistrarDnsRecordType.Aaaa)));
    }

    [Fact]
    public void SatisfiesAsksTheTtlOnlyWhenOneIsWanted()
    {
        // The second record is the wanted one: a wanted TTL of 0 matches the held 3600, while a
        // wanted 600 does not.
        Assert.True(GoDaddyDnsRecords.Satisfies(Record("www", "192.0.2.1", ttl: 3600), Record("www", "192.0.2.1", ttl: 0)));
        Assert.False(GoDaddyDnsRecords.Satisfies(Record("www", "192.0.2.1", ttl: 3600), Record("www", "192.0.2.1", ttl: 600)));
    }

    [Fact]
    public void ReplaceSwapsTheFirstMatchInPlaceAndNeverHoldsTheUpdateTwice()
    {
        RegistrarDnsRecord x = Record("www", "192.0.2.1"), y = Record("www", "192.0.2.2"), z = Record("www", "192.0.2.3");

        // [x, x, y] with x replaced by z: the first x becomes z in place and the second x is
        // dropped, giving [z, y].
        Assert.Equal([z, y], GoDaddyDnsRecords.Replace([x, x, y], x, z));
        // Replacing x with y when y is already held leaves a single y, not two.
        Assert.Equal([y], GoDaddyDnsRecords.Replace([x, y], x, y));
        // With no match nothing is swapped and z is not appended.
        Assert.Equal([y], GoDaddyDnsRecords.Replace([y], x, z));
    }

    [Fact]
    public void AcceptableRecordsHaveASupportedTypeAValueAndAnMxPriority()
    {
        // An MX record needs a priority from 0 through 65535: none at all or 65536 is refused. SRV
        // is refused as a type, and so are a blank value and a negative TTL.
        Assert.True(GoDaddyDnsRecords.IsAcceptable(Record("@", "mx.a.com", RegistrarDnsRecordType.Mx, priority: 0)));
        Assert.False(GoDaddyDnsRecords.IsAcceptable(Record("@", "mx.a.com", RegistrarDnsRecordType.Mx)));
        Assert.False(GoDaddyDnsRecords.IsAcceptable(Record("@", "mx.a.com", RegistrarDnsRecordType.Mx, priority: 65536)));
        Assert.False(GoDaddyDnsRecords.IsAcceptable(Record("@", "0 5 5060 sip.a.com", RegistrarDnsRecordType.Srv)));
        Assert.False(GoDaddyDnsRecords.IsAcceptable(Record("www", " ")));
        Assert.False(GoDaddyDnsRecords.IsAcceptable(Record("www", "192.0.2.1", ttl: -1)));
    }

    /// <summary>
    /// Only the exact upper-case "ACTIVE" is active. Lower case, null and words not listed fall to
    /// pending, while CANCELLED and FAILED_REGISTRATION are failed.
    /// </summary>
    [Theory]
    [InlineData("ACTIVE", nameof(GoDaddyDomainStatus.Active))]
    [InlineData("active", nameof(GoDaddyDomainStatus.Pending))]
    [InlineData(null, nameof(GoDaddyDomainStatus.Pending))]
    [InlineData("RESTORABLE", nameof(GoDaddyDomainStatus.Pending))]
    [InlineData("CANCELLED", nameof(GoDaddyDomainStatus.Failed))]
    [InlineData("FAILED_REGISTRATION", nameof(GoDaddyDomainStatus.Failed))]
    public void StatusWordsAreActiveFailedOrElsePending(string? word, string expected)
    {
        Assert.Equal(expected, GoDaddyStatusWords.Parse(word).ToString());
    }
}

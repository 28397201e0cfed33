/*
 * Checks whether stored connection settings reach the registrar account by validating them and
 * sending one small domain-list request, then maps what happens onto the panel's connection-test
 * outcomes. Settings that fail validation give InvalidSettings without any request. A reply whose
 * failure is AccessDenied gives AccessDenied, and any other reply failure gives CouldNotConnect.
 * Only the two listed exception types are caught and logged; any other exception reaches the
 * caller.
 */
using Hostpanel.Sdk.Plugins.Enums;
using Hostpanel.Sdk.Plugins.Provisioning;
using Hostpanel.Sdk.Plugins.Registrar;
using Renrelia.Hostpanel.Plugins.GoDaddy.Application.Interfaces;
using Renrelia.Hostpanel.Plugins.GoDaddy.Domain;
using Microsoft.Extensions.Logging;

namespace Renrelia.Hostpanel.Plugins.GoDaddy.Application;

/// <summary>
/// Proves that a connection reaches a GoDaddy account.
/// </summary>
internal sealed class GoDaddyAccountOperations
{
    private readonly IGoDaddyApi _api;
    private readonly ILogger _logger;

    public GoDaddyAccountOperations(IGoDaddyApi api, ILogger logger)
    {
        _api = api;
        _logger = logger;
    }

    public async Task<PanelConnectionTestResult> TestConnectionAsync(
        RegistrarTestConnectionContext context,
        CancellationToken ct)
    {
        // A null result means the settings cannot be used at all, so the test stops here.
        var connection = GoDaddyConnection.TryCreate(context.Connection);
        if (connection is null)
        {
            return PanelConnectionTestResult.Failed(PanelConnectionOutcome.InvalidSettings);
        }

        try
        {
            // A null marker asks for the list from its start, and ConnectionProbeSize keeps the
            // request small; the rows are ignored, because only success or failure matters.
            var reply = await _api.ListDomainsAsync(connection, null, GoDaddyLimits.ConnectionProbeSize, ct);
            return reply.Failure is null
                ? PanelConnectionTestResult.Connected()
                : PanelConnectionTestResult.Failed(reply.Failure == Domain.Enums.GoDaddyFailure.AccessDenied
                    ? PanelConnectionOutcome.AccessDenied
                    : PanelConnectionOutcome.CouldNotConnect);
        }
        catch (Exception exception) when (
            exception is GoDaddyUnavailableException or GoDaddyUnexpectedReplyException)
        {
            // Only the exception's type name is logged, not its message or the connection details.
            _logger.LogWarning("The GoDaddy connection test failed with {ExceptionType}.",
                exception.GetType().Name);
            return PanelConnectionTestResult.Failed(PanelConnectionOutcome.CouldNotConnect);
        }
    }
}

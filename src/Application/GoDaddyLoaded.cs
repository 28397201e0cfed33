/*
 * Carries the outcome of loading a domain: either the connection, parsed name and value that were
 * read, or only the failure. Callers check Failure before reading Connection, Name or Value.
 */
using System;
using Renrelia.Hostpanel.Plugins.GoDaddy.Domain;
using Renrelia.Hostpanel.Plugins.GoDaddy.Domain.Enums;

namespace Renrelia.Hostpanel.Plugins.GoDaddy.Application;

/// <summary>The two ways a domain lookup can end: a reply, or a read that failed before it could.</summary>
internal sealed class GoDaddyLoaded<T>
    where T : class
{
    private readonly GoDaddyConnection _connection;
    private readonly GoDaddyDomainName _name;
    private readonly GoDaddyReply<T> _reply;

    private GoDaddyLoaded(GoDaddyConnection connection, GoDaddyDomainName name, GoDaddyReply<T> reply)
    {
        _connection = connection;
        _name = name;
        _reply = reply;
    }

    public GoDaddyFailure? Failure => _reply.Failure;

    /// <summary>
    /// Null only on an instance built by Failed, so reading it after a failed read throws instead
    /// of handing back null. Name below works the same way.
    /// </summary>
    public GoDaddyConnection Connection => _connection ?? throw NothingLoaded();

    public GoDaddyDomainName Name => _name ?? throw NothingLoaded();

    public T Value => _reply.Value;

    public static GoDaddyLoaded<T> Found(GoDaddyConnection connection, GoDaddyDomainName name, T value) =>
        new(connection, name, GoDaddyReply<T>.Answered(value));

    /// <summary>
    /// A failed read keeps no connection or name, which is why those two getters can throw.
    /// </summary>
    public static GoDaddyLoaded<T> Failed(GoDaddyFailure failure) => new(null, null, GoDaddyReply<T>.Refused(failure));

    private static InvalidOperationException NothingLoaded() =>
        new("The read failed, so there is nothing loaded.");
}

/*
 * Defines the support messages: sending a categorized message, reading the inbox and replying to a
 * ticket, each carrying the activation token.
 */
using System;

namespace Zentador.Licensing.Contracts;

public sealed record SupportMessageRequest(
    string ActivationToken,
    string Category,
    string Message,
    string AppVersion);

/// <summary>
/// AutoReply defaults to null, so it may be left out.
/// </summary>
public sealed record SupportMessageResponse(
    Guid MessageId,
    bool Accepted,
    string? AutoReply = null);

public sealed record SupportInboxRequest(string ActivationToken);

public sealed record SupportTicketReplyRequest(
    string ActivationToken,
    Guid MessageId,
    string Message);

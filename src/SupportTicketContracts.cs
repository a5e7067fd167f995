/*
 * Immutable records for support ticket traffic: a close request carrying an activation token and
 * message id, its accepted result, and an inbox of threads, each with its replies.
 */
using System;
using System.Collections.Generic;

namespace Zentador.Licensing.Contracts;

public sealed record SupportTicketCloseRequest(
    string ActivationToken,
    Guid MessageId);

public sealed record SupportTicketActionResponse(
    Guid MessageId,
    bool Accepted);

public sealed record SupportInboxResponse(
    IReadOnlyList<SupportThreadItem> Threads,
    bool HasMoreUnread = false);

/// <summary>
/// Closed defaults to false and ClosedBy to null when they are omitted.
/// </summary>
public sealed record SupportThreadItem(
    Guid MessageId,
    string Category,
    string Message,
    DateTimeOffset CreatedAtUtc,
    bool Resolved,
    IReadOnlyList<SupportReplyItem> Replies,
    bool Closed = false,
    string? ClosedBy = null);

public sealed record SupportReplyItem(
    Guid ReplyId,
    string Body,
    string AuthorType,
    string? AuthorLabel,
    DateTimeOffset CreatedAtUtc);

/*
 * Immutable positional records for two exchanges: sending a diagnostic report with runtime and
 * exception details, and requesting economic calendar events for a date range under an activation
 * token.
 */
namespace Zentador.Licensing.Contracts;

public sealed record DiagnosticReportRequest(
    Guid ReportId,
    DateTimeOffset OccurredAtUtc,
    string Source,
    string AppVersion,
    string OsDescription,
    string FrameworkDescription,
    string ProcessArchitecture,
    string ExceptionType,
    string Message,
    string Details);

public sealed record DiagnosticReportResponse(
    Guid ReportId,
    bool Accepted);

public sealed record EconomicCalendarRequest(
    string ActivationToken,
    DateOnly StartDate,
    DateOnly EndDate);

/// <summary>
/// NextProviderRefreshUtc is nullable, so a response may carry no next refresh time.
/// </summary>
public sealed record EconomicCalendarResponse(
    IReadOnlyList<EconomicCalendarEventDto> Events,
    DateTimeOffset RefreshedAtUtc,
    DateTimeOffset? NextProviderRefreshUtc,
    bool IsStale);

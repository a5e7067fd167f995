/*
 * Holds one economic-calendar release as an immutable record. It carries descriptive text about
 * the indicator, the scheduled date and time, its figures, and the currency and market it belongs
 * to. Every property is init-only, so values are set once through an object initializer or a
 * with-expression.
 */
namespace Zentador.Licensing.Contracts;

/// <summary>
/// The empty parameter list gives only a parameterless constructor. Record equality compares each
/// property, and SourceTypes is compared by list reference rather than by its items.
/// </summary>
public sealed record EconomicCalendarEventDto()
{
    public int Id { get; init; }
    public int EventId { get; init; }
    public string EventName { get; init; } = string.Empty;
    public string EventNameFa { get; init; } = string.Empty;
    public string Abbreviation { get; init; } = string.Empty;
    public string Measures { get; init; } = string.Empty;
    public string UsualEffect { get; init; } = string.Empty;
    public string UsualEffectCrypto { get; init; } = string.Empty;
    public string UsualEffectEnergy { get; init; } = string.Empty;
    public string UsualEffectMetals { get; init; } = string.Empty;
    public string Frequently { get; init; } = string.Empty;
    public string ForexFactoryNote { get; init; } = string.Empty;
    public string WhyTraderCares { get; init; } = string.Empty;
    public string AlsoCalled { get; init; } = string.Empty;
    public string SourceName { get; init; } = string.Empty;
    public string SourceLink { get; init; } = string.Empty;

    public DateOnly Date { get; init; }
    public TimeOnly Time { get; init; }
    public string Impact { get; init; } = string.Empty;
    /// <summary>
    /// Figures are held as text, and no numeric parsing or validation happens in this record.
    /// </summary>
    public string Actual { get; init; } = string.Empty;
    public string Forecast { get; init; } = string.Empty;
    public string Previous { get; init; } = string.Empty;
    public string Revised { get; init; } = string.Empty;
    /// <summary>
    /// Null when not set, unlike Date, which falls back to DateOnly.MinValue.
    /// </summary>
    public DateOnly? NextRelease { get; init; }

    public string CurrencyName { get; init; } = string.Empty;
    public string CurrencySymbol { get; init; } = string.Empty;
    public string CurrencyMarket { get; init; } = string.Empty;
    /// <summary>
    /// Unlike the strings above, these three have no initializer, so they stay null unless set.
    /// </summary>
    public string ImpactCrypto { get; init; }
    public string ImpactEnergy { get; init; }
    public string ImpactMetal { get; init; }
    public IReadOnlyList<string> SourceTypes { get; init; } = [];
}

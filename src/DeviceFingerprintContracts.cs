/*
 * Decides whether two hardware fingerprint snapshots describe the same device. Compare scores only
 * snapshots at version 4. Each of six hashed signals has a weight, and it counts toward the
 * baseline only when its saved hash is 64 hex digits. A valid, equal current hash adds that
 * weight, and for four signals it also adds a strong anchor. A same-device verdict needs at least
 * two anchors plus either a matched weight of 70 or a ratio of 0.80.
 */
using System;
using System.Linq;

namespace Zentador.Licensing.Contracts;

public sealed record DeviceFingerprintSnapshot
{
    public const int MultiSignalVersion = 4;

    public int Version { get; init; } = MultiSignalVersion;

    public string SystemUuidHash { get; init; } = string.Empty;

    public string BaseboardHash { get; init; } = string.Empty;

    public string BiosHash { get; init; } = string.Empty;

    public string CpuHash { get; init; } = string.Empty;

    public string TpmHash { get; init; } = string.Empty;

    public string DiskHash { get; init; } = string.Empty;
}

public sealed record DeviceFingerprintMatchResult(
    bool IsSameDevice,
    int MatchedWeight,
    int BaselineWeight,
    int MatchedStrongAnchors,
    double MatchRatio);

public static class DeviceFingerprintMatcher
{
    public const int SameDeviceScore = 70;
    public const double FallbackRatio = 0.80;
    public const int MinimumStrongAnchors = 2;

    public static DeviceFingerprintMatchResult Compare(
        DeviceFingerprintSnapshot baseline,
        DeviceFingerprintSnapshot current)
    {
        ArgumentNullException.ThrowIfNull(baseline);
        ArgumentNullException.ThrowIfNull(current);

        // Any other version on either side returns an all-zero, not-same result without reading a
        // hash.
        if (baseline.Version != DeviceFingerprintSnapshot.MultiSignalVersion ||
            current.Version != DeviceFingerprintSnapshot.MultiSignalVersion)
        {
            return new DeviceFingerprintMatchResult(false, 0, 0, 0, 0);
        }

        // When every saved hash is valid, the weights sum to 100. The strong anchors are system
        // UUID, baseboard, BIOS and TPM.
        var pairs = new[]
        {
            new Signal(baseline.SystemUuidHash, current.SystemUuidHash, 35, IsStrongAnchor: true),
            new Signal(baseline.BaseboardHash, current.BaseboardHash, 25, IsStrongAnchor: true),
            new Signal(baseline.BiosHash, current.BiosHash, 15, IsStrongAnchor: true),
            new Signal(baseline.CpuHash, current.CpuHash, 10, IsStrongAnchor: false),
            new Signal(baseline.TpmHash, current.TpmHash, 10, IsStrongAnchor: true),
            new Signal(baseline.DiskHash, current.DiskHash, 5, IsStrongAnchor: false)
        };
        var baselineWeight = 0;
        var matchedWeight = 0;
        var strongAnchors = 0;

        foreach (var (savedValue, currentValue, weight, strongAnchor) in pairs)
        {
            // A missing or malformed saved hash leaves the baseline entirely, so a device with no
            // such value is not penalised.
            if (!TryNormalizeHash(savedValue, out var savedHash))
            {
                continue;
            }

            baselineWeight += weight;
            // Both hashes are normalized first, so letter case and surrounding whitespace never
            // cause a mismatch.
            if (!TryNormalizeHash(currentValue, out var candidateHash) ||
                !string.Equals(savedHash, candidateHash, StringComparison.Ordinal))
            {
                continue;
            }

            matchedWeight += weight;
            if (strongAnchor)
            {
                strongAnchors++;
            }
        }

        // Example: the baseline holds only UUID and baseboard (60), and both match, so matched is
        // 60, which is below 70. The ratio is 1.0 and there are two anchors, so the result is the
        // same device.
        var ratio = baselineWeight == 0
            ? 0
            : (double)matchedWeight / baselineWeight;
        // Example: with a full baseline of 100, a match on UUID, BIOS and CPU gives 60 and two
        // anchors, but the ratio is 0.6, so the result is not the same device.
        var isSameDevice = strongAnchors >= MinimumStrongAnchors &&
                           (matchedWeight >= SameDeviceScore || ratio >= FallbackRatio);

        return new DeviceFingerprintMatchResult(
            isSameDevice,
            matchedWeight,
            baselineWeight,
            strongAnchors,
            ratio);
    }

    /// <summary>
    /// Trims and uppercases the value and accepts it only if exactly 64 hex digits remain; on
    /// failure, normalized stays empty.
    /// </summary>
    public static bool TryNormalizeHash(string? value, out string normalized)
    {
        normalized = string.Empty;

        if (string.IsNullOrWhiteSpace(value))
        {
            return false;
        }

        var candidate = value.Trim().ToUpperInvariant();
        if (candidate.Length != 64 ||
            candidate.Any(static c => !Uri.IsHexDigit(c)))
        {
            return false;
        }

        normalized = candidate;
        return true;
    }

    private sealed record Signal(
        string Baseline,
        string Current,
        int Weight,
        bool IsStrongAnchor);
}

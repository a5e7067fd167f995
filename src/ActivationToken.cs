/*
 * Holds the activation payload and the checks that decide which features it grants. HasFeature
 * treats tokens below version 2 as Core-only; otherwise it requires a matching, unexpired claim
 * for each non-Core bit requested. HasValidV2Shape checks that version 2 claims agree with the
 * Features mask and the token's dates. CommercialLicenseRules accepts only fixed-term and
 * perpetual entitlement types.
 */
namespace Zentador.Licensing.Contracts;

public sealed record ActivationTokenPayload
{
    public int TokenVersion { get; init; } = ActivationTokenVersions.Current;
    public required Guid EntitlementId { get; init; }
    public Guid? LicenseId { get; init; }
    public required Guid ActivationId { get; init; }
    public Guid? DeviceId { get; init; }
    public Guid? CustomerId { get; init; }
    public required string ProductCode { get; init; }
    public required int ProductGeneration { get; init; }
    public required LicenseEntitlementType EntitlementType { get; init; }
    public required LicenseGrantSource GrantSource { get; init; }
    public ZentadorFeature Features { get; init; } = ZentadorFeature.Core;
    public IReadOnlyList<ActivationFeatureClaim> FeatureClaims { get; init; } = Array.Empty<ActivationFeatureClaim>();
    public string? PerpetualFallbackToken { get; init; }

    public bool HasFeature(ZentadorFeature feature, DateTimeOffset? effectiveNow = null)
    {
        if (feature == ZentadorFeature.None)
        {
            return false;
        }

        // Older tokens carry no claims, so only a plain Core query can succeed; Core combined with
        // any other flag returns false.
        if (TokenVersion < 2)
        {
            return feature == ZentadorFeature.Core && Features.HasFlag(ZentadorFeature.Core);
        }

        // Core is judged by the Features mask, but every other requested bit is decided only by
        // FeatureClaims, never by Features.
        var wanted = feature & ~ZentadorFeature.Core;
        if (feature.HasFlag(ZentadorFeature.Core) && !Features.HasFlag(ZentadorFeature.Core))
        {
            return false;
        }

        foreach (var bit in EnumerateSingleBits(wanted))
        {
            var claim = FeatureClaims.FirstOrDefault(x => x.Feature == bit);
            // Without effectiveNow, expiry is ignored; with it, a claim expiring exactly at now
            // already counts as lapsed.
            if (claim is null || effectiveNow is { } now && claim.EffectiveExpiresAtUtc <= now)
            {
                return false;
            }
        }

        return true;
    }

    public bool HasValidV2Shape()
    {
        // Only version 2 qualifies, Core must be set, and more than 64 claims is rejected
        // outright.
        if (TokenVersion != 2 || !Features.HasFlag(ZentadorFeature.Core) || FeatureClaims.Count > 64)
        {
            return false;
        }

        var seen = new HashSet<ZentadorFeature>();
        var aggregate = ZentadorFeature.Core;
        foreach (var claim in FeatureClaims)
        {
            var raw = (long)claim.Feature;
            // Each claim must name one flag above Core, once: raw 6 gives 6 & 5 = 4, not zero, so
            // a two-bit claim fails.
            if (raw <= (long)ZentadorFeature.Core || (raw & (raw - 1L)) != 0L || !seen.Add(claim.Feature))
            {
                return false;
            }

            // A claim must expire strictly after issuance and no later than the entitlement expiry
            // when one is set.
            if (claim.EffectiveExpiresAtUtc <= IssuedAtUtc ||
                EntitlementExpiresAtUtc is { } parentExpiry &&
                claim.EffectiveExpiresAtUtc > parentExpiry)
            {
                return false;
            }

            aggregate |= claim.Feature;
        }

        // Features must equal Core plus the union of claim bits, so an unclaimed mask bit fails;
        // claims also need a CustomerId or the default entitlement type.
        return FeatureClaims.Count switch
        {
            0 => Features == aggregate,
            _ => (CustomerId is not null || EntitlementType == default) &&
                 Features == aggregate
        };
    }

    private static IEnumerable<ZentadorFeature> EnumerateSingleBits(ZentadorFeature value)
    {
        // Clears each found bit so the loop ends once none remain; bit > 0 stops at the sign bit.
        // Value 5 yields 1 then 4.
        for (long raw = (long)value, bit = 1; raw != 0 && bit > 0; bit <<= 1)
        {
            if ((raw & bit) != 0)
            {
                raw &= ~bit;
                yield return (ZentadorFeature)bit;
            }
        }
    }

    public required string DeviceHash { get; init; }
    public int DeviceFingerprintVersion { get; init; } = ZentadorDeviceFingerprint.CurrentVersion;
    public DeviceFingerprintSnapshot? DeviceFingerprint { get; init; }
    public required DateTimeOffset IssuedAtUtc { get; init; }
    public required DateTimeOffset LeaseExpiresAtUtc { get; init; }
    public required DateTimeOffset OfflineGraceUntilUtc { get; init; }
    public DateTimeOffset? EntitlementExpiresAtUtc { get; init; }
    public required int MaxActiveDevices { get; init; }
}

public sealed record ActivationFeatureClaim
{
    public required ZentadorFeature Feature { get; init; }
    public required DateTimeOffset EffectiveExpiresAtUtc { get; init; }
}

public static class CommercialLicenseRules
{
    public static bool IsValid(LicenseEntitlementType type) =>
        type is LicenseEntitlementType.FixedTerm or LicenseEntitlementType.Perpetual;
}

/*
 * Builds shared test inputs: JSON using the web defaults, a fixed clock, a valid v2 token payload
 * and a fingerprint with six equal hashes. Trip compares two JSON texts instead of the objects, so
 * it works on types holding lists without value equality.
 */
using System.Text.Json;

namespace Zentador.Licensing.Contracts.Tests;

/// <summary>
/// Shared builders: JSON as the server and HttpClient send it, a valid v2 payload and fingerprints.
/// </summary>
internal static class Wire
{
    /// <summary>
    /// A fixed instant keeps expiry comparisons repeatable; Payload dates everything relative to
    /// it.
    /// </summary>
    public static readonly DateTimeOffset Now = new(2026, 12, 1, 0, 0, 0, TimeSpan.Zero);

    public static string Json<T>(T value) => JsonSerializer.Serialize(value, JsonSerializerOptions.Web);

    public static T Read<T>(string json) => JsonSerializer.Deserialize<T>(json, JsonSerializerOptions.Web)!;

    /// <summary>
    /// Writes the value, reads it back and checks that nothing was lost on the way.
    /// </summary>
    public static T Trip<T>(T value)
    {
        var json = Json(value);
        var copy = Read<T>(json);
        Assert.Equal(json, Json(copy));
        return copy;
    }

    public static ActivationFeatureClaim Claim(ZentadorFeature feature, DateTimeOffset expires) =>
        new() { Feature = feature, EffectiveExpiresAtUtc = expires };

    /// <summary>
    /// Features and FeatureClaims agree on Backtest, the claim ends 30 days in, well before the
    /// 365-day entitlement end, and CustomerId is set.
    /// </summary>
    public static ActivationTokenPayload Payload() => new()
    {
        EntitlementId = Guid.NewGuid(),
        ActivationId = Guid.NewGuid(),
        CustomerId = Guid.NewGuid(),
        ProductCode = ZentadorProduct.Code,
        ProductGeneration = ZentadorProduct.CurrentGeneration,
        EntitlementType = LicenseEntitlementType.FixedTerm,
        GrantSource = LicenseGrantSource.Purchase,
        Features = ZentadorFeature.Core | ZentadorFeature.Backtest,
        FeatureClaims = [Claim(ZentadorFeature.Backtest, Now.AddDays(30))],
        DeviceHash = new string('D', 64),
        IssuedAtUtc = Now,
        LeaseExpiresAtUtc = Now.AddDays(7),
        OfflineGraceUntilUtc = Now.AddDays(14),
        EntitlementExpiresAtUtc = Now.AddDays(365),
        MaxActiveDevices = 2
    };

    /// <summary>
    /// Sixty-four hex digits, the length of a SHA-256 hex string; 'A' is a hex digit, unlike the
    /// 'G' the rule tests use for a malformed hash.
    /// </summary>
    public static readonly string Hash = new('A', 64);

    public static DeviceFingerprintSnapshot Fingerprint() => new()
    {
        SystemUuidHash = Hash,
        BaseboardHash = Hash,
        BiosHash = Hash,
        CpuHash = Hash,
        TpmHash = Hash,
        DiskHash = Hash
    };
}

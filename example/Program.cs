/*
 * Runs one activation round trip in memory and prints what each check returns. A client snapshot
 * of six hashed hardware signals goes into an ActivateLicenseRequest. The request is serialized
 * with the web JSON options and read back, as a server would read it. The server side compares the
 * received snapshot with a stored baseline that differs only in its disk hash. It then builds a
 * token payload from the received request and checks the payload's shape and feature grants
 * against one shared clock value.
 */
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using Zentador.Licensing.Contracts;

// Gives 64 uppercase hex characters, the same form the tests use for well-formed fingerprint
// hashes.
static string Hash(string value) => Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(value)));

// Client: fingerprint this machine and ask for an activation.
var fingerprint = new DeviceFingerprintSnapshot
{
    SystemUuidHash = Hash("uuid-4c4c4544"),
    BaseboardHash = Hash("baseboard-PGB7X"),
    BiosHash = Hash("bios-2.19.0"),
    CpuHash = Hash("cpu-BFEBFBFF000906EA"),
    TpmHash = Hash("tpm-ek-7f3a"),
    DiskHash = Hash("disk-S4EWNX0R")
};
var request = new ActivateLicenseRequest(
    "ZEN-1234-5678", Hash("device"), "1.0.0", ZentadorProduct.Code, ZentadorProduct.CurrentGeneration,
    fingerprint, Guid.NewGuid());
var json = JsonSerializer.Serialize(request, JsonSerializerOptions.Web);
Console.WriteLine($"Request: {json}");

// Server: read the request and match it against the stored baseline, whose disk differs.
var received = JsonSerializer.Deserialize<ActivateLicenseRequest>(json, JsonSerializerOptions.Web)!;
// The record copy changes only DiskHash, so the comparison sees five equal signals and one that
// differs.
var baseline = fingerprint with { DiskHash = Hash("disk-old") };
// The baseline goes first: a malformed hash on the baseline side lowers BaselineWeight, while one
// on the received side lowers only MatchedWeight.
var match = DeviceFingerprintMatcher.Compare(baseline, received.DeviceFingerprint!);
Console.WriteLine($"Same device: {match.IsSameDevice} (weight {match.MatchedWeight} of {match.BaselineWeight})");
Console.WriteLine($"FixedTerm is commercial: {CommercialLicenseRules.IsValid(LicenseEntitlementType.FixedTerm)}");

// Server: issue the token payload; TokenVersion and DeviceFingerprintVersion keep their defaults.
var now = DateTimeOffset.UtcNow;
// Backtest is both in Features and in a claim that ends before EntitlementExpiresAtUtc, and
// CustomerId is set, which is what lets HasValidV2Shape pass for a FixedTerm payload.
var payload = new ActivationTokenPayload
{
    EntitlementId = Guid.NewGuid(),
    ActivationId = Guid.NewGuid(),
    CustomerId = Guid.NewGuid(),
    ProductCode = received.ProductCode,
    ProductGeneration = received.ProductGeneration,
    EntitlementType = LicenseEntitlementType.FixedTerm,
    GrantSource = LicenseGrantSource.Purchase,
    Features = ZentadorFeature.Core | ZentadorFeature.Backtest,
    FeatureClaims = [new ActivationFeatureClaim { Feature = ZentadorFeature.Backtest, EffectiveExpiresAtUtc = now.AddDays(30) }],
    DeviceHash = received.DeviceHash,
    IssuedAtUtc = now,
    LeaseExpiresAtUtc = now.AddDays(7),
    OfflineGraceUntilUtc = now.AddDays(14),
    EntitlementExpiresAtUtc = now.AddDays(365),
    MaxActiveDevices = 2
};
Console.WriteLine($"Valid v2 shape: {payload.HasValidV2Shape()}");
Console.WriteLine($"Has Backtest: {payload.HasFeature(ZentadorFeature.Backtest, now)}");
Console.WriteLine($"Has EconomicCalendar: {payload.HasFeature(ZentadorFeature.EconomicCalendar, now)}");

/*
 * Pins the edge cases behind the job tests. It covers which feature requests HasFeature refuses
 * and each payload shape HasValidV2Shape rejects. It also covers how DeviceFingerprintMatcher
 * weighs, normalizes and drops hashes, and where request constructors take
 * DeviceFingerprintVersion from. Each case starts from a valid Wire payload or fingerprint and
 * changes one thing with a record copy, so a failure points at that change.
 */
using static Zentador.Licensing.Contracts.Tests.Wire;

namespace Zentador.Licensing.Contracts.Tests;

/// <summary>
/// The rules and branches that the jobs rest on.
/// </summary>
public class RuleTests
{
    [Fact]
    public void HasFeatureRefusesWhatTheTokenDoesNotGrant()
    {
        var payload = Payload();
        var calendar = Claim(ZentadorFeature.EconomicCalendar, Now.AddDays(30));

        // None is refused, and a TokenVersion 1 payload keeps Core but loses the Backtest add-on
        // even though its claim is still there.
        Assert.False(payload.HasFeature(ZentadorFeature.None));
        Assert.True((payload with { TokenVersion = 1 }).HasFeature(ZentadorFeature.Core));
        Assert.False((payload with { TokenVersion = 1 }).HasFeature(ZentadorFeature.Backtest));
        Assert.False((payload with { Features = ZentadorFeature.Backtest }).HasFeature(ZentadorFeature.Core));

        var expiringNow = payload with { FeatureClaims = [Claim(ZentadorFeature.Backtest, Now)] };
        // A claim expiring exactly at the check time counts as expired, while the overload without
        // a time does not refuse it.
        Assert.False(expiringNow.HasFeature(ZentadorFeature.Backtest, Now));
        Assert.True(expiringNow.HasFeature(ZentadorFeature.Backtest));

        var combined = ZentadorFeature.Core | ZentadorFeature.Backtest | ZentadorFeature.EconomicCalendar;
        // Asking for several flags needs every one; the combined check passes once an
        // EconomicCalendar claim is added, even though Features still lacks that flag.
        Assert.False(payload.HasFeature(combined, Now));
        Assert.True((payload with { FeatureClaims = [.. payload.FeatureClaims, calendar] }).HasFeature(combined, Now));
    }

    [Fact]
    public void HasValidV2ShapeRefusesEachBadShape()
    {
        var payload = Payload();
        var backtest = payload.FeatureClaims[0];
        // Each entry breaks one rule: token version 1, Features without Core, a claim for Core, a
        // claim for the raw value 6, a duplicated claim, a claim ending at IssuedAtUtc, one ending
        // 366 days out (a day past the 365-day entitlement), Backtest in Features with no claim, a
        // claim with only Core in Features, and a missing CustomerId.
        var refused = new[]
        {
            payload with { TokenVersion = 1 },
            payload with { Features = ZentadorFeature.Backtest },
            payload with { FeatureClaims = [backtest, Claim(ZentadorFeature.Core, Now.AddDays(30))] },
            payload with { Features = ZentadorFeature.Core | (ZentadorFeature)6, FeatureClaims = [Claim((ZentadorFeature)6, Now.AddDays(30))] },
            payload with { FeatureClaims = [backtest, backtest] },
            payload with { FeatureClaims = [Claim(ZentadorFeature.Backtest, Now)] },
            payload with { FeatureClaims = [Claim(ZentadorFeature.Backtest, Now.AddDays(366))] },
            payload with { FeatureClaims = [] },
            payload with { Features = ZentadorFeature.Core },
            payload with { CustomerId = null }
        };

        Assert.All(refused, x => Assert.False(x.HasValidV2Shape()));
        // A missing CustomerId is refused for FixedTerm but accepted for a Trial.
        Assert.True((payload with { CustomerId = null, EntitlementType = LicenseEntitlementType.Trial }).HasValidV2Shape());
    }

    [Fact]
    public void FingerprintNeedsTwoStrongAnchorsAndFallsBackToTheRatio()
    {
        // Blanking UUID and baseboard leaves weight 40, so those two carry 60 of 100; blanking
        // baseboard, BIOS and TPM leaves 50. Both compare with 1.0 last, yet only the first is the
        // same device, with 2 rather than 1 in the fourth position.
        var ratioOnly = Fingerprint() with { SystemUuidHash = "", BaseboardHash = "" };
        var oneAnchor = Fingerprint() with { BaseboardHash = "", BiosHash = "", TpmHash = "" };

        Assert.Equal(new DeviceFingerprintMatchResult(true, 40, 40, 2, 1.0), DeviceFingerprintMatcher.Compare(ratioOnly, Fingerprint()));
        Assert.Equal(new DeviceFingerprintMatchResult(false, 50, 50, 1, 1.0), DeviceFingerprintMatcher.Compare(oneAnchor, Fingerprint()));
        // A version mismatch in either direction is not the same device; with a version 3
        // candidate every value in the result is zero.
        Assert.Equal(
            new DeviceFingerprintMatchResult(false, 0, 0, 0, 0),
            DeviceFingerprintMatcher.Compare(Fingerprint(), Fingerprint() with { Version = 3 }));
        Assert.False(DeviceFingerprintMatcher.Compare(Fingerprint() with { Version = 3 }, Fingerprint()).IsSameDevice);
    }

    [Fact]
    public void FingerprintHashesAreNormalizedAndMalformedOnesLeftOut()
    {
        var spaced = Fingerprint() with { SystemUuidHash = $"  {Hash.ToLowerInvariant()} " };
        var shortHash = Fingerprint() with { TpmHash = "ABCD" };
        var notHex = Fingerprint() with { TpmHash = new string('G', 64) };

        // Surrounding spaces and lower case on the UUID hash still match fully, so hashes are
        // compared after trimming and ignoring case.
        Assert.Equal(100, DeviceFingerprintMatcher.Compare(spaced, Fingerprint()).MatchedWeight);
        // A four-character or non-hex TPM hash drops out, costing 10 of the 100; when only the
        // candidate is malformed, BaselineWeight stays 100 and only MatchedWeight falls to 90.
        Assert.Equal((90, 90), Weights(DeviceFingerprintMatcher.Compare(shortHash, shortHash)));
        Assert.Equal((90, 90), Weights(DeviceFingerprintMatcher.Compare(notHex, notHex)));
        Assert.Equal((90, 100), Weights(DeviceFingerprintMatcher.Compare(Fingerprint(), notHex)));
        Assert.Throws<ArgumentNullException>(() => DeviceFingerprintMatcher.Compare(null!, Fingerprint()));
        Assert.Throws<ArgumentNullException>(() => DeviceFingerprintMatcher.Compare(Fingerprint(), null!));

        static (int, int) Weights(DeviceFingerprintMatchResult result) => (result.MatchedWeight, result.BaselineWeight);
    }

    [Fact]
    public void ClientOverloadsTakeTheVersionFromTheSnapshot()
    {
        var snapshot = Fingerprint() with { Version = 5 };

        // With a snapshot the constructors copy its Version; with null they use 4.
        Assert.Equal(5, new ActivateLicenseRequest("K", "H", "1.0", "P", 1, snapshot, null).DeviceFingerprintVersion);
        Assert.Equal(5, new ValidateLicenseRequest("T", "H", null, snapshot, null).DeviceFingerprintVersion);
        Assert.Equal(5, new DeactivateLicenseRequest("T", "H", snapshot, null).DeviceFingerprintVersion);
        Assert.Equal(5, new StartTrialRequest("H", "1.0", "P", 1, snapshot, null).DeviceFingerprintVersion);
        Assert.Equal(4, new ActivateLicenseRequest("K", "H", "1.0", "P", 1, null!, null).DeviceFingerprintVersion);
        Assert.Equal(4, new ValidateLicenseRequest("T", "H", null, null!, null).DeviceFingerprintVersion);
        Assert.Equal(4, new DeactivateLicenseRequest("T", "H", null!, null).DeviceFingerprintVersion);
        Assert.Equal(4, new StartTrialRequest("H", "1.0", "P", 1, null, null).DeviceFingerprintVersion);
    }
}

/*
 * Checks each public job of the licensing contracts once, mostly through the shared Wire helpers.
 * The jobs covered are feature checks and the v2 shape of a token payload, the commercial
 * entitlement rule, and fingerprint matching. They also cover JSON round trips of update
 * manifests, license requests and replies, support messages, diagnostics and calendar data. Round
 * trips go through Trip, which fails when re-serializing the read copy gives different JSON, so a
 * member dropped or changed on the way is caught. Read shows how sparse JSON binds: which members
 * take defaults and which are required.
 */
using System.Text.Json;
using static Zentador.Licensing.Contracts.Tests.Wire;

namespace Zentador.Licensing.Contracts.Tests;

/// <summary>
/// One test for each job in the job list.
/// </summary>
public class JobTests
{
    [Fact]
    public void FeatureCheckGrantsCoreAndClaimedAddOnsOnly()
    {
        var payload = Payload();

        // Payload grants Core and Backtest in Features and has a Backtest claim 30 days past Now;
        // EconomicCalendar has neither, so only it is refused.
        Assert.True(payload.HasFeature(ZentadorFeature.Core, Now));
        Assert.True(payload.HasFeature(ZentadorFeature.Backtest, Now));
        Assert.False(payload.HasFeature(ZentadorFeature.EconomicCalendar, Now));
    }

    [Fact]
    public void PayloadWithDefaultsIsValidV2BeforeAndAfterTheWire()
    {
        var payload = Payload();
        // The round trip shows that the defaulted TokenVersion 2 and DeviceFingerprintVersion 4
        // survive serialization, not just construction.
        var copy = Trip(payload);

        Assert.True(payload.HasValidV2Shape());
        Assert.True(copy.HasValidV2Shape());
        Assert.Equal(2, copy.TokenVersion);
        Assert.Equal(4, copy.DeviceFingerprintVersion);
    }

    [Fact]
    public void PerpetualAndFixedTermAreCommercialButTrialIsNot()
    {
        Assert.True(CommercialLicenseRules.IsValid(LicenseEntitlementType.Perpetual));
        Assert.True(CommercialLicenseRules.IsValid(LicenseEntitlementType.FixedTerm));
        Assert.False(CommercialLicenseRules.IsValid(LicenseEntitlementType.Trial));
    }

    [Fact]
    public void AllSixSignalsMatchingIsTheSameDevice()
    {
        var result = DeviceFingerprintMatcher.Compare(Fingerprint(), Fingerprint());

        // With six identical hashes the expected result is same device, 100 matched of 100, a
        // fourth value of 4 and a last value of 1.0.
        Assert.Equal(new DeviceFingerprintMatchResult(true, 100, 100, 4, 1.0), result);
    }

    [Fact]
    public void UpdateManifestKeepsItsDefaultsOnTheWireAndOnlyBlockIsMandatory()
    {
        // The JSON carries only version, downloadUrl and sha256; the asserts show ReleaseNotes and
        // IntegrityToken become null and Requirement becomes Optional.
        var manifest = Read<DesktopUpdateManifest>("""{"version":"2.1.0","downloadUrl":"https://example.test/app.zip","sha256":"ab"}""");

        Assert.Equal(("ab", null, DesktopUpdateRequirement.Optional, null), (manifest.Sha256, manifest.ReleaseNotes, manifest.Requirement, manifest.IntegrityToken));
        Assert.False(manifest.IsMandatory);
        // Of the three requirement values used here, only BlockUntilUpdated makes IsMandatory
        // true; ReadOnlyUntilUpdated does not.
        Assert.False((manifest with { Requirement = DesktopUpdateRequirement.ReadOnlyUntilUpdated }).IsMandatory);
        Assert.True(Trip(manifest with { Requirement = DesktopUpdateRequirement.BlockUntilUpdated, IntegrityToken = "t" }).IsMandatory);
        Trip(new DesktopUpdateIntegrityPayload(1, "2.1.0", "https://example.test/app.zip", "ab", "notes", DesktopUpdateRequirement.BlockUntilUpdated));
    }

    [Fact]
    public void RequestsWithoutFingerprintVersionBindAsFour()
    {
        // One JSON text feeds all six request types. Each type reads the members it knows and
        // skips the rest. None of them finds deviceFingerprintVersion, so each must fall back to
        // 4.
        const string json = """{"licenseKey":"K","activationToken":"T","deviceHash":"H","appVersion":"1.0","productCode":"P","productGeneration":1,"challengeId":"6f9619ff-8b86-d011-b42d-00cf4fc964ff","code":"123456"}""";

        Assert.Equal(4, Read<ActivateLicenseRequest>(json).DeviceFingerprintVersion);
        Assert.Equal(4, Read<ValidateLicenseRequest>(json).DeviceFingerprintVersion);
        Assert.Equal(4, Read<DeactivateLicenseRequest>(json).DeviceFingerprintVersion);
        Assert.Equal(4, Read<StartTrialRequest>(json).DeviceFingerprintVersion);
        Assert.Equal(4, Read<RequestLicenseRecoveryRequest>(json).DeviceFingerprintVersion);
        Assert.Equal(4, Read<ConfirmLicenseRecoveryRequest>(json).DeviceFingerprintVersion);
        Assert.Equal("K", Read<ActivateLicenseRequest>(json).LicenseKey);
        Assert.Equal("123456", Read<ConfirmLicenseRecoveryRequest>(json).Code);
    }

    [Fact]
    public void RepliesTravelWholeAndRequiredMembersAreEnforced()
    {
        Trip(new LicenseOperationResponse { Success = true, ErrorCode = LicenseErrorCode.None, Message = "ok", ActivationToken = "T", HasUnreadSupportReply = true, ServerTimeUtc = Now });
        Trip(new RequestLicenseRecoveryResponse { Accepted = true, ErrorCode = LicenseErrorCode.None, ChallengeId = Guid.NewGuid(), ExpiresAtUtc = Now, ServerTimeUtc = Now });
        Trip(new ConfirmLicenseRecoveryResponse { Success = false, ErrorCode = LicenseErrorCode.RecoveryCodeExpired, ServerTimeUtc = Now });

        // errorCode arrives as the number 2 and the optional members are absent; they bind to
        // false and null.
        var minimal = Read<LicenseOperationResponse>("""{"success":false,"errorCode":2,"serverTimeUtc":"2026-12-01T00:00:00+00:00"}""");
        Assert.False(minimal.HasUnreadSupportReply);
        Assert.Null(minimal.ActivationToken);
        // This text differs from the one above only by lacking serverTimeUtc, so the throw shows
        // that member is required on read.
        Assert.Throws<JsonException>(() => Read<LicenseOperationResponse>("""{"success":true,"errorCode":0}"""));
    }

    [Fact]
    public void SupportMessagesTravelWhole()
    {
        var id = Guid.NewGuid();
        Trip(new SupportMessageRequest("T", "billing", "Help", "1.0"));
        Trip(new SupportMessageResponse(id, true, "We will answer soon"));
        Trip(new SupportInboxRequest("T"));
        Trip(new SupportInboxResponse(
            [new SupportThreadItem(id, "billing", "Help", Now, true, [new SupportReplyItem(Guid.NewGuid(), "Done", "admin", "Sam", Now)], true, "admin")],
            true));
        Trip(new SupportTicketReplyRequest("T", id, "Thanks"));
        Trip(new SupportTicketCloseRequest("T", id));
        Trip(new SupportTicketActionResponse(id, true));

        // Pins the four constants to literal strings, so a change to any of them fails here.
        Assert.Equal(
            ["support-changed", "admin-reply", "ticket-status", "auth"],
            new[] { SupportRealtimeProtocol.MessageTypeSupportChanged, SupportRealtimeProtocol.ChangeAdminReply, SupportRealtimeProtocol.ChangeTicketStatus, SupportRealtimeProtocol.AuthMessageType });
    }

    [Fact]
    public void DiagnosticsAndCalendarTravelWhole()
    {
        var report = Trip(new DiagnosticReportRequest(Guid.NewGuid(), Now, "ui", "1.0", "Linux", ".NET 10", "X64", "IOException", "disk", "stack"));
        // ReportId must come through both the request and the response round trips unchanged.
        Assert.Equal(report.ReportId, Trip(new DiagnosticReportResponse(report.ReportId, true)).ReportId);
        Trip(new EconomicCalendarRequest("T", new DateOnly(2026, 12, 1), new DateOnly(2026, 12, 7)));
        Trip(new EconomicCalendarResponse(
            [new EconomicCalendarEventDto { Id = 1, EventName = "CPI", Date = new DateOnly(2026, 12, 3), Time = new TimeOnly(13, 30), ImpactCrypto = "high", SourceTypes = ["official"], NextRelease = new DateOnly(2027, 1, 7) }],
            Now, null, true));

        var sparse = Read<EconomicCalendarEventDto>("""{"id":7,"date":"2026-12-03","time":"13:30:00"}""");
        Assert.Equal((7, new DateOnly(2026, 12, 3), new TimeOnly(13, 30)), (sparse.Id, sparse.Date, sparse.Time));
        // Absent string members read as empty strings, while ImpactCrypto, ImpactEnergy,
        // ImpactMetal and NextRelease read as null and SourceTypes as an empty collection.
        Assert.All(new[] { sparse.EventName, sparse.Impact, sparse.Actual, sparse.CurrencySymbol, sparse.SourceLink }, Assert.Empty);
        Assert.Null(sparse.ImpactCrypto);
        Assert.Null(sparse.ImpactEnergy);
        Assert.Null(sparse.ImpactMetal);
        Assert.Empty(sparse.SourceTypes);
        Assert.Null(sparse.NextRelease);
    }
}

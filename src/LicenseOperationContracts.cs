/*
 * Data contracts for license operations: requests to activate, validate, deactivate or recover a
 * license, and the response the server returns. Each request carries a device hash plus an
 * optional fingerprint snapshot and installation id. Activation and recovery start from a license
 * key, while validation and deactivation present an activation token instead. The three
 * class-style requests each pair a JSON-bound constructor with a convenience constructor that
 * takes the fingerprint version from the snapshot itself.
 */
using System.Text.Json.Serialization;

namespace Zentador.Licensing.Contracts;

// ---------- Requests ----------

public sealed record ActivateLicenseRequest
{
    /// <summary>
    /// The record has two public constructors, so System.Text.Json must be told which one to use.
    /// The parameter names match the properties so JSON fields bind to them, and a field absent
    /// from the JSON takes the parameter default; for example, a payload with no version gets
    /// MultiSignalVersion.
    /// </summary>
    [JsonConstructor]
    public ActivateLicenseRequest(
        string LicenseKey,
        string DeviceHash,
        string AppVersion,
        string ProductCode,
        int ProductGeneration,
        int DeviceFingerprintVersion = DeviceFingerprintSnapshot.MultiSignalVersion,
        DeviceFingerprintSnapshot? DeviceFingerprint = null,
        Guid? InstallationUid = null)
    {
        this.LicenseKey = LicenseKey;
        this.DeviceHash = DeviceHash;
        this.AppVersion = AppVersion;
        this.ProductCode = ProductCode;
        this.ProductGeneration = ProductGeneration;
        this.DeviceFingerprintVersion = DeviceFingerprintVersion;
        this.DeviceFingerprint = DeviceFingerprint;
        this.InstallationUid = InstallationUid;
    }

    /// <summary>
    /// Keeps the version consistent with the snapshot: a snapshot whose Version is 2 yields
    /// DeviceFingerprintVersion 2, while a null snapshot, still guarded by the null-conditional,
    /// falls back to MultiSignalVersion.
    /// </summary>
    public ActivateLicenseRequest(
        string licenseKey,
        string deviceHash,
        string appVersion,
        string productCode,
        int productGeneration,
        DeviceFingerprintSnapshot deviceFingerprint,
        Guid? installationUid)
        : this(
            licenseKey,
            deviceHash,
            appVersion,
            productCode,
            productGeneration,
            deviceFingerprint?.Version ?? DeviceFingerprintSnapshot.MultiSignalVersion,
            deviceFingerprint,
            installationUid)
    {
    }

    public string LicenseKey { get; init; }
    public string DeviceHash { get; init; }
    public string AppVersion { get; init; }
    public string ProductCode { get; init; }
    public int ProductGeneration { get; init; }
    public int DeviceFingerprintVersion { get; init; }
    public DeviceFingerprintSnapshot? DeviceFingerprint { get; init; }
    public Guid? InstallationUid { get; init; }
}

public sealed record ValidateLicenseRequest
{
    /// <summary>
    /// Uses the same binding rules as the activation request, except that AppVersion may be null
    /// here.
    /// </summary>
    [JsonConstructor]
    public ValidateLicenseRequest(
        string ActivationToken,
        string DeviceHash,
        string? AppVersion,
        int DeviceFingerprintVersion = DeviceFingerprintSnapshot.MultiSignalVersion,
        DeviceFingerprintSnapshot? DeviceFingerprint = null,
        Guid? InstallationUid = null)
    {
        this.ActivationToken = ActivationToken;
        this.DeviceHash = DeviceHash;
        this.AppVersion = AppVersion;
        this.DeviceFingerprintVersion = DeviceFingerprintVersion;
        this.DeviceFingerprint = DeviceFingerprint;
        this.InstallationUid = InstallationUid;
    }

    /// <summary>
    /// Derives the version from the snapshot, as in the activation request's convenience
    /// constructor.
    /// </summary>
    public ValidateLicenseRequest(
        string activationToken,
        string deviceHash,
        string? appVersion,
        DeviceFingerprintSnapshot deviceFingerprint,
        Guid? installationUid)
        : this(
            activationToken,
            deviceHash,
            appVersion,
            deviceFingerprint?.Version ?? DeviceFingerprintSnapshot.MultiSignalVersion,
            deviceFingerprint,
            installationUid)
    {
    }

    public string ActivationToken { get; init; }
    public string DeviceHash { get; init; }
    public string? AppVersion { get; init; }
    public int DeviceFingerprintVersion { get; init; }
    public DeviceFingerprintSnapshot? DeviceFingerprint { get; init; }
    public Guid? InstallationUid { get; init; }
}

public sealed record DeactivateLicenseRequest
{
    /// <summary>
    /// Uses the same binding rules as the other requests; this request has no app version field.
    /// </summary>
    [JsonConstructor]
    public DeactivateLicenseRequest(
        string ActivationToken,
        string DeviceHash,
        int DeviceFingerprintVersion = DeviceFingerprintSnapshot.MultiSignalVersion,
        DeviceFingerprintSnapshot? DeviceFingerprint = null,
        Guid? InstallationUid = null)
    {
        this.ActivationToken = ActivationToken;
        this.DeviceHash = DeviceHash;
        this.DeviceFingerprintVersion = DeviceFingerprintVersion;
        this.DeviceFingerprint = DeviceFingerprint;
        this.InstallationUid = InstallationUid;
    }

    public DeactivateLicenseRequest(
        string activationToken,
        string deviceHash,
        DeviceFingerprintSnapshot deviceFingerprint,
        Guid? installationUid)
        : this(
            activationToken,
            deviceHash,
            deviceFingerprint?.Version ?? DeviceFingerprintSnapshot.MultiSignalVersion,
            deviceFingerprint,
            installationUid)
    {
    }

    public string ActivationToken { get; init; }
    public string DeviceHash { get; init; }
    public int DeviceFingerprintVersion { get; init; }
    public DeviceFingerprintSnapshot? DeviceFingerprint { get; init; }
    public Guid? InstallationUid { get; init; }
}

// ---------- Responses ----------

public sealed record LicenseOperationResponse
{
    /// <summary>
    /// Success, ErrorCode and ServerTimeUtc are required, so every object initializer that builds a
    /// response must set all three or the code does not compile.
    /// </summary>
    public required bool Success { get; init; }
    public required LicenseErrorCode ErrorCode { get; init; }
    public string? Message { get; init; }

    /// <summary>
    /// Left null unless an initializer sets it.
    /// </summary>
    public string? ActivationToken { get; init; }

    /// <summary>
    /// Defaults to false when not set.
    /// </summary>
    public bool HasUnreadSupportReply { get; init; }

    public required DateTimeOffset ServerTimeUtc { get; init; }
}

/// <summary>
/// In this positional form, its single constructor defines the properties, and the same defaults
/// apply when fields are left out of the JSON or the call.
/// </summary>
public sealed record RequestLicenseRecoveryRequest(
    string LicenseKey,
    string DeviceHash,
    string AppVersion,
    int DeviceFingerprintVersion = DeviceFingerprintSnapshot.MultiSignalVersion,
    DeviceFingerprintSnapshot? DeviceFingerprint = null,
    Guid? InstallationUid = null);

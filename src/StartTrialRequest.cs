/*
 * Describes a request to start a trial for one device and product. Deserialization with
 * System.Text.Json goes through the constructor marked JsonConstructor. A shorter constructor for
 * code callers takes the fingerprint version from the snapshot itself.
 */
using System.Text.Json.Serialization;

namespace Zentador.Licensing.Contracts;

public sealed record StartTrialRequest
{
    /// <summary>
    /// Parameter names match the property names so the serializer can bind each JSON value to its
    /// parameter.
    /// </summary>
    [JsonConstructor]
    public StartTrialRequest(
        string DeviceHash,
        string AppVersion,
        string ProductCode,
        int ProductGeneration,
        int DeviceFingerprintVersion = DeviceFingerprintSnapshot.MultiSignalVersion,
        DeviceFingerprintSnapshot? DeviceFingerprint = null,
        Guid? InstallationUid = null)
    {
        this.DeviceHash = DeviceHash;
        this.AppVersion = AppVersion;
        this.ProductCode = ProductCode;
        this.ProductGeneration = ProductGeneration;
        this.DeviceFingerprintVersion = DeviceFingerprintVersion;
        this.DeviceFingerprint = DeviceFingerprint;
        this.InstallationUid = InstallationUid;
    }

    /// <summary>
    /// Derives DeviceFingerprintVersion from the snapshot. A null snapshot yields
    /// MultiSignalVersion, and a snapshot carrying any other Version passes that value through.
    /// </summary>
    public StartTrialRequest(
        string deviceHash,
        string appVersion,
        string productCode,
        int productGeneration,
        DeviceFingerprintSnapshot? deviceFingerprint,
        Guid? installationUid)
        : this(
            deviceHash,
            appVersion,
            productCode,
            productGeneration,
            deviceFingerprint?.Version ?? DeviceFingerprintSnapshot.MultiSignalVersion,
            deviceFingerprint,
            installationUid)
    {
    }

    public string DeviceHash { get; init; }
    public string AppVersion { get; init; }
    public string ProductCode { get; init; }
    public int ProductGeneration { get; init; }
    public int DeviceFingerprintVersion { get; init; }
    public DeviceFingerprintSnapshot? DeviceFingerprint { get; init; }
    public Guid? InstallationUid { get; init; }
}

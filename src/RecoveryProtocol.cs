/*
 * Defines the messages for a two-step license recovery. The first response may carry a challenge
 * ID and expiry alongside an acceptance flag and error code. The confirmation request returns that
 * challenge ID with a code and the device identity, and is answered with a success flag.
 */
using System;

namespace Zentador.Licensing.Contracts;

public sealed record RequestLicenseRecoveryResponse
{
    public required bool Accepted { get; init; }
    public required LicenseErrorCode ErrorCode { get; init; }
    /// <summary>
    /// Nullable, so a response can leave out the challenge and its expiry.
    /// </summary>
    public Guid? ChallengeId { get; init; }
    public DateTimeOffset? ExpiresAtUtc { get; init; }
    public required DateTimeOffset ServerTimeUtc { get; init; }
}

public sealed record ConfirmLicenseRecoveryRequest(
    Guid ChallengeId,
    string Code,
    string DeviceHash,
    int DeviceFingerprintVersion = DeviceFingerprintSnapshot.MultiSignalVersion,
    DeviceFingerprintSnapshot? DeviceFingerprint = null,
    Guid? InstallationUid = null);

public sealed record ConfirmLicenseRecoveryResponse
{
    public required bool Success { get; init; }
    public required LicenseErrorCode ErrorCode { get; init; }
    public required DateTimeOffset ServerTimeUtc { get; init; }
}

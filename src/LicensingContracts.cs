/*
 * Defines the shared licensing vocabulary: feature flags, the source and kind of a license grant,
 * the runtime license state, error codes and the desktop update requirement. It also holds
 * constant version numbers and string identifiers for the product and the support realtime
 * protocol.
 */
using System;

namespace Zentador.Licensing.Contracts;

/// <summary>
/// Each feature is a distinct bit, so features combine with bitwise OR; for example Core | Backtest
/// is 3, and None (0) means no feature. The long backing type leaves room for 64 bits.
/// </summary>
[Flags]
public enum ZentadorFeature : long
{
    None = 0,
    Core = 1 << 0,
    Backtest = 1 << 1,
    EconomicCalendar = 1 << 2,
    CommunityStrategies = 1 << 3
}

public enum LicenseGrantSource
{
    Trial = 0,
    Purchase = 1,
    Education = 2,
    Promotion = 3,
    Gift = 4,
    Admin = 5,
    Upgrade = 6
}

public enum LicenseEntitlementType
{
    Trial = 0,
    Perpetual = 1,
    FixedTerm = 2
}

/// <summary>
/// Unknown is 0, so it is the default value of an unassigned field of this type.
/// </summary>
public enum LicenseRuntimeState
{
    Unknown = 0,
    NoEntitlement = 1,
    ValidTrial = 2,
    ValidPerpetual = 3,
    ValidFixedTerm = 4,
    GracePeriod = 5,
    Expired = 6,
    OfflineValidationRequired = 7,
    Revoked = 8,
    DeviceLimitReached = 9,
    ClockTamperDetected = 10,
    CorruptLocalState = 11
}

/// <summary>
/// Each member has an explicit value, so reordering members does not change their numbers; None is
/// 0 and thus the default.
/// </summary>
public enum LicenseErrorCode
{
    None = 0,
    InvalidRequest = 1,
    InvalidLicenseKey = 2,
    LicenseRevoked = 3,
    EntitlementExpired = 4,
    TrialAlreadyConsumed = 5,
    TrialExpired = 6,
    DeviceLimitReached = 7,
    ActivationNotFound = 8,
    ActivationDeactivated = 9,
    DeviceMismatch = 10,
    InvalidActivationToken = 11,
    ProductMismatch = 12,
    ServerConfigurationError = 13,
    OrderNotPaid = 14,
    OrderConflict = 15,
    EntitlementNotStarted = 16,
    RecoveryNotAvailable = 17,
    RecoveryDeliveryUnavailable = 18,
    RecoveryCodeInvalid = 19,
    RecoveryCodeExpired = 20,
    RecoveryAttemptsExceeded = 21,
    RecoveryCooldownActive = 22,
    RecoveryDeviceMismatch = 23,
    RecoveryRequestThrottled = 24
}

public enum DesktopUpdateRequirement
{
    Optional = 0,
    ReadOnlyUntilUpdated = 1,
    BlockUntilUpdated = 2
}

public static class ActivationTokenVersions
{
    public const int Current = 2;
}

public static class ZentadorDeviceFingerprint
{
    public const int CurrentVersion = 4;
}

public static class ZentadorProduct
{
    public const string Code = "zentador-desktop";
    public const int CurrentGeneration = 1;
}

public static class SupportRealtimeProtocol
{
    public const string MessageTypeSupportChanged = "support-changed";
    public const string ChangeAdminReply = "admin-reply";
    public const string ChangeTicketStatus = "ticket-status";
    public const string AuthMessageType = "auth";
}

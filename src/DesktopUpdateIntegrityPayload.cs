/*
 * Immutable record holding an update's version, download URL, SHA-256 digest, release notes and
 * requirement.
 */
namespace Zentador.Licensing.Contracts;

public sealed record DesktopUpdateIntegrityPayload(
    int TokenVersion,
    string Version,
    string DownloadUrl,
    string Sha256,
    string ReleaseNotes,
    DesktopUpdateRequirement Requirement);

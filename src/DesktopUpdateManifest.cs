/*
 * Describes a desktop update by version, download location and SHA-256 hash; only
 * BlockUntilUpdated makes it mandatory.
 */
namespace Zentador.Licensing.Contracts;

public sealed record DesktopUpdateManifest(
    string Version,
    string DownloadUrl,
    string Sha256,
    string? ReleaseNotes = null,
    DesktopUpdateRequirement Requirement = DesktopUpdateRequirement.Optional,
    string? IntegrityToken = null)
{
    public bool IsMandatory => Requirement == DesktopUpdateRequirement.BlockUntilUpdated;
}

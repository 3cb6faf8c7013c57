/*
 * Declares five internal PBX file type values, from NotBuildable as 0 to CopyFile as 4.
 */
namespace QUAVIRA.iOS.Xcode.PBX
{
    internal enum PBXFileType
    {
        NotBuildable,
        Framework,
        Source,
        Resource,
        CopyFile
    }
}

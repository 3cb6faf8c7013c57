/*
 * Declares six public PBX source tree values, from Absolute as 0 to Sdk as 5.
 */
namespace QUAVIRA.iOS.Xcode
{
    public enum PBXSourceTree
    {
        Absolute,

        Source,

        Group,

        Build,

        Developer,

        Sdk
    }
}

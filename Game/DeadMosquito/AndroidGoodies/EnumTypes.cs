/*
 * Public enumerations for image encoding format, image result size whose capped members carry
 * their limit as their value, and a dialog theme defaulting to -1.
 */
using JetBrains.Annotations;

namespace DeadMosquito.AndroidGoodies
{
    [PublicAPI]
    public enum ImageFormat
    {
        PNG = 0,
        JPEG = 1,
    }

    [PublicAPI]
    public enum ImageResultSize
    {
        Original = 0,
        Max256  = 256,
        Max512  = 512,
        Max1024 = 1024
    }

    public enum AGDialogTheme
    {
        Default = -1,
        Light   = 0,
        Dark = 1,
    }
}

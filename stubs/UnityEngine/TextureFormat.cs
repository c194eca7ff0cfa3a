// Stand-in for the engine's texture pixel formats.
namespace UnityEngine
{
    public enum TextureFormat
    {
        Alpha8 = 1,
        ARGB4444 = 2,
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5,
        RGB565 = 7,
        ETC_RGB4 = 34,
        ETC2_RGBA8 = 47,
        ASTC_RGB_8x8 = 51
    }
}

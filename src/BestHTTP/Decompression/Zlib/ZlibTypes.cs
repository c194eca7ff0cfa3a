/*
 * Enumerations for the zlib and deflate code: compression direction, strategy, flush kind,
 * internal block state, deflate flavor and stream format.
 */
namespace BestHTTP.Decompression.Zlib
{
    internal enum BlockState
    {
        NeedMore = 0,
        BlockDone,
        FinishStarted,
        FinishDone
    }

    public enum CompressionMode
    {
        Compress = 0,
        Decompress
    }

    public enum CompressionStrategy
    {
        Default = 0,
        Filtered,
        HuffmanOnly
    }

    internal enum DeflateFlavor
    {
        Store = 0,
        Fast,
        Slow
    }

    public enum FlushType
    {
        None = 0,
        Partial,
        Sync,
        Full,
        Finish
    }

    internal enum ZlibStreamFlavor
    {
        /// <summary>
        /// None of the three stream formats is zero, so a default zero value matches no format.
        /// </summary>
        ZLIB = 1950,
        DEFLATE = 1951,
        GZIP = 1952
    }
}

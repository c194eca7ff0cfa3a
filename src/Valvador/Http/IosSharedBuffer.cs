/*
 * Pinned 64 KiB byte array shared with native code: the first BufferSize bytes carry request or
 * response data and the last 256 bytes form a control region of counters, state, an MD5 digest and
 * one-byte flags. Pinning keeps the array at the fixed address returned by AddrOfPinnedObject
 * until Dispose frees the handle. C# copies data in with Write, sets flags, reads results through
 * the property getters, and Recycle zeroes the control region for reuse.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Valvador.Http
{
    // State and Flag are shared between C# and Native

    internal class IosSharedBuffer : IDisposable
    {
        /// <summary>
        /// 65536 bytes in all; the data area is 65280 bytes and the control region starts at index
        /// 65280.
        /// </summary>
        public const int TotalSize = (64 << 10);
        const int ControlRegionSize = 256;
        public const int BufferSize = (TotalSize - ControlRegionSize);

        const int ControlRegionPos = TotalSize - ControlRegionSize;

        /// <summary>
        /// Offsets below are relative to ControlRegionPos; integers are read in the process's byte
        /// order by BitConverter.
        /// </summary>
        const int DataLengthOffset = 0; // sizeof(int)
        const int DataReadOffset = 4;
        const int StateOffset = 8;
        const int TotalReadOffset = 16; // sizeof(long)
        const int TotalWriteOffset = 24;
        const int MD5Offset = 32;

        /// <summary>
        /// The four flags occupy the last four bytes of the array, so Aborted is its final byte.
        /// </summary>
        const int FileFlagOffset = ControlRegionSize - 4;
        const int MD5FlagOffset = ControlRegionSize - 3;
        const int GZipFlagOffset = ControlRegionSize - 2;
        const int AbortFlagOffset = ControlRegionSize - 1;

        byte[] buffer;
        GCHandle handle;

        public IosSharedBuffer()
        {
            buffer = new byte[TotalSize];
            handle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
            Recycle();
        }

        public byte[] Data { get { return buffer; } }
        public IntPtr AddrOfPinnedObject { get { return handle.AddrOfPinnedObject(); } }

        public bool Aborted { get { return GetFlag(AbortFlagOffset); } set { SetFlag(AbortFlagOffset, value); } }
        public bool InflateGZip { get { return GetFlag(GZipFlagOffset); } set { SetFlag(GZipFlagOffset, value); } }
        public bool ComputeMD5 { get { return GetFlag(MD5FlagOffset); } set { SetFlag(MD5FlagOffset, value); } }
        public bool WriteToFile { get { return GetFlag(FileFlagOffset); } set { SetFlag(FileFlagOffset, value); } }

        public int DataLength { get { return GetInteger(DataLengthOffset); } }
        public int DataRead { get { return GetInteger(DataReadOffset); } }
        /// <summary>
        /// Only the low 16 bits of the stored integer select the state.
        /// </summary>
        public HttpRequestStates State { get { return (HttpRequestStates)((ushort)GetInteger(StateOffset)); } }

        public long TotalRead { get { return GetLong(TotalReadOffset); } }
        public long TotalWrite { get { return GetLong(TotalWriteOffset); } }

        public string MD5
        {
            get
            {
                if (ComputeMD5)
                {
                    // The 16 digest bytes become 32 lowercase hex characters without separators.
                    return BitConverter.ToString(buffer, ControlRegionPos + MD5Offset, 16).Replace("-", string.Empty).ToLower();
                }
                else
                {
                    return null;
                }
            }
        }

        ~IosSharedBuffer() { Dispose(false); }

        public void Dispose() { Dispose(true); GC.SuppressFinalize(this); }
        void Dispose(bool disposing)
        {
            handle.Free();
            buffer = null;
        }

        bool GetFlag(int pos) { return buffer[ControlRegionPos + pos] != 0; }
        void SetFlag(int pos, bool value) { buffer[ControlRegionPos + pos] = value ? (byte)1 : (byte)0; }

        int GetInteger(int pos) { return BitConverter.ToInt32(buffer, ControlRegionPos + pos); }
        long GetLong(int pos) { return BitConverter.ToInt64(buffer, ControlRegionPos + pos); }

        public string ReadString()
        {
            var count = DataLength;
            // Decodes only the first DataLength bytes, a value this class never writes itself;
            // zero gives an empty string.
            if (count == 0) return string.Empty;
            else return Encoding.UTF8.GetString(buffer, 0, count);
        }

        public void Write(byte[] data)
        {
            // Data of exactly BufferSize bytes still fits; Write does not touch the control region
            // or clear bytes past the copied data.
            if (data.Length > BufferSize)
            {
                throw new ArgumentException("Too large data");
            }
            Buffer.BlockCopy(data, 0, buffer, 0, data.Length);
        }

        public void Recycle()
        {
            for (var i = ControlRegionPos; i < TotalSize; ++i)
            {
                buffer[i] = 0;
            }
        }
    }
}

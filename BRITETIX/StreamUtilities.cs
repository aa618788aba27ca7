/*
 * Copies bytes from one stream to another through a single chunked loop, with bounded-copy
 * overloads built on top. Each overload adds one default and then delegates to the next: an
 * 8192-byte buffer, then no length limit, then rewinding the source, then truncating the
 * destination. The top layer copies a whole stream or file into a new MemoryStream. Defining DEBUG
 * here keeps the Debug.Assert preconditions compiled into this file in every build.
 */
#define DEBUG

using System;
using System.IO;
using System.Diagnostics;

namespace BRITETIX
{
    public static class StreamUtilities
    {
        /// <summary>
        /// Returns the bytes actually written, which is fewer than BytesToCopy if the source ends
        /// first; for 20000 bytes with a 4096 buffer, full reads give 4096 four times and then
        /// 3616.
        /// </summary>
        public static long CopyStreamDataToStream(Stream SourceStream, Stream DestinationStream, long BytesToCopy, Int32 IntermediaryBufferSize)
        {
            Debug.Assert(BytesToCopy >= 0, "BRITETIX.StreamUtilities.CopyStreamDataToStream(SourceStream: System.IO.Stream; DestinationStream: System.IO.Stream; BytesToCopy: System.Int64; IntermediaryBufferSize: System.Int32): System.Int64 precondition (BytesToCopy >= 0)");
            Debug.Assert(IntermediaryBufferSize >= 1, "BRITETIX.StreamUtilities.CopyStreamDataToStream(SourceStream: System.IO.Stream; DestinationStream: System.IO.Stream; BytesToCopy: System.Int64; IntermediaryBufferSize: System.Int32): System.Int64 precondition (IntermediaryBufferSize >= 1)");
            Debug.Assert(SourceStream != null, "BRITETIX.StreamUtilities.CopyStreamDataToStream(SourceStream: System.IO.Stream; DestinationStream: System.IO.Stream; BytesToCopy: System.Int64; IntermediaryBufferSize: System.Int32): System.Int64 precondition assigned(SourceStream)");
            Debug.Assert(DestinationStream != null, "BRITETIX.StreamUtilities.CopyStreamDataToStream(SourceStream: System.IO.Stream; DestinationStream: System.IO.Stream; BytesToCopy: System.Int64; IntermediaryBufferSize: System.Int32): System.Int64 precondition assigned(DestinationStream)");

            byte[] buffer;
            int bytesToRead, bytesRead;
            long TotalBytesCopied = 0;


            // Zero or negative counts return 0 before any buffer is allocated.
            if (BytesToCopy <= 0) return TotalBytesCopied;


            buffer = new byte[IntermediaryBufferSize];
            while (true)
            {
                if (BytesToCopy <= 0)
                {
                    break;
                }

                // Min never exceeds IntermediaryBufferSize, so the int cast holds even when
                // BytesToCopy is Int64.MaxValue.
                bytesToRead = (int)Math.Min(IntermediaryBufferSize, BytesToCopy);
                bytesRead = SourceStream.Read(buffer, 0, bytesToRead);
                // A zero-byte read means the source has ended, so the copy stops short of
                // BytesToCopy.
                if (bytesRead == 0)
                {
                    break;
                }

                DestinationStream.Write(buffer, 0, bytesRead);
                TotalBytesCopied += bytesRead;

                BytesToCopy -= bytesRead;
            }

            return TotalBytesCopied;
        }

        public static long CopyStreamDataToStream(Stream SourceStream, Stream DestinationStream, long BytesToCopy)
        {
            return CopyStreamDataToStream(SourceStream, DestinationStream, BytesToCopy, 8192);
        }

        public static long CopyRemainingDataInStreamToStream(Stream SourceStream, Stream DestinationStream)
        {
            // Int64.MaxValue acts as no limit, so copying runs from the current position to the
            // end of the source.
            return CopyStreamDataToStream(SourceStream, DestinationStream, Int64.MaxValue);
        }

        public static long CopyAllDataInStreamToStream(Stream SourceStream, Stream DestinationStream)
        {
            // Rewinding needs a seekable source.
            SourceStream.Position = 0;
            return CopyRemainingDataInStreamToStream(SourceStream, DestinationStream);
        }

        public static void CloneStreamData(Stream SourceStream, Stream DestinationStream)
        {
            DestinationStream.Position = 0;
            // Without truncation, a destination longer than the source would keep its old trailing
            // bytes.
            DestinationStream.SetLength(0);

            CopyAllDataInStreamToStream(SourceStream, DestinationStream);
        }

        public static MemoryStream CreateMemoryStreamCopyOfStream(Stream SourceStream)
        {
            long capacity;

            MemoryStream memoryStream = new MemoryStream();

            // The default capacity stays in use when Length throws, as on a non-seekable source.
            capacity = memoryStream.Capacity;

            try
            {
                capacity = SourceStream.Length;
            }
            catch
            {
            }

            // Pre-sizing to the source length avoids repeated buffer growth during the copy.
            memoryStream.Capacity = (int)capacity;

            CloneStreamData(SourceStream, memoryStream);
            // Rewound so the caller reads the copy from its start.
            memoryStream.Position = 0;
            return memoryStream;
        }

        public static MemoryStream CreateMemoryStreamCopyOfFile(string Filename)
        {
            FileStream fileStream = new FileStream(Filename, FileMode.Open, FileAccess.Read);
            try
            {
                return CreateMemoryStreamCopyOfStream(fileStream);
            }
            finally
            {
                // The file is closed even if copying throws, and the returned MemoryStream holds
                // its own bytes.
                fileStream.Close();
            }
        }

        public static MemoryStream CreateMemoryStreamCopyOfFile(FileInfo _FileInfo)
        {
            FileStream fileStream = _FileInfo.OpenRead();
            try
            {
                return CreateMemoryStreamCopyOfStream(fileStream);
            }
            finally
            {
                fileStream.Close();
            }
        }
    }
}

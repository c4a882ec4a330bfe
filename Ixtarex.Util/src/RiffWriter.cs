/*
 * Writes nested RIFF-style chunks to a seekable stream, with payload written through the inherited
 * BinaryWriter methods. BeginChunk records the chunk's start offset on a stack, then writes the
 * four-character id and a zero size placeholder. EndChunk pops the innermost chunk, seeks back to
 * patch in the real size, returns to the end, and pads odd sizes to an even length. Chunks must be
 * ended in reverse order of beginning. Close and Dispose end any chunks still open.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Ixtarex.Util
{
    public class RiffWriter : BinaryWriter
    {
        struct ChunkInfo
        {
            public long Offset;
        }

        BinaryWriter currentWriter;
        /// <summary>
        /// Reused buffer for the four id bytes.
        /// </summary>
        byte[] idArray = new byte[4];
        /// <summary>
        /// Start offsets of the chunks still open, with the innermost on top.
        /// </summary>
        Stack<ChunkInfo> chunkStack = new Stack<ChunkInfo>();

        public RiffWriter(Stream stream, bool leaveOpen = false)
            : base(stream, Encoding.ASCII, leaveOpen) // This has to be ASCII for RIFF chunk id
        {
            // EndChunk seeks back to patch sizes, so non-seekable streams are refused here.
            if(!stream.CanSeek)
                throw new NotSupportedException("Only seekable stream are supported for Riff writing");

            currentWriter = this;
        }

        public static RiffWriter FromStream(Stream stream, bool leaveOpen = false)
        {
            return new RiffWriter(stream, leaveOpen);
        }

        /// <summary>
        /// File.Create creates or overwrites the file, and the writer owns the stream.
        /// </summary>
        public static RiffWriter FromFile(string fileName)
        {
            var stream = File.Create(fileName);
            return new RiffWriter(stream);
        }

        public void BeginChunk(string id)
        {
            chunkStack.Push(new ChunkInfo { Offset = BaseStream.Position });

            WriteRiffId(id);

            Write((int)0); // will be patched by EndChunk
        }

        public void EndChunk()
        {
            // Pop throws InvalidOperationException when no chunk is open.
            var chunkInfo = chunkStack.Pop();

            // The size excludes the 8-byte id and size header. A chunk begun at offset 12 with 5
            // payload bytes ends at 25, so its size is 5 and one pad byte follows. The pad is
            // written after the patch, so any enclosing chunk's size includes it.
            var chunkSize = BaseStream.Position - chunkInfo.Offset - 8;

            // Save end position
            var endPosition = BaseStream.Position;
            try
            {
                BaseStream.Seek(chunkInfo.Offset + 4, SeekOrigin.Begin);
                currentWriter.Write((uint) chunkSize);
            }
            finally
            {
                // Return to end if seeked
                if(endPosition != BaseStream.Position)
                    BaseStream.Seek(endPosition, SeekOrigin.Begin);
            }

            // Chunks stay word-aligned: an odd-sized chunk is followed by a pad byte its size leaves out.
            if((chunkSize & 1) != 0)
                currentWriter.Write((byte) 0);
        }

        void EndAllChunks()
        {
            while(chunkStack.Count > 0)
                EndChunk();
        }

        public override void Close()
        {
            // Open chunks are ended before the base class closes the stream, while it can still be
            // written.
            EndAllChunks();
            base.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if(disposing)
            {
                EndAllChunks();
            }

            base.Dispose(disposing);
        }

        public void WriteRiffId(string id)
        {
            if(id.Length != 4)
                throw new IOException("Invalid RIFF chunk id, must be size 4 ASCII string");

            Encoding.ASCII.GetBytes(id, 0, 4, idArray, 0);
            currentWriter.Write(idArray);
        }
    }
}

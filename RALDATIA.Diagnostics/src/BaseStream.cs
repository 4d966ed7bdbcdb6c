/*
 * Provides a Stream base that reports no read or seek support and rejects reading, writing,
 * seeking and resizing with NotSupportedException, so a subclass overrides only what it needs;
 * DebugViewStream derives from it and adds its own string Write and CanWrite.
 */
using System;
using System.IO;

namespace RALDATIA.Diagnostics
{
    /// <summary>
    /// Classe Stream qui ne fait rien (doit etre derivée)
    /// </summary>
    internal class BaseStream : Stream
    {
        public override bool CanRead { get { return false; } }

        public override bool CanSeek { get { return false; } }

        /// <summary>
        /// Reading CanWrite here throws, so a subclass whose writes are checked must override it.
        /// </summary>
        public override bool CanWrite { get { throw new NotSupportedException(); } }

        public override long Length { get { throw new NotSupportedException(); } }

        /// <summary>
        /// Setting Position is ignored, while reading it throws.
        /// </summary>
        public override long Position { get { throw new NotSupportedException(); } set { } }

        public override void Flush() { }

        public override int Read(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }

        public override void Write(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }

        public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }

        public override void SetLength(long value) { throw new NotSupportedException(); }
    }
}

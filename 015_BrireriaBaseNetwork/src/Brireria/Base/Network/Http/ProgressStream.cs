using System.IO;

namespace Brireria.Base.Network.Http
{
    /// <summary>
    /// Read-only wrapper that reports the bytes read so far and the inner stream's length after
    /// every read, e.g. while HttpClient sends a file body.
    /// </summary>
    public class ProgressStream : Stream
    {
        private readonly Stream _inner;
        private readonly Action<long, long> _progress;
        private long _bytesRead;

        public ProgressStream(Stream inner, Action<long, long> progress)
        {
            _inner = inner;
            _progress = progress;
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            return Report(_inner.Read(buffer, offset, count));
        }

        public override async ValueTask<int> ReadAsync(Memory<byte> buffer, CancellationToken cancellationToken = default)
        {
            return Report(await _inner.ReadAsync(buffer, cancellationToken));
        }

        public override Task<int> ReadAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
        {
            return ReadAsync(buffer.AsMemory(offset, count), cancellationToken).AsTask();
        }

        private int Report(int read)
        {
            if (read > 0)
            {
                _bytesRead += read;
                _progress?.Invoke(_bytesRead, _inner.Length);
            }
            return read;
        }

        public override bool CanRead => _inner.CanRead;
        public override bool CanSeek => _inner.CanSeek;
        public override bool CanWrite => false;
        public override long Length => _inner.Length;

        public override long Position
        {
            get => _inner.Position;
            set
            {
                _inner.Position = value;
                _bytesRead = value;
            }
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            return _bytesRead = _inner.Seek(offset, origin);
        }

        public override void Flush() => _inner.Flush();
        public override void SetLength(long value) => throw new NotSupportedException();
        public override void Write(byte[] buffer, int offset, int count) => throw new NotSupportedException();

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _inner.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}

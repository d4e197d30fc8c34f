// Replacement for the outside library NamedPipeWrapper: one connected pipe; each message is a byte[] sent with a 4-byte big-endian length.
using System;
using System.Buffers.Binary;
using System.IO;
using System.IO.Pipes;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;

namespace NamedPipeWrapper
{
    public delegate void ConnectionEventHandler<TRead, TWrite>(NamedPipeConnection<TRead, TWrite> connection);

    public delegate void ConnectionMessageEventHandler<TRead, TWrite>(NamedPipeConnection<TRead, TWrite> connection, TRead message);

    /// <summary>Messages are byte[]: TRead and TWrite must be byte[].</summary>
    public class NamedPipeConnection<TRead, TWrite>
    {
        internal event ConnectionEventHandler<TRead, TWrite> Disconnected;
        internal event ConnectionMessageEventHandler<TRead, TWrite> ReceiveMessage;

        private readonly PipeStream _stream;
        private readonly Channel<byte[]> _outgoing = Channel.CreateUnbounded<byte[]>(new UnboundedChannelOptions { SingleReader = true });
        private readonly CancellationTokenSource _cts = new CancellationTokenSource();
        private int _closed;

        internal NamedPipeConnection(PipeStream stream)
        {
            _stream = stream;
        }

        /// <summary>Queues the message; it is written in order on the connection's writer. Dropped once the connection is closed.</summary>
        public void PushMessage(TWrite message)
        {
            _outgoing.Writer.TryWrite((byte[])(object)message);
        }

        public void Close()
        {
            if (Interlocked.Exchange(ref _closed, 1) != 0)
                return;
            _outgoing.Writer.TryComplete();
            _cts.Cancel();
            try { _stream.Dispose(); } catch { }
            Disconnected?.Invoke(this);
        }

        /// <summary>Starts the reader and the writer; the connection closes when the other end goes away or either fails.</summary>
        internal void Open()
        {
            Task.Run(ReadLoop);
            Task.Run(WriteLoop);
        }

        private async Task ReadLoop()
        {
            try
            {
                var header = new byte[4];
                while (true)
                {
                    await _stream.ReadExactlyAsync(header, _cts.Token);
                    var data = new byte[BinaryPrimitives.ReadInt32BigEndian(header)];
                    await _stream.ReadExactlyAsync(data, _cts.Token);
                    ReceiveMessage?.Invoke(this, (TRead)(object)data);
                }
            }
            catch
            {
            }
            Close();
        }

        private async Task WriteLoop()
        {
            try
            {
                await foreach (var data in _outgoing.Reader.ReadAllAsync(_cts.Token))
                {
                    var frame = new byte[4 + data.Length];
                    BinaryPrimitives.WriteInt32BigEndian(frame, data.Length);
                    data.CopyTo(frame, 4);
                    await _stream.WriteAsync(frame, _cts.Token);
                    await _stream.FlushAsync(_cts.Token);
                }
            }
            catch
            {
                Close();
            }
        }
    }
}

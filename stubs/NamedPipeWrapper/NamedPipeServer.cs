// Replacement for the outside library NamedPipeWrapper: a pipe server that accepts any number of clients, one connection each.
using System.Collections.Generic;
using System.IO.Pipes;
using System.Threading;
using System.Threading.Tasks;

namespace NamedPipeWrapper
{
    public class NamedPipeServer<TReadWrite>
    {
        public event ConnectionEventHandler<TReadWrite, TReadWrite> ClientConnected;
        public event ConnectionEventHandler<TReadWrite, TReadWrite> ClientDisconnected;
        public event ConnectionMessageEventHandler<TReadWrite, TReadWrite> ClientMessage;

        private readonly string _pipeName;
        private readonly List<NamedPipeConnection<TReadWrite, TReadWrite>> _connections = new List<NamedPipeConnection<TReadWrite, TReadWrite>>();
        private CancellationTokenSource _cts;

        public NamedPipeServer(string pipeName)
        {
            _pipeName = pipeName;
        }

        public void Start()
        {
            _cts = new CancellationTokenSource();
            var token = _cts.Token;
            Task.Run(() => AcceptLoop(token));
        }

        /// <summary>Stops accepting and closes every connection, raising ClientDisconnected for each.</summary>
        public void Stop()
        {
            _cts?.Cancel();
            NamedPipeConnection<TReadWrite, TReadWrite>[] open;
            lock (_connections)
                open = _connections.ToArray();
            foreach (var connection in open)
                connection.Close();
        }

        private async Task AcceptLoop(CancellationToken token)
        {
            while (!token.IsCancellationRequested)
            {
                var pipe = new NamedPipeServerStream(_pipeName, PipeDirection.InOut, NamedPipeServerStream.MaxAllowedServerInstances,
                    PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
                try
                {
                    await pipe.WaitForConnectionAsync(token);
                }
                catch
                {
                    pipe.Dispose();
                    if (token.IsCancellationRequested)
                        return;
                    continue;
                }
                var connection = new NamedPipeConnection<TReadWrite, TReadWrite>(pipe);
                connection.ReceiveMessage += (c, message) => ClientMessage?.Invoke(c, message);
                connection.Disconnected += c =>
                {
                    lock (_connections)
                        _connections.Remove(c);
                    ClientDisconnected?.Invoke(c);
                };
                lock (_connections)
                    _connections.Add(connection);
                // Raised before reading starts, so a handler sees the connection before its first message.
                ClientConnected?.Invoke(connection);
                connection.Open();
            }
        }
    }
}

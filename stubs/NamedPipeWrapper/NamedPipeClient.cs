// Replacement for the outside library NamedPipeWrapper: the client end, connecting to a NamedPipeServer by name.
using System.IO.Pipes;
using System.Threading;
using System.Threading.Tasks;

namespace NamedPipeWrapper
{
    public class NamedPipeClient<TReadWrite>
    {
        public event ConnectionMessageEventHandler<TReadWrite, TReadWrite> ServerMessage;
        public event ConnectionEventHandler<TReadWrite, TReadWrite> Disconnected;

        private readonly string _pipeName;
        private readonly string _serverName;
        private readonly CancellationTokenSource _cts = new CancellationTokenSource();
        private readonly ManualResetEventSlim _connected = new ManualResetEventSlim();
        private NamedPipeConnection<TReadWrite, TReadWrite> _connection;

        public NamedPipeClient(string pipeName, string serverName = ".")
        {
            _pipeName = pipeName;
            _serverName = serverName;
        }

        /// <summary>Connects in the background, waiting for the server to appear.</summary>
        public void Start()
        {
            Task.Run(async () =>
            {
                var pipe = new NamedPipeClientStream(_serverName, _pipeName, PipeDirection.InOut, PipeOptions.Asynchronous);
                try
                {
                    await pipe.ConnectAsync(_cts.Token);
                }
                catch
                {
                    pipe.Dispose();
                    return;
                }
                var connection = new NamedPipeConnection<TReadWrite, TReadWrite>(pipe);
                connection.ReceiveMessage += (c, message) => ServerMessage?.Invoke(c, message);
                connection.Disconnected += c => Disconnected?.Invoke(c);
                _connection = connection;
                connection.Open();
                _connected.Set();
                if (_cts.IsCancellationRequested)
                    connection.Close();
            });
        }

        /// <summary>True once connected within the time given.</summary>
        public bool WaitForConnection(int millisecondsTimeout)
        {
            return _connected.Wait(millisecondsTimeout);
        }

        /// <summary>Sends to the server; dropped while not connected.</summary>
        public void PushMessage(TReadWrite message)
        {
            _connection?.PushMessage(message);
        }

        public void Stop()
        {
            _cts.Cancel();
            _connection?.Close();
        }
    }
}

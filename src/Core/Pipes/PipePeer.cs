using System.IO.Pipes;
using System.Runtime.InteropServices;
using SolneZo.Core.Utilities;
using Openlabs.Mgcxm.Internal;

namespace SolneZo.Core.Pipes {
    /// <summary>
    /// A pipe end that is either a client or a server. The type is fixed at construction, so
    /// exactly one of ServerStream or ClientStream is non-null.
    /// </summary>
    public sealed class PipePeer {
        private PipeStream _pipeStream;
        private PipeType _type;

        public PipePeer(PipeType type, string pipeName, PipeDirection direction = PipeDirection.InOut) {
            _type       = type;
            // The client connects to a pipe of this name on the local machine ("."). The server
            // listens under the same name. Direction defaults to both ways.
            _pipeStream = _type == PipeType.Client ? new NamedPipeClientStream(".", pipeName, direction) : new NamedPipeServerStream(pipeName, direction);
        }

        public async Task WaitForConnectionAsync([Optional] CancellationToken cancellationToken) {
            // Clients have nothing to wait for, so this completes at once for them.
            if (!IsServer) return;

            await ServerStream.WaitForConnectionAsync(cancellationToken);
        }
        
        // I could have used a interface but instead of making an extra object in memory and all that jazz it's smarter I just make a few property checks
        // It's smarter because the type will never change, and it's only a barebones class with 2 types
        public bool IsServer => _type == PipeType.Server;
        public bool IsClient => _type == PipeType.Client;

        public NamedPipeServerStream ServerStream => _pipeStream as NamedPipeServerStream;
        public NamedPipeClientStream ClientStream => _pipeStream as NamedPipeClientStream;
    }
} // namespace SolneZo.Core.Pipes

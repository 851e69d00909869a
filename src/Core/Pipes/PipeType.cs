/*
 * Chooses whether a PipePeer acts as the server or the client end.
 */
namespace SolneZo.Core.Pipes {
    public enum PipeType {
        Client,
        Server
    }
} // namespace SolneZo.Core.Pipes

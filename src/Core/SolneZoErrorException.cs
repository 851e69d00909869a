namespace SolneZo.Core;

/// <summary>
/// Raised when an <see cref="Error"/> occurred rather than a C# Error.
/// </summary>
internal sealed class SolneZoErrorException : Exception {
    /// <summary>
    /// The detail part is added only when it is not null or empty.
    /// </summary>
    public SolneZoErrorException(Error error) : base($"(error code: {error.errorCode}) {error.message}{(string.IsNullOrEmpty(error.detail) ? "" : $", Detail = {error.detail}")}") {
    }
}

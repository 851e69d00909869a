namespace SolneZo.Core
{
    /// <summary>
    /// Error codes passed to Error.Create. Codes 3 and 18 are used directly by their callers.
    /// </summary>
    public static class ErrorType
    {
        public const int PromiseAlreadyCompleted = 1;
        public const int Cancelled = 2;
        public const int PromiseActionFailed = 4;
    }
}

namespace SolneZo.Domain;

/// <summary>
/// Only the Main domain hooks the process-wide events.
/// </summary>
public enum ApplicationDomainType {
    Main
}

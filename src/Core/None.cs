using System;

namespace SolneZo.Core
{
    /// <summary>
    /// A None useful as a type patameter
    /// </summary>
    internal readonly struct None : IEquatable<None> 
    {
        /// <summary>
        /// The default value
        /// </summary>
        public static readonly None DefaultValue = new None();

        /// <summary>
        /// Tests for equality
        /// </summary>
        /// <param name="other">The other object to test for equality</param>
        /// <returns>a bool indicating relative equality</returns>
        public bool Equals(None other) => other.GetHashCode() == this.GetHashCode();

        /// <summary>
        /// Get the hashcode of the None
        /// </summary>
        /// <returns>an integer representing the hashcode</returns>
        public override int GetHashCode() => -1;
    }
}

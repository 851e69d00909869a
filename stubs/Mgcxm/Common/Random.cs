// Stand-in for the Openlabs.Mgcxm library's random numbers.
namespace Openlabs.Mgcxm.Common {
    public static class Random {
        /// <summary>
        /// A number from min up to, not including, max.
        /// </summary>
        public static int Range(int min, int max) => System.Random.Shared.Next(min, max);
    }
} // namespace Openlabs.Mgcxm.Common

using System;

namespace MibeFen.Utils
{
    /// <summary>
    /// One shared random source for the whole application.
    /// </summary>
    public class RandomReal
    {
        public static RandomReal Instance { get; } = new RandomReal();

        private readonly Random random = new Random();

        /// <summary>
        /// A random number from min (included) to max (excluded).
        /// </summary>
        public double RandomD(double min, double max)
        {
            lock (random)
            {
                return min + random.NextDouble() * (max - min);
            }
        }
    }
}

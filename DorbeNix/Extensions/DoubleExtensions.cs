namespace DorbeNix.Extensions
{
    public static class DoubleExtensions
    {
        /// <summary>
        /// The value brought within [min, max].
        /// </summary>
        public static double Clamp(this double value, double min, double max)
        {
            if (value < min)
                return min;
            if (value > max)
                return max;
            return value;
        }
    }
}

namespace KivaCore.Physics
{
    /// <summary>
    /// Unit conversions of the physics values.
    /// </summary>
    public static class PhysicsConverter
    {
        public const double ZeroCelsiusInKelvin = 273.15;

        public static double KelvinToCelcius(double kelvin)
        {
            return kelvin - ZeroCelsiusInKelvin;
        }
    }
}

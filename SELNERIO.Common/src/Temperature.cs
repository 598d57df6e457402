namespace SELNERIO.Common
{
    public class Temperature
    {
        public static double toCelcius(double fahrenheit)
        {
            // e.g. 212 gives 100 and 32 gives 0.
            return (fahrenheit - 32) * 5 / 9;
        }

        public static double toFahrenheit(double celcius)
        {
            // e.g. 100 gives 212, and -40 gives -40.
            return celcius * 9 / 5 + 32;
        }
    }
}

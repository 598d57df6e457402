using System;

namespace SELNERIO.ZWave.Service.Rules
{
    /// <summary>
    /// Sunrise and sunset for a place and day, after the NOAA solar calculation (the sun's
    /// position from the Julian century, the equation of time and the declination, with the
    /// sun's centre 0.833 degrees below the horizon for refraction and its radius). Latitude is
    /// north positive, longitude east positive.
    /// </summary>
    public static class SunShineCalculator
    {
        /// <summary>
        /// The Julian day at 0h UT of the given calendar date.
        /// </summary>
        public static double getJD(int year, int month, int day)
        {
            if (month <= 2)
            {
                year -= 1;
                month += 12;
            }
            double a = Math.Floor(year / 100.0);
            double b = 2 - a + Math.Floor(a / 4);
            return Math.Floor(365.25 * (year + 4716)) + Math.Floor(30.6001 * (month + 1)) + day + b - 1524.5;
        }

        /// <summary>
        /// Minutes after local midnight of the sunrise (rise true) or sunset of the day jd.
        /// timezone is the standard offset from UTC in hours; dst adds one hour. NaN when the sun
        /// does not rise or set that day.
        /// </summary>
        public static double calcSunriseSet(bool rise, double jd, double latitude, double longitude, double timezone, bool dst)
        {
            // The first pass takes the sun's position at noon; the second at the first answer.
            double timeUtc = calcSunriseSetUtc(rise, jd + 0.5, latitude, longitude);
            timeUtc = calcSunriseSetUtc(rise, jd + timeUtc / 1440.0, latitude, longitude);
            return timeUtc + timezone * 60.0 + (dst ? 60.0 : 0.0);
        }

        public static DateTime getSunriseToday(double latitude, double longitude)
        {
            return getToday(true, latitude, longitude);
        }

        public static DateTime getSunsetToday(double latitude, double longitude)
        {
            return getToday(false, latitude, longitude);
        }

        private static DateTime getToday(bool rise, double latitude, double longitude)
        {
            DateTime today = DateTime.Today;
            bool dst = today.AddHours(12).IsDaylightSavingTime();
            double timezone = TimeZone.CurrentTimeZone.GetUtcOffset(today.AddHours(12)).TotalHours - (dst ? 1 : 0);
            return today.AddMinutes(calcSunriseSet(rise, getJD(today.Year, today.Month, today.Day), latitude, longitude, timezone, dst));
        }

        /// <summary>
        /// Minutes after 0h UT of the event, with the sun's position taken at Julian day jd.
        /// </summary>
        private static double calcSunriseSetUtc(bool rise, double jd, double latitude, double longitude)
        {
            double t = (jd - 2451545.0) / 36525.0;
            double hourAngle = calcHourAngle(latitude, calcSunDeclination(t));
            if (!rise)
                hourAngle = -hourAngle;
            double delta = longitude + radToDeg(hourAngle);
            return 720 - 4.0 * delta - calcEquationOfTime(t);
        }

        private static double calcHourAngle(double latitude, double declination)
        {
            double lat = degToRad(latitude);
            double dec = degToRad(declination);
            double cosHa = Math.Cos(degToRad(90.833)) / (Math.Cos(lat) * Math.Cos(dec)) - Math.Tan(lat) * Math.Tan(dec);
            return Math.Acos(cosHa);
        }

        private static double calcGeomMeanLongSun(double t)
        {
            double l0 = 280.46646 + t * (36000.76983 + t * 0.0003032);
            l0 %= 360.0;
            return l0 < 0 ? l0 + 360.0 : l0;
        }

        private static double calcGeomMeanAnomalySun(double t)
        {
            return 357.52911 + t * (35999.05029 - 0.0001537 * t);
        }

        private static double calcEccentricityEarthOrbit(double t)
        {
            return 0.016708634 - t * (0.000042037 + 0.0000001267 * t);
        }

        private static double calcSunEqOfCenter(double t)
        {
            double m = degToRad(calcGeomMeanAnomalySun(t));
            return Math.Sin(m) * (1.914602 - t * (0.004817 + 0.000014 * t)) + Math.Sin(2 * m) * (0.019993 - 0.000101 * t) + Math.Sin(3 * m) * 0.000289;
        }

        private static double calcSunApparentLong(double t)
        {
            double trueLong = calcGeomMeanLongSun(t) + calcSunEqOfCenter(t);
            double omega = 125.04 - 1934.136 * t;
            return trueLong - 0.00569 - 0.00478 * Math.Sin(degToRad(omega));
        }

        private static double calcObliquityCorrection(double t)
        {
            double seconds = 21.448 - t * (46.8150 + t * (0.00059 - t * 0.001813));
            double e0 = 23.0 + (26.0 + seconds / 60.0) / 60.0;
            double omega = 125.04 - 1934.136 * t;
            return e0 + 0.00256 * Math.Cos(degToRad(omega));
        }

        private static double calcSunDeclination(double t)
        {
            double e = degToRad(calcObliquityCorrection(t));
            double lambda = degToRad(calcSunApparentLong(t));
            return radToDeg(Math.Asin(Math.Sin(e) * Math.Sin(lambda)));
        }

        /// <summary>
        /// Apparent minus mean solar time, in minutes.
        /// </summary>
        private static double calcEquationOfTime(double t)
        {
            double epsilon = degToRad(calcObliquityCorrection(t));
            double l0 = degToRad(calcGeomMeanLongSun(t));
            double e = calcEccentricityEarthOrbit(t);
            double m = degToRad(calcGeomMeanAnomalySun(t));
            double y = Math.Tan(epsilon / 2.0);
            y *= y;
            double eTime = y * Math.Sin(2.0 * l0) - 2.0 * e * Math.Sin(m) + 4.0 * e * y * Math.Sin(m) * Math.Cos(2.0 * l0)
                - 0.5 * y * y * Math.Sin(4.0 * l0) - 1.25 * e * e * Math.Sin(2.0 * m);
            return radToDeg(eTime) * 4.0;
        }

        private static double degToRad(double degrees)
        {
            return Math.PI * degrees / 180.0;
        }

        private static double radToDeg(double radians)
        {
            return 180.0 * radians / Math.PI;
        }
    }
}

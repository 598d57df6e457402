using SELNERIO.ZWave.Service.Rules;
using Xunit;

namespace SELNERIO.Tests.Rules
{
    public class SunShineCalculatorTests
    {
        /// <summary>
        /// London (51.5074 N, 0.1278 W) on 21 June 2023: sunrise 04:43 and sunset 21:21, British
        /// Summer Time (UTC+0 with daylight saving).
        /// </summary>
        [Fact]
        public void givesTheKnownSunriseAndSunsetOfLondonAtMidsummer()
        {
            double jd = SunShineCalculator.getJD(2023, 6, 21);
            Assert.Equal(2460116.5, jd);

            double sunrise = SunShineCalculator.calcSunriseSet(true, jd, 51.5074, -0.1278, 0, true);
            double sunset = SunShineCalculator.calcSunriseSet(false, jd, 51.5074, -0.1278, 0, true);

            Assert.InRange(sunrise, 4 * 60 + 42, 4 * 60 + 44);
            Assert.InRange(sunset, 21 * 60 + 20, 21 * 60 + 22);
        }
    }
}

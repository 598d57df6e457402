/*
 * Base class for rule conditions, with parsers that turn the condition's text fields into devices,
 * integers and times. Subclasses call these helpers from their constructors and implement
 * conditionEvaluation. getTimeValue turns the keywords sunrise and sunset into today's solar
 * times, turns dark into a shared marker value, and parses anything else as a date or time.
 */
using System;
using SELNERIO.HA.DeviceController.Common;
using SELNERIO.HA.DeviceController.Common.Device;
using SELNERIO.Common;
using SELNERIO.ZWave.BusinessObjects;

namespace SELNERIO.ZWave.Service.Rules.Conditions
{
    public abstract class Condition
    {
        /// <summary>
        /// Fixed marker returned for "dark". Callers detect it by equality, as BetweenTimes does,
        /// so it has no meaning as a real time.
        /// </summary>
        public static DateTime darkTime = new DateTime(2000, 11, 11, 11, 11, 11, 11);

        public abstract bool conditionEvaluation();

        /// <summary>
        /// Returns null when the text isn't a GUID; otherwise it returns whatever the device
        /// manager returns for that id.
        /// </summary>
        public HaDevice getDevice(String data)
        {
            Guid deviceId;

            if (Guid.TryParse(data, out deviceId))
            {
                return HA.DeviceController.Common.HaControllerInterface.DeviceManager.getDeviceManager().getDevice(deviceId);
            }

            return null; //device could not be found
        }

        public int getIntValue(String data)
        {
            int value;
            // A failed parse returns -1, so a stored value of -1 can't be told apart from
            // unparseable text.
            if (Int32.TryParse(data, out value))
            {
                return value;
            }

            return -1; //cannot parse
        }

        public DateTime getTimeValue(String data)
        {
            DateTime time;

            // The lookup yields the standard-time offset, with the DST flag passed separately to
            // the calculator. For example, a UTC+2 summer offset becomes 1.
            double timeZoneOffset = TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now).TotalHours;
            if (DateTime.Now.IsDaylightSavingTime())
            {
                timeZoneOffset -= 1;
            }

            double julian = SunShineCalculator.getJD(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
            // Keywords are matched case-insensitively through ToLower. The calculator's result is
            // added as minutes after today's midnight.
            if (data.ToLower() == "sunrise")
            {
                double sunMinutes = SunShineCalculator.calcSunriseSet(true, julian, DBSettings.latitude, DBSettings.longitude, timeZoneOffset, DateTime.Now.IsDaylightSavingTime());

                time = DateTime.Now.Date.AddMinutes(sunMinutes);
            }
            else if (data.ToLower() == "sunset")
            {
                double sunMinutes = SunShineCalculator.calcSunriseSet(false, julian, DBSettings.latitude, DBSettings.longitude, timeZoneOffset, DateTime.Now.IsDaylightSavingTime());

                time = DateTime.Now.Date.AddMinutes(sunMinutes);
            }
            else if (data.ToLower() == "dark")
            {
                time = Condition.darkTime;
            }
            else
            {
                // A failed parse leaves time at DateTime.MinValue. A time-only string such as
                // "7:30 PM" gets today's date.
                DateTime.TryParse(data, out time);
            }

            return time;
        }
    }
}

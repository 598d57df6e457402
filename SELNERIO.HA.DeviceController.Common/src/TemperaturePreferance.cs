/*
 * Temperature scale with values from 1; Celcius and celsius equal Celsius, and Fahrenheit equals
 * Farenheit.
 */
namespace SELNERIO.HA.DeviceController.Common
{
    public enum TemperaturePreferance
    {
        Celsius = 1,
        Farenheit = 2,
        Sensor = 3,
        Celcius = Celsius,
        celsius = Celsius,
        Fahrenheit = Farenheit
    }
}

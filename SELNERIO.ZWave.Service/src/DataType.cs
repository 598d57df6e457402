/*
 * Lists three kinds of value, integer, boolean and string, as named constants with no explicit
 * numeric values assigned.
 */
using SELNERIO.Common;
using SELNERIO.HA.DeviceController.Common;
using SELNERIO.HA.DeviceController.Common.Device;
using SELNERIO.ZWave.BusinessObjects;
using SELNERIO.ZWave.Data;
using SELNERIO.ZWave.Service.Rules;
using SELNERIO.ZWave.Service.Rules.Conditions;

namespace SELNERIO.ZWave.Service
{
    public enum DataType
    {
        INTEGER,
        BOOL,
        STRING
    }
}

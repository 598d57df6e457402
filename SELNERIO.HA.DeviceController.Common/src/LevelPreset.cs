/*
 * Stores one level preset: a phone id, a byte level and a preset location.
 */
using System;

namespace SELNERIO.HA.DeviceController.Common
{
    public class LevelPreset
    {
        public String phoneId { get; set; }
        public byte level { get; set; }
        public int presetLocation { get; set; }
    }
}

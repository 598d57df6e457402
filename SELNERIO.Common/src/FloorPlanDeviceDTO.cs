/*
 * Places one device on a floor plan: integer x and y, a scale, a node number, and on and off
 * images as raw bytes with optional image ids; the device id may be null.
 */
using System;

namespace SELNERIO.Common
{
	public class FloorPlanDeviceDTO
	{
	    public int y { get; set; }
        public int x { get; set; }
        public int nodeId { get; set; }
        public Guid planDeviceId { get; set; }
        public Guid planId { get; set; }
        public double scale { get; set; }
        public byte[] imageOff { get; set; }
        public byte[] imageOn { get; set; }
        public Guid? stateOffImageId { get; set; }
        public Guid? stateOnImageId { get; set; }
        public Guid? deviceId { get; set; }
	}
}

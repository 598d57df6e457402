using System;

namespace SELNERIO.ZWave.BusinessObjects
{
    /// <summary>
    /// The floor plan as FloorPlan.getPlan hands it out, with its background image.
    /// </summary>
    public class FloorPlanDTO
    {
        public Guid planId { get; set; }

        public string planName { get; set; }

        public int? bgWidth { get; set; }

        public int? bgHeight { get; set; }

        public byte[] imageBackground { get; set; }

        /// <summary>
        /// The background encoded for the file call; a plan without a background gives null.
        /// </summary>
        public string imageBackgroundB64 { get { return imageBackground == null ? null : Convert.ToBase64String(imageBackground); } }

        public DateTime lastChangeDate { get; set; }
    }
}

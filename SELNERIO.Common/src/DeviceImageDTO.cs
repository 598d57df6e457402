/*
 * Carries a named device image whose Base64 text is encoded from imageData on each read.
 */
using System;

namespace SELNERIO.Common
{
    public class DeviceImageDTO
    {
        public byte[] imageData { get; set; }

        public string imageDataB64 { get { return Convert.ToBase64String(imageData); } }

        public string imageName { get; set; }

        public Guid imageId { get; set; }
    }
}

/*
 * Describes a floor plan's files and change time. lastChangeDateUtc renders that time in UTC as
 * MMddyyyyHHmmss and ignores any value written to it.
 */
using System;
using System.Collections.Generic;

namespace SELNERIO.Common
{
	public class FloorPlanMetaData
	{
        public Guid floorPlanId { get; set; }
        
        public DateTime lastChangeDate { get; set; }

	    public string lastChangeDateUtc { get { return lastChangeDate.ToUniversalTime().ToString("MMddyyyyHHmmss"); } set { } }

        public List<FloorPlanFileName> fileNames { get; set; }
	}

    public class FloorPlanFileName
    {
         public FloorPlanFileType fileType { get; set; }
         public string imageId { get; set; }
    }
}

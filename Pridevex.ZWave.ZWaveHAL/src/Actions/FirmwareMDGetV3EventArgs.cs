using System;
using System.Collections.Generic;
using Generated = Pridevex.ZWave.ZWaveXml.Generated;

namespace Pridevex.ZWave.ZWaveHAL.Actions
{
    /// <summary>
    /// Event information to pass to the FIRMWARE_MD_GET handler
    /// </summary>
    public class FirmwareMDGetV3EventArgs : FirmwareMDGetEventArgs
    {
        private bool mFirmwareUpgradable;
        private Byte mNumOfFirmwareTargets;
        private Byte[] mMaxFragmentSize;
        private List<Byte[]> mFirmwareIds;
        
        /// <summary>
        /// Constructor for FirmwareMDGetV3EventArgs class.
        /// </summary>
        public FirmwareMDGetV3EventArgs(Byte manufacturerIdMSB, Byte manufacturerIdLSB, Byte firmwareIdMSB, Byte firmwareIdLSB, Byte checksumMSB, Byte checksumLSB)
        : base(manufacturerIdMSB, manufacturerIdLSB, firmwareIdMSB, firmwareIdLSB, checksumMSB, checksumLSB) {}

        /// <summary>
        /// Constructor for FirmwareMDGetV3EventArgs class.
        /// </summary>
        public FirmwareMDGetV3EventArgs(Byte[] manufacturerId, Byte[] firmwareId, Byte[] checksum, Byte firmwareUpgradable, Byte numOfFirmwareTargets, Byte[] maxFragmentSize, IList<Generated.COMMAND_CLASS_FIRMWARE_UPDATE_MD_V3.FIRMWARE_MD_REPORT.TVG1> firmwareIds )
        : base(manufacturerId, firmwareId, checksum ) 
        {
            // Any nonzero byte counts as upgradable, so 1 and 255 both give true and only 0 gives
            // false.
            FirmwareUpgradable = firmwareUpgradable == 0 ? false : true;
            NumOfFirmwareTargets = numOfFirmwareTargets;
            // Kept as the raw byte array, so the fragment size is not assembled into a number
            // here.
            MaxFragmentSize = maxFragmentSize;

            // The list is created only when the report has entries, so an empty report leaves
            // FirmwareIds null rather than empty, and handlers must check for null.
            if (firmwareIds.Count > 0)
            {
                FirmwareIds = new List<Byte[]>();
            }

            // A null firmwareIds throws here, because Count is read without a null check.
            for (int i = 0; i < firmwareIds.Count; i++) 
            {
                Generated.COMMAND_CLASS_FIRMWARE_UPDATE_MD_V3.FIRMWARE_MD_REPORT.TVG1 tvg = firmwareIds[i];
                // Entries without an id are skipped, so FirmwareIds can hold fewer items than
                // firmwareIds and than NumOfFirmwareTargets; indexes in the two lists need not
                // match.
                if (tvg.firmwareId != null)
                {
                    // The byte array is stored by reference, so later changes to the group's array
                    // show up here.
                    FirmwareIds.Add(tvg.firmwareId);
                }

                
            }

        }

        /// <summary>
        /// From Firmware Upgradable of Firmware Update MD V3 Command Class Specification.
        /// </summary>
        public bool FirmwareUpgradable
        {
            get { return mFirmwareUpgradable; }
            set { mFirmwareUpgradable = value; }
        }

        /// <summary>
        /// From Number of firmware targets of Firmware Update MD V3 Command Class Specification.
        /// </summary>
        public Byte NumOfFirmwareTargets
        {
            get { return mNumOfFirmwareTargets; }
            set { mNumOfFirmwareTargets = value; }
        }

        /// <summary>
        /// From Maximum Fragment Size of Firmware Update MD V3 Command Class Specification.
        /// </summary>
        public Byte[] MaxFragmentSize
        {
            get { return mMaxFragmentSize; }
            set { mMaxFragmentSize = value; }
        }

        /// <summary>
        /// From Firmware ID of Firmware Update MD V3 Command Class Specification (TVG1).
        /// </summary>
        public List<Byte[]> FirmwareIds
        {
            get { return mFirmwareIds; }
            set { mFirmwareIds = value; }
        }

    }
}

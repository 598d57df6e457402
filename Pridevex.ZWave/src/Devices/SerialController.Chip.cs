namespace Pridevex.ZWave.Devices
{
    /// <summary>
    /// The chip of the stick, as its init data reports it (type 5, revision 0: a ZW0500).
    /// </summary>
    public partial class SerialController
    {
        private byte mChipType;
        private byte mChipRevision;

        public byte ChipType
        {
            get { return mChipType; }
        }

        public byte ChipRevision
        {
            get { return mChipRevision; }
        }
    }
}

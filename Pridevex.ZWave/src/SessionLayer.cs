namespace Pridevex.ZWave
{
    /// <summary>
    /// Hands out the funcID (sequence number) that ties a Serial API callback to its request.
    /// </summary>
    public static class SessionLayer
    {
        private static readonly object mLocker = new object();
        private static byte mSequenceNumber = 1;

        /// <summary>
        /// Runs 2..255: the retVal byte of a response sits where a callback's funcID does, so 0 and
        /// 1 are never handed out.
        /// </summary>
        public static byte SequenceNumber
        {
            get
            {
                lock (mLocker)
                {
                    mSequenceNumber = (byte)(mSequenceNumber == 0xFF ? 2 : mSequenceNumber + 1);
                    return mSequenceNumber;
                }
            }
        }
    }
}

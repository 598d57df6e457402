using System;

namespace Pridevex.ZWave.Actions
{
    /// <summary>
    /// A class used by a SerialHandler to respond to responses from the controller
    /// </summary>
    public class ActionHandler
    {
        private ByteIndex[] mMask;

        /// <summary>
        /// The mask to match with the incoming data
        /// </summary>
        public ByteIndex[] Mask
        {
            get { return mMask; }
            set { mMask = value; }
        }

        private ActionDelegate mAction;

        /// <summary>
        /// Method to call when the action has been received
        /// </summary>
        public ActionDelegate Action
        {
            get { return mAction; }
            set { mAction = value; }
        }

        /// <summary>
        /// The constructor for the action delegate
        /// </summary>
        /// <param name="mask">The mask to match with the incoming data</param>
        /// <param name="action">Method to call when the masked value has been received</param>
        public ActionHandler(ByteIndex[] mask, ActionDelegate action)
        {
            mMask = mask;
            mAction = action;
        }

        /// <summary>
        /// Determines whether the action delegate contains the specified mask
        /// </summary>
        /// <param name="payload">The data to samle the mask against</param>
        /// <returns>true if the mask is matched, otherwise false</returns>
        public bool WaitingFor(byte[] payload)
        {
            // An empty mask matches any payload, because found starts true and the loop body never
            // runs.
            bool found = true;

            // Mask entry n is tested against payload byte n, and the loop stops at the first entry
            // that fails.
            for (int byteIndex = 0; byteIndex < mMask.Length && found != false; byteIndex++)
            {
                if (byteIndex < payload.Length)
                {
                    if (mMask[byteIndex].Presence == Presence.Value)
                    {
                        // A MaskInData of zero compares the whole byte. Otherwise only the bits
                        // set in MaskInData are compared: MaskInData 0x0F with Value 0x03 matches
                        // payload 0xA3.
                        if (mMask[byteIndex].MaskInData > 0)
                            found = ((payload[byteIndex] & mMask[byteIndex].MaskInData) == mMask[byteIndex].Value);
                        else
                            found = (payload[byteIndex] == mMask[byteIndex].Value);
                    }
                    else if (mMask[byteIndex].Presence == Presence.NotValue)
                    {
                        if (mMask[byteIndex].MaskInData > 0)
                            found = ((payload[byteIndex] & mMask[byteIndex].MaskInData) != mMask[byteIndex].Value);
                        else
                            found = (payload[byteIndex] != mMask[byteIndex].Value);

                    }
                    else if (mMask[byteIndex].Presence == Presence.AnyValue)
                    {
                        // AnyValue only requires that the payload reaches this position.
                        found = true;
                    }
                }
                else
                {
                    // A payload shorter than the mask never matches, even when all the remaining
                    // entries are AnyValue.
                    found = false;
                }
            }

            return found;
        }
    }
}

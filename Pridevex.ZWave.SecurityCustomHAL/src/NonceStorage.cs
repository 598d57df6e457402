/*
 * Keeps nonces in a dictionary, each aging out by the internal timeout given in milliseconds.
 * RegisterInternal stores a new nonce or replaces one past its timeout, and returns null while an
 * existing nonce under the same key is still fresh. FindInternal reads a stored nonce back by node
 * id and nonce id and hands out its value only while it is younger than that timeout. Both methods
 * share the dictionary and timeout, and DateTime.Now is compared with each nonce's creation time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pridevex.Framework;
using Pridevex.ZWave;

namespace Pridevex.ZWave.SecurityCustomHAL
{
    /// <summary>
    /// Implements 
    /// - Nonce storage with timeout feature.
    /// Each nonce is stored under a key built from the node id and the nonce index.
    /// </summary>
    public class NonceStorage
    {
        #region Class LifeCycle
        /// <summary>
        /// Entries are never removed here; an expired nonce stays until RegisterInternal overwrites
        /// its key.
        /// </summary>
        Dictionary<UInt16, Nonce> Internal;
        // a TimeSpan nonce variable
        TimeSpan InternalNonceTimeout;

        /// <summary>
        /// capacity only presizes the dictionary.
        /// </summary>
        public NonceStorage(Int32 capacity, Int32 internalNonceTimeout, Int32 externalNonceTimeout)
        {
            this.InternalNonceTimeout = TimeSpan.FromMilliseconds(internalNonceTimeout);
            this.Internal = new Dictionary<UInt16, Nonce>(capacity);
        }
        #endregion
        #region Instance Methods

        /// <summary>
        /// Null means the request was refused and the older nonce kept. With a 10000 ms timeout, an
        /// existing nonce 3 s old yields null, while one 12 s old is replaced and the new value
        /// returned.
        /// </summary>
        public byte[] RegisterInternal(byte nodeId, byte[] nonceData)
        {
            byte[] nonceValue = null;
            Nonce nonce = new Nonce(nodeId, nonceData);
            if (!Internal.ContainsKey(nonce.Key))
            {
                Tools._writeDebugDiagnosticMessage("+" + nonce);
                Internal.Add(nonce.Key, nonce);
                nonceValue = nonce.Value;
            }
            else
            {
                TimeSpan diff = DateTime.Now - Internal[nonce.Key].CreatedAt;
                // Strictly greater, so a nonce whose age equals the timeout is not replaced.
                if (diff > InternalNonceTimeout)
                {
                    Tools._writeDebugDiagnosticMessage("-" + Internal[nonce.Key] + " +" + nonce);
                    Internal[nonce.Key] = nonce;
                    nonceValue = nonce.Value;
                }
                else
                {
                    Tools._writeDebugDiagnosticMessage("?" + Internal[nonce.Key]);
                }

            }
            return nonceValue;
        }

        // should be used only by the other methods or the main application.
        internal byte[] FindInternal(byte nodeId, byte nonceId)
        {
            byte[] nonceValue = null;
            UInt16 key = Nonce.GetKey(nodeId, nonceId);
            if (Internal.ContainsKey(key))
            {
                Tools._writeDebugDiagnosticMessage("=" + Internal[key]);
                TimeSpan diff = DateTime.Now - Internal[key].CreatedAt;
                // An expired nonce gives null here but is left in place.
                if (diff < InternalNonceTimeout)
                {
                    nonceValue = Internal[key].Value;
                }
            }
            else
            {
                Tools._writeDebugDiagnosticMessage("=none");
            }
            return nonceValue;
        }
        #endregion
    }
}

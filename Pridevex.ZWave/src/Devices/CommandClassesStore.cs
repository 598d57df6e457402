using Pridevex.ZWave.Events;
using System;
using Pridevex.ZWave;

namespace Pridevex.ZWave.Devices
{
    /// <summary>
    /// A class that performs common tasks for command classes
    /// </summary>
    public class CommandClassesStore
    {
        #region Private Member Variables
        /// <summary>
        /// Length in bytes of a node mask.
        /// </summary>
        private const byte EEP_BITMASK_LENGTH = 29;

        /// <summary>
        /// The controller
        /// </summary>
        private IController mController;

        /// <summary>
        /// Location in EEPROM where class flags start
        /// </summary>
        private uint EEPROM_START;

        /// <summary>
        /// Max number of Classes that we can store in the stored class array
        /// </summary>
        private uint EEP_MAX_CLASSES;

        /// <summary>
        /// Address to start writing the NodeMask's at
        /// </summary>
        private uint EEP_CLASS_START;

        private byte[] storedClasses;
        private NodeBitmask[] NodeMask;
        private bool mUsingExternalStorage;
        #endregion

        #region Event Definitions
        /// <summary>
        /// Raised when the listener requests storage buffer data.
        /// </summary>
        [CLSCompliant(false)]
        public event GetExternalStorageBufferEventHandler GetExternalStorageBuffer;

        /// <summary>
        /// Raised when the listener puts storage buffer data.
        /// </summary>
        [CLSCompliant(false)]
        public event PutExternalStorageBufferEventHandler PutExternalStorageBuffer;
        #endregion

        #region Constructor(s)/Destructor
        /// <summary>
        /// Initializes a new instance of the CommandClassesStore class.
        /// </summary>
        private CommandClassesStore()
        {
        }

        /// <summary>
        /// Initializes a new instance of the CommandClassesStore class.
        /// </summary>
        [CLSCompliant(false)]
        public CommandClassesStore(
            IController controller, 
            bool useExternalStorage,
            uint eepromStart, 
            uint MaskMaxCount)
        {
            EEPROM_START = eepromStart;
            EEP_MAX_CLASSES = MaskMaxCount;
            // The class table takes EEP_MAX_CLASSES bytes from EEPROM_START, and the node masks
            // follow it directly at EEP_BITMASK_LENGTH bytes per slot. With a start of 0x100 and
            // 32 slots, masks begin at 0x120 and slot 3's mask is at 0x177.
            EEP_CLASS_START = EEPROM_START + EEP_MAX_CLASSES;
            // A class value of 0x00 marks a free slot, so every slot stays free until Load reads a
            // table.
            storedClasses = new byte[EEP_MAX_CLASSES];
            mController = controller;
            mUsingExternalStorage = useExternalStorage;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Loads the stored command class table and the node masks of the stored classes.
        /// </summary>
        [CLSCompliant(false)]
        public void Load()
        {
            // NodeMask is only created here, so Store, CmdClasses and IsSupported need Load to
            // have run first.
            NodeMask = new NodeBitmask[EEP_MAX_CLASSES];
            for (int i = 0; i < NodeMask.Length; i++)
            {
                NodeMask[i] = new NodeBitmask(EEP_BITMASK_LENGTH);
            }

            // The class table is read before the masks because only slots holding a non-zero class
            // have their mask fetched. Empty slots keep a freshly created mask.
            GetStoredClassTable();

            for (byte classId = 0; classId < storedClasses.Length; classId++)
            {
                if (storedClasses[classId] != 0x00)
                {
                    GetStoredMask(classId);
                }
            }
        }

        /// <summary>
        /// Save's a new command class for a node id if the class is supported
        /// </summary>
        /// <param name="nodeId">Node id to store new class for</param>
        /// <param name="cmdClass">New class to add to Node id</param>
        /// <returns>True if the class was stored, false if the class table is full</returns>
        [CLSCompliant(false)]
        public bool Store(byte nodeId, byte cmdClass)
        {
            uint i, emptyClass;

            // Check if class is stored by searching the memory table, if not put it in memory
            for (i = 0, emptyClass = EEP_MAX_CLASSES; i < EEP_MAX_CLASSES; i++)
            {
                // Remembers the first free slot while scanning. A slot that already holds cmdClass
                // still takes precedence over it.
                if (storedClasses[i] == 0x00 && emptyClass == EEP_MAX_CLASSES)
                {
                    emptyClass = i;
                }

                if (storedClasses[i] == cmdClass)
                {
                    break;
                }
            }

            // The class already has a slot, so only this node's bit is set.
            if (i < EEP_MAX_CLASSES)
            {
                // Update the nodemask to reflect the new class
                StoreNodeMaskByte(nodeId, (byte)i, true);
            }
            else
            {
                if (emptyClass < EEP_MAX_CLASSES)
                {
                    // our class was not found so we create the new class
                    StoreClassIndex((byte)emptyClass, cmdClass);
                    // The mask of a newly claimed slot is cleared so that only this node is marked
                    // for the class.
                    NodeMask[emptyClass].ZWaveNodeMaskClear();
                    StoreNodeMaskByte(nodeId, (byte)emptyClass, true);
                }
                else
                {
                    // command class table is full
                    return false;
                }
            }

            // Write failures are caught inside the helpers, so true only means a slot was found or
            // claimed.
            return true;
        }

        /// <summary>
        /// Get's the list of command classes supported by the specified node id.
        /// </summary>
        /// <param name="nodeId">The node id to get the command classes for</param>
        /// <returns>The command classes supported by the node</returns>
        [CLSCompliant(false)]
        public byte[] CmdClasses(byte nodeId)
        {
            // Sized for the case where the node supports every stored class. The result is trimmed
            // to the classes found, in slot order.
            byte[] buff = new byte[EEP_MAX_CLASSES];
            int idx = 0;

            for (uint i = 0; i < EEP_MAX_CLASSES; i++)
            {
                if (this.storedClasses[i] != 0x00 && this.NodeMask[i].ZWaveNodeMaskNodeIn(nodeId))
                {
                    buff[idx++] = storedClasses[i];
                }
            }

            if (idx != 0)
            {
                byte[] bytes = new byte[idx];

                while (idx != 0)
                {
                    bytes[idx - 1] = buff[idx - 1];
                    idx--;
                }

                return bytes;
            }
            else
            {
                // A node with no classes gets an empty array, never null.
                return new byte[0];
            }
        }

        /// <summary>
        /// Get's the state of a command class in relation to a node id.
        /// </summary>
        /// <param name="nodeId">The node id to check the command class for</param>
        /// <param name="cmdClass">The class to check</param>
        /// <returns>True if the node supports the command class otherwise false</returns>
        [CLSCompliant(false)]
        public bool IsSupported(byte nodeId, byte cmdClass)
        {
            byte index = CmdClassToIndex(cmdClass);

            // 255 is the value CmdClassToIndex returns for a class that has no slot.
            if (index == 255)
            {
                return false;
            }

            return this.NodeMask[index].ZWaveNodeMaskNodeIn(nodeId);
        }

        /// <summary>
        /// Clears all the eeprom data.
        /// </summary>
        [CLSCompliant(false)]
        public void ClearEEPROMData()
        {
            int i;

            if (NodeMask != null)
            {
                // Each mask is cleared in memory and then written out in its cleared state. When
                // Load has not run, only the class table is zeroed in storage.
                for (i = 0; i < EEP_MAX_CLASSES; i++)
                {
                    NodeMask[i].ZWaveNodeMaskClear();

                    if (!UsingExternalStorage)
                        mController.Memory.PutBuffer(EEP_CLASS_START + (uint)(i * EEP_BITMASK_LENGTH), NodeMask[i].Get(),
                            EEP_BITMASK_LENGTH);
                    else
                        if (PutExternalStorageBuffer != null)
                            PutExternalStorageBuffer(EEP_CLASS_START + (uint)(i * EEP_BITMASK_LENGTH), NodeMask[i].Get(),
                                EEP_BITMASK_LENGTH);
                }
            }

            // An all-zero table marks every slot free, so the next Load finds no stored classes.
            byte[] buff = new byte[EEP_MAX_CLASSES];
            storedClasses = new byte[EEP_MAX_CLASSES];

            if (!UsingExternalStorage)
                mController.Memory.PutBuffer(EEPROM_START, buff, EEP_MAX_CLASSES);
            else
                if (PutExternalStorageBuffer != null)
                    PutExternalStorageBuffer(EEPROM_START, buff, EEP_MAX_CLASSES);
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Store's a command class marked in a specified index in device memory.
        /// </summary>
        /// <param name="index">index to store the class at</param>
        /// <param name="cmdClass">The class to store at the index</param>
        [CLSCompliant(false)]
        private void StoreClassIndex(byte index, byte cmdClass)
        {
            // The memory copy is updated before the write, so it keeps the new class even when the
            // write throws; the exception is only logged.
            storedClasses[index] = cmdClass;

            try
            {
                // With external storage and no PutExternalStorageBuffer subscriber, the change is
                // kept only in memory.
                if (!UsingExternalStorage)
                    mController.Memory.PutByte(EEPROM_START + index, cmdClass);
                else
                    if (PutExternalStorageBuffer != null)
                        PutExternalStorageBuffer(EEPROM_START + index, new byte[] { cmdClass }, 1);
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e.Message.ToString());
            }
        }

        /// <summary>
        /// Store's a NodeMask for a specific class to reflect support changes in a node.
        /// </summary>
        /// <param name="nodeId">The id of the node that support changes</param>
        /// <param name="index">The index of the class to mark in the mask</param>
        /// <param name="isSupported">True if node supports the class otherwise false</param>
        [CLSCompliant(false)]
        private void StoreNodeMaskByte(byte nodeId, byte index, bool isSupported)
        {
            uint address, offset;
            byte maskByte;

            try
            {
                // The address of the slot's mask, e.g. slot 2 is at EEP_CLASS_START + 58. The
                // offset is the byte holding the node's bit: nodes 1–8 use byte 0 and node 10 uses
                // byte 1, so 29 bytes cover nodes 1–232.
                address = EEP_CLASS_START + (uint)(EEP_BITMASK_LENGTH * index);
                offset = (uint)(nodeId - 1) >> 3;   // integer division

                if (isSupported)
                {
                    NodeMask[index].ZWaveNodeMaskSetBit(nodeId);
                }
                else
                {
                    NodeMask[index].ZWaveNodeMaskClearBit(nodeId);
                }

                // Only the single byte at the node's offset is written, not the whole mask.
                maskByte = NodeMask[index].Get(nodeId);

                if (!UsingExternalStorage)
                    mController.Memory.PutByte(address + offset, maskByte);
                else
                    if (PutExternalStorageBuffer != null)
                        PutExternalStorageBuffer(address + offset, new byte[] { maskByte }, 1);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Get's a specified bitmask from device memory.
        /// </summary>
        /// <param name="maskNo">The id of the mask to retrieve.</param>
        [CLSCompliant(false)]
        private void GetStoredMask(byte maskNo)
        {
            try
            {
                byte[] mask = null;

                // With external storage and no GetExternalStorageBuffer subscriber, mask stays
                // null.
                if (!UsingExternalStorage)
                    mask = mController.Memory.GetBuffer(EEP_CLASS_START + (uint)(maskNo * EEP_BITMASK_LENGTH),
                        EEP_BITMASK_LENGTH);
                else
                    if (GetExternalStorageBuffer != null)
                        mask = GetExternalStorageBuffer(EEP_CLASS_START + (uint)(maskNo * EEP_BITMASK_LENGTH), EEP_BITMASK_LENGTH);

                if (NodeMask.Length > maskNo)
                    NodeMask[maskNo].Store(mask);
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e.Message.ToString());
            }
        }

        /// <summary>
        /// Get's the indexes of the stored classes in device memory.
        /// </summary>
        private void GetStoredClassTable()
        {
            try
            {
                byte[] classTable = null;

                if (!UsingExternalStorage)
                    classTable = mController.Memory.GetBuffer(EEPROM_START, (byte)EEP_MAX_CLASSES);
                else
                    if(GetExternalStorageBuffer != null)
                        classTable = GetExternalStorageBuffer(EEPROM_START, (byte)EEP_MAX_CLASSES);

                // The read table replaces the memory copy only when its length matches. A failed
                // or missing read leaves storedClasses as it was.
                if (classTable.Length == storedClasses.Length)
                    storedClasses = classTable;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Get's the command index of a command class.
        /// </summary>
        /// <param name="cmdClass">The class to search for.</param>
        /// <returns>The index of the class.</returns>
        [CLSCompliant(false)]
        private byte CmdClassToIndex(byte cmdClass)
        {
            byte i = 0;

            for (i = 0; i < EEP_MAX_CLASSES; i++)
            {
                if (cmdClass == storedClasses[i])
                {
                    break;
                }
            }

            // The loop ran past the last slot without a match, so 255 marks the class as not
            // found.
            if (i == EEP_MAX_CLASSES)
            {
                i = 255;
            }

            return i;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets whether external storage is being used.
        /// </summary>
        public bool UsingExternalStorage
        {
            get { return mUsingExternalStorage;}
        }
        #endregion

        #region External Storage Support Functions
        /// <summary>
        /// Loads all CommandClassesStore information from the device's memory.
        /// </summary>
        public void LoadAllFromDeviceMemory()
        {
            bool usingExternalStorage = this.UsingExternalStorage;

            // Forces controller memory for the duration of Load, then restores the caller's
            // storage choice.
            mUsingExternalStorage = false;

            Load();

            mUsingExternalStorage = usingExternalStorage;
        }

        /// <summary>
        /// Saves all the CommandClassesStore information to the device memory.
        /// </summary>
        public void StoreAllToDeviceMemory()
        {
            bool usingExternalStorage = this.UsingExternalStorage;

            // Forces controller memory so StoreClassIndex writes there. Every slot is written,
            // including free ones.
            mUsingExternalStorage = false;

            for (byte classId = 0; classId < storedClasses.Length; ++classId)
                StoreClassIndex(classId, storedClasses[classId]);

            // Writes each full mask, so Load must have created NodeMask first.
            for (int i = 0; i < EEP_MAX_CLASSES; i++)
                mController.Memory.PutBuffer(EEP_CLASS_START + (uint)(i * EEP_BITMASK_LENGTH), NodeMask[i].Get(),
                    EEP_BITMASK_LENGTH);

            mUsingExternalStorage = usingExternalStorage;
        }
        #endregion
    }
}

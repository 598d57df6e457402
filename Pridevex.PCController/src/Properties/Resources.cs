// Properties.Resources of Pridevex.PCController: the progress and message strings that the actions
// show, in plain code (the first commit has no .resx).

namespace Pridevex.PCController.Properties
{
    /// <summary>
    /// Each property returns a fixed English string. A new message needs a new property here.
    /// </summary>
    internal class Resources
    {
        /// <summary>
        /// Progress messages end with an ellipsis. Result, prompt and error texts, such as
        /// MsgRequestNeighborUpdateDone or ErrLearnMode, do not.
        /// </summary>
        internal static string MsgSettingsDetectInterface { get { return "Detecting interfaces..."; } }
        internal static string MsgGetGroupingsFrame { get { return "Getting association groupings..."; } }
        internal static string MsgAssignReturnRoute { get { return "Assigning return route..."; } }
        internal static string MsgSendCommand { get { return "Sending command..."; } }
        internal static string MsgLoadingNodes { get { return "Loading nodes..."; } }
        internal static string MsgEnableSucSis { get { return "Enabling SUC/SIS..."; } }
        internal static string MsgSetWakeUpInterval { get { return "Set Wake Up Interval"; } }
        internal static string MsgSetOn { get { return "Switching nodes..."; } }
        internal static string MsgRequestNeighborUpdateFailed { get { return "Request Neighbor Update Failed"; } }
        internal static string MsgRemoveAssociation { get { return "Removing association..."; } }
        internal static string MsgReLoadingTopology { get { return "Reloading topology..."; } }
        internal static string MsgNoControllerDevice { get { return "No controller device is selected."; } }
        internal static string MsgFirmwareMetaDataUpdate { get { return "Updating firmware..."; } }
        internal static string MsgCreateAssociation { get { return "Creating association..."; } }
        internal static string MsgControllerUpdate { get { return "Updating controller..."; } }
        /// <summary>
        /// The window caption, and the only Caption entry among the messages.
        /// </summary>
        internal static string CaptionZWaveController { get { return "Z-Wave PC Controller"; } }
        internal static string MsgStartLearnMode { get { return "Learn mode started..."; } }
        internal static string MsgShiftController { get { return "Shifting controller..."; } }
        internal static string MsgSendNop { get { return "Sending NOP..."; } }
        internal static string MsgResetController { get { return "Resetting controller..."; } }
        internal static string MsgRequestNetworkUpdate { get { return "Requesting network update..."; } }
        internal static string MsgRequestNeighborUpdateDone { get { return "Request Neighbors Update Done"; } }
        internal static string MsgReplaceFailedNode { get { return "Replacing failed node..."; } }
        internal static string MsgRemoveNode { get { return "Removing node..."; } }
        internal static string MsgRemoveFailedNode { get { return "Removing failed node..."; } }
        internal static string MsgRediscoveryProgress { get { return "Rediscovering nodes..."; } }
        internal static string MsgNoControllerLibrary { get { return "The device is not a controller."; } }
        internal static string MsgNoCommInterfaces { get { return "No communication interfaces found."; } }
        internal static string MsgIsFailedNode { get { return "Checking failed node..."; } }
        internal static string MsgGetNodeReport { get { return "Getting node report..."; } }
        internal static string MsgFirmwareMetaDataGet { get { return "Getting firmware meta data..."; } }
        internal static string MsgCreateNewPrimary { get { return "Creating new primary controller..."; } }
        internal static string MsgCheckLinkQualityProgress { get { return "Checking link quality..."; } }
        internal static string MsgAssignNetworkOption { get { return "Assigning network role..."; } }
        internal static string MsgAddNodeNWI { get { return "Adding node (network wide inclusion)..."; } }
        internal static string MsgAddNode { get { return "Adding node..."; } }
        /// <summary>
        /// Err entries name a failure. Msg entries cover progress, results and prompts.
        /// </summary>
        internal static string ErrNopSendFail { get { return "NOP was not sent."; } }
        internal static string ErrLearnMode { get { return "Learn mode failed."; } }
    }
}

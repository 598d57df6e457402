#region Using Directives

using System;
using ControlThink.ZWave;
using ControlThink.ZWave.Devices;
using System.Xml.Serialization;
using SELNERIO.Common;

#endregion

namespace SELNERIO.ZWave.Controller
{
    public class Communicator
    {
        #region Private Static Fields

        /// <summary>
        /// Starts at type load, so the first recycle happens 30 minutes after this class is first
        /// used, not after the first connect.
        /// </summary>
        private static DateTime lastControllerDisconnect = DateTime.Now;

        private static ZWaveController _controller;

        #endregion

        #region Private Static Properties

        /// <summary>
        /// This will make sure we are connected to the controller.  If not, it will try to connect.
        /// </summary>
        private static ZWaveController controller
        {
            get
            {
                try
                {
                    //Every 30 minutes we should disconnect and dispose so we don't hold a dead connection to the USB
                    if (new TimeSpan(DateTime.Now.Ticks - lastControllerDisconnect.Ticks).TotalMinutes >= 30)
                    {
                        // The timer resets even when no controller exists yet, so the next recycle
                        // is always 30 minutes away.
                        if (_controller != null)
                        {
                            if (_controller.IsConnected)
                            {
                                _controller.Disconnect();
                            }
                            _controller.Dispose();
                            _controller = null;
                        }
                        lastControllerDisconnect = DateTime.Now;
                    }

                    // Runs on first use and right after a recycle, so every recycle is followed by
                    // a fresh connect.
                    if (_controller == null)
                    {
                        _controller = new ZWaveController();
                        _controller.Connect();
                    }

                    // Covers a controller that is still inside its 30 minutes but has lost its
                    // link.
                    if (!_controller.IsConnected)
                    {
                        _controller.Connect();
                    }
                }
                catch (Exception ex)
                {
                    Logger.writeLog(String.Format("Could not connect to ZWave Controller. Please make sure the USB stick is plugged in.", ex.Message));
                }

                // Connect failures are only logged, so this can return null or a controller that
                // is not connected.
                return _controller;
            }
        }

        #endregion

        #region Public Static Methods

        /// <summary>
        /// Updates the network.
        /// </summary>
        public static void beginReceiveUpdate()
        {
            AsyncCallback callback = new AsyncCallback(updateUsb);
            // No state object is passed; updateUsb completes the receive when the SDK calls back.
            controller.BeginReceiveConfiguration(callback, null);
        }

        /// <summary>
        /// Callback for the beginReceiveUpdate method.
        /// Gets called whenever the process is finished
        /// </summary>
        /// <param name="asyncResult"></param>
        public static void updateUsb(object asyncResult)
        {
            controller.EndReceiveConfiguration((IAsyncResult)asyncResult);
        }

        #endregion
    } //END CLASS
} //END NAME SPACE

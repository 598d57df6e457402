// Stand-in for the networked speaker library (SELNERIO.Sonos) that 017 HaSonosController drives.
// No speakers are reachable from this machine, so discovery finds none and getDevice answers only
// for players this process holds; each player keeps its own volume, state and stream.
using System;
using System.Collections.Generic;

namespace SELNERIO.Sonos
{
    public class ZpController
    {
        public delegate void DiscoveredSonosDeviceEventHandler(string uniqueDeviceName, string description);
        /// <summary>
        /// Raised for a speaker found on the network; none is found here.
        /// </summary>
        public event DiscoveredSonosDeviceEventHandler onDiscoveredNewDevice;

        private readonly Dictionary<string, SonosZonePlayer> players = new Dictionary<string, SonosZonePlayer>();

        /// <summary>
        /// Null for a speaker this controller does not know.
        /// </summary>
        public SonosZonePlayer getDevice(string uniqueDeviceName)
        {
            lock (players)
            {
                SonosZonePlayer player;
                return players.TryGetValue(uniqueDeviceName, out player) ? player : null;
            }
        }
    }

    public class SonosZonePlayer
    {
        public Sonority.UPnP.TransportState currentTransportState { get; private set; }
        public int volume { get; private set; }
        public string avTransportUri { get; private set; }
        public string avTransportMetaData { get; private set; }
        public int track { get; private set; }

        public string status
        {
            get { return currentTransportState.ToString(); }
        }

        public SonosZonePlayer()
        {
            currentTransportState = Sonority.UPnP.TransportState.Stopped;
        }

        public void setVolume(int newVolume)
        {
            volume = Math.Max(0, Math.Min(100, newVolume));
        }

        public void setPower(bool powered)
        {
            currentTransportState = powered ? Sonority.UPnP.TransportState.Playing : Sonority.UPnP.TransportState.Paused;
        }

        public void setAvTransportUri(string uri, string metaData)
        {
            avTransportUri = uri;
            avTransportMetaData = metaData;
            track = 0;
        }

        public void nextTrack()
        {
            track++;
        }

        public void previousTrack()
        {
            if (track > 0)
                track--;
        }
    }
}

namespace Sonority.UPnP
{
    public enum TransportState
    {
        Stopped,
        Playing,
        Paused,
        Transitioning
    }
}

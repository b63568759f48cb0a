/*
 * Holds serial link settings: 115200 baud, a VID string, two-second timeouts for device ID and
 * config frames, and a 500 ms interval between device ID retries.
 */
using System;

namespace PeltevanLib.Constants
{
    public static class PeltevanSerialConstants
    {
        public const int PeltevanBaudRate = 115200;
        public const string VID = "VID_04D8";
        public static readonly TimeSpan DevIdFrameTimeout = new TimeSpan(0, 0, 2);
        public static readonly TimeSpan DevIdRetryInterval = new TimeSpan(0, 0, 0, 0, 500);
        public static readonly TimeSpan ConfigFrameTimeout = new TimeSpan(0, 0, 2);
    }
}

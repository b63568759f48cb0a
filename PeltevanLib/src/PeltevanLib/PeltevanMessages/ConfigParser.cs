/*
 * Reassembles a configuration text from packets pushed one at a time, and splits text into
 * numbered packets for sending. The parser is idle while NumPackets is null; the first packet sets
 * the expected count, restarts the clock and creates one received flag per line. Later pushes must
 * carry the same count and arrive within Timeout of that first packet, and the text is returned
 * once every flag is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PeltevanLib.PeltevanMessages
{
    public class ConfigParser
    {
        // Notes: This parser assumes that is are being received in the same order as 
        //  they ar eproduced in the MCU.

        // properties
        private DateTime FirstMessageTime { get; set; }
        private List<ConfigMessagePacket> Packets { get; set; }
        private List<Boolean> PacketsReceived { get; set; }
        private int? NumPackets { get; set; }
        private TimeSpan Timeout { get; set; }

        // constructors
        public ConfigParser(TimeSpan timeout)
        {
            FirstMessageTime = DateTime.Now;
            Packets = new List<ConfigMessagePacket>();
            PacketsReceived = new List<bool>();
            NumPackets = null;
            Timeout = timeout;
        }

        public string PushNewConfigPacket(ConfigMessagePacket pkt)
        {
            var now = DateTime.Now;

            // if this is the first message or a new one, reset
            if (NumPackets == null)
            {
                ResetParser();
                NumPackets = pkt.NumPackets;

                // load the packets into the tracker list
                for (int i = 0; i < NumPackets; i++)
                    PacketsReceived.Add(false);
            }
            else if (NumPackets != pkt.NumPackets)
                throw new ArgumentException("ConfigMessagePacket is not from this message");

            if ((now - FirstMessageTime) > Timeout)
                throw new TimeoutException("ConfigMessagePacket object is passed ConfigParser timeout");

            Packets.Add(pkt);
            // A LineNum at or past the count throws from the list index. A repeated LineNum is
            // stored and joined twice, while its flag simply stays true.
            PacketsReceived[pkt.LineNum] = true;

            // check if the messages are complete
            if (HasAllPackets())
                return GetStringFromPackets(Packets);
            else
                return null;
        }

        public bool HasAllPackets()
        {
            bool allPackets = true;
            // While NumPackets is null the comparison is false, so the loop never runs and the
            // result is true.
            for (int i = 0; i < NumPackets; i++)
                allPackets &= PacketsReceived[i];
            return allPackets;
        }

        public void ResetParser()
        {
            FirstMessageTime = DateTime.Now;
            Packets.Clear();
            PacketsReceived.Clear();
            NumPackets = null;
        }

        public static string GetStringFromPackets(List<ConfigMessagePacket> pkts)
        {
            string s = "";
            // Every line, including the last, gets a trailing '\n'.
            foreach (var pkt in pkts)
                s += pkt.ConfigLine + "\n";
            return s;
        }

        public static List<ConfigMessagePacket> GetPacketsFromString(string cfg)
        {
            var ret = new List<ConfigMessagePacket>();
            var lines = cfg.Split('\n').ToList();

            // Removing from the end keeps the indices not yet visited valid. Example: "a\n\nb\n"
            // splits into "a", "", "b", "" and leaves "a" and "b", which gives packets (0, 2, "a")
            // and (1, 2, "b").
            for(int i = lines.Count - 1; i >= 0; i--)
                if (lines[i] == string.Empty)
                    lines.RemoveAt(i);

            int n = lines.Count;
            for (int i = 0; i < n; i++)
            {
                // The byte casts keep only the low 8 bits, so line numbers or counts past 255
                // wrap.
                var item = new ConfigMessagePacket((byte)i, (byte)n, lines[i]);
                ret.Add(item);
            }

            return ret;
        }
    }
}

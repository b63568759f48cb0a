/*
 * Checks that device messages serialize and parse back to equal values, and that raw signal group
 * payloads decode into typed messages whose signal indices depend on the model. Payloads pass
 * through OnTheWire before decoding, so each case also exercises payload serialization. The tests
 * also check that bad model, group or length combinations are refused, that fault bytes become
 * fault lists, and that signal definition limits hold.
 */
using PeltevanLib.MAX318XX;
using PeltevanLib.PeltevanLogging;
using PeltevanLib.PeltevanMessages;
using TELDEMEX_Common;
using Xunit;

namespace PeltevanLib.Tests
{
    public class MessageTests
    {
        /// <summary>
        /// Builds four 9-byte records (36 bytes): a float of 300+i, a second float of 110+i that is
        /// NaN for record 2, and a fault byte that is set only on record 1.
        /// </summary>
        private static List<byte> ThermalPayload(byte fault)
        {
            var payload = new List<byte>();
            for (int i = 0; i < 4; i++)
            {
                payload.AddRange(BitConverter.GetBytes(300f + i));
                payload.AddRange(BitConverter.GetBytes(i == 2 ? float.NaN : 110f + i));
                payload.Add(i == 1 ? fault : (byte)0);
            }
            return payload;
        }

        /// <summary>
        /// Serializes the group and values with GetPayloadBytes(false) and parses the bytes back,
        /// so tests decode what a device would send.
        /// </summary>
        private static HFSignalData OnTheWire(int group, List<byte> values)
        {
            return new HFSignalData(new HFSignalData(group, values.ToArray()).GetPayloadBytes(false));
        }

        [Fact]
        public void DeviceIdPayloadRoundTrips()
        {
            var devId = new HFDeviceID(120, TELDEMEXModelID.MODID_TELDEMEX30002, 206, 102, 123456789, "TELDEMEX-30002", "Lab 3");

            byte[] payload = devId.GetPayloadBytes(false);
            var parsed = new HFDeviceID(payload);

            // Keeps the first 12 bytes but fills the remaining 64 with 'A' to keep the length at
            // 76, and the constructor must still reject it.
            Assert.Equal(76, payload.Length);
            Assert.Equal(devId, parsed);
            // A firmware value of 206 reads back as 2.06.
            Assert.Equal(2.06, parsed.GetDecFirmwareVersion());
            Assert.Throws<ArgumentException>(() => new HFDeviceID(payload.Take(12).Concat(Enumerable.Repeat((byte)'A', 64)).ToArray()));
        }

        [Fact]
        public void MainGroupDecodesToVoltagesAndSignalIndices()
        {
            var values = new List<float> { 3.7f, 0.5f, float.NaN, 1.5f, 2f, 2.5f, 3f };
            // Seven floats make a 28-byte main group.
            HFSignalData data = OnTheWire(0, values.SelectMany(BitConverter.GetBytes).ToList());

            var msg = new BasePeltevanMessage("port", data.SignalGroupIndex, TELDEMEXModelID.MODID_TELDEMEX30001, data.Payload.ToList());

            Assert.Equal(3.7, msg.VBatt.GetSigVal(), 5);
            Assert.Equal(0, msg.VBatt.TELDEMEXSignalDefIndex);
            Assert.Equal([1, 2, 3, 4, 5, 6], msg.AnalogIn.Select(a => a.TELDEMEXSignalDefIndex));
            // The NaN third value marks only the second analog input invalid.
            Assert.Equal([true, false, true, true, true, true], msg.AnalogIn.Select(a => a.ValueValid));
            Assert.Equal(0.5f, msg.AnalogIn[0].Voltage);
            // Dropping one byte leaves 27 bytes, which is not a whole float count, so parsing must
            // throw.
            Assert.Throws<ArgumentException>(() => new BasePeltevanMessage("port", 0, TELDEMEXModelID.MODID_TELDEMEX30001, data.Payload.Skip(1).ToList()));
        }

        [Fact]
        public void GroupOneIsTCOn30001AndRTDOn30002()
        {
            HFSignalData data = OnTheWire(1, ThermalPayload((byte)MAX31856Fault.OPEN));

            var tc = new TCPeltevanMessage("port", data.SignalGroupIndex, TELDEMEXModelID.MODID_TELDEMEX30001, data.Payload.ToList());
            var rtd = new RTDPeltevanMessage("port", data.SignalGroupIndex, TELDEMEXModelID.MODID_TELDEMEX30002, data.Payload.ToList());

            // On the 30001, each record yields a temperature and an internal temperature on
            // interleaved indices from 7 to 14.
            Assert.Equal([7, 9, 11, 13], tc.TCVals.Select(v => v.Temp.TELDEMEXSignalDefIndex));
            Assert.Equal([8, 10, 12, 14], tc.TCVals.Select(v => v.IntTemp.TELDEMEXSignalDefIndex));
            Assert.Equal(301f, tc.TCVals[1].Temp.Temp_k);
            Assert.Equal(111f, tc.TCVals[1].IntTemp.Temp_k);
            // The OPEN fault on record 1 flags its temperature but not its internal temperature.
            Assert.True(tc.TCVals[1].Temp.SigFaulting);
            Assert.False(tc.TCVals[1].IntTemp.SigFaulting);
            Assert.False(tc.TCVals[2].IntTemp.ValueValid);
            // On the 30002, the same second float becomes a resistance, which reuses the even
            // indices 8 to 14.
            Assert.Equal([8, 10, 12, 14], rtd.RTDVals.Select(v => v.Resistance.TELDEMEXSignalDefIndex));
            Assert.Equal(110f, rtd.RTDVals[0].Resistance.Resistance);
            Assert.False(rtd.RTDVals[1].Resistance.SigFaulting);
        }

        [Fact]
        public void MessagesDecodedFromEqualPayloadsAreOneSetEntry()
        {
            List<byte> main = Enumerable.Repeat((byte)0, 28).ToList();
            List<byte> thermal = Enumerable.Repeat((byte)0, 36).ToList();

            var set = new HashSet<object>
            {
                new BasePeltevanMessage("port", 0, TELDEMEXModelID.MODID_TELDEMEX30001, main.ToList()),
                new BasePeltevanMessage("port", 0, TELDEMEXModelID.MODID_TELDEMEX30001, main.ToList()),
                new TCPeltevanMessage("port", 1, TELDEMEXModelID.MODID_TELDEMEX30001, thermal.ToList()),
                new TCPeltevanMessage("port", 1, TELDEMEXModelID.MODID_TELDEMEX30001, thermal.ToList()),
                new RTDPeltevanMessage("port", 1, TELDEMEXModelID.MODID_TELDEMEX30002, thermal.ToList()),
                new RTDPeltevanMessage("port", 1, TELDEMEXModelID.MODID_TELDEMEX30002, thermal.ToList()),
            };

            // The two copies of each message kind collapse into one entry, so the six inserts
            // leave three entries.
            Assert.Equal(3, set.Count);
        }

        [Fact]
        public void ThermalGroupsRefuseTheWrongModelOrLength()
        {
            List<byte> payload = ThermalPayload(0);

            // Group 1 is accepted as thermocouple data only on the 30001 and as RTD data only on
            // the 30002.
            Assert.Throws<ArgumentException>(() => new TCPeltevanMessage("port", 1, TELDEMEXModelID.MODID_TELDEMEX30002, payload));
            Assert.Throws<ArgumentException>(() => new RTDPeltevanMessage("port", 1, TELDEMEXModelID.MODID_TELDEMEX30001, payload));
            Assert.Throws<ArgumentException>(() => new TCPeltevanMessage("port", 3, TELDEMEXModelID.MODID_TELDEMEX30001, payload));
            // Group 5 as RTD data on the 30001 is refused at 32 bytes, and the next line shows it
            // accepted at the full 36.
            Assert.Throws<ArgumentException>(() => new RTDPeltevanMessage("port", 5, TELDEMEXModelID.MODID_TELDEMEX30001, payload.Take(32).ToList()));
            Assert.Equal(39, new RTDPeltevanMessage("port", 5, TELDEMEXModelID.MODID_TELDEMEX30001, payload).RTDVals[0].Temp.TELDEMEXSignalDefIndex);
        }

        [Fact]
        public void FaultBytesListTheirFaults()
        {
            // Three faults come back, sorted descending so the order does not depend on what
            // GetFaults returns.
            Assert.Equal([MAX31856Fault.CJ_RANGE, MAX31856Fault.OVUV, MAX31856Fault.OPEN], MAX31856.GetFaults(0b1000_0011).OrderByDescending(f => f));
            Assert.Empty(MAX31856.GetFaults(0));
            // This byte has four bits set but yields only two faults.
            Assert.Equal([MAX31865Fault.RTD_HIGH, MAX31865Fault.UNDOVR], MAX31865.GetFaults(0b1000_0111).OrderByDescending(f => f));

            HFSignalData data = OnTheWire(1, ThermalPayload((byte)MAX31856Fault.OVUV));
            var tc = new TCPeltevanMessage("port", 1, TELDEMEXModelID.MODID_TELDEMEX30001, data.Payload.ToList());
            // OVUV on record 1 flags the internal temperature, whereas OPEN flagged the
            // temperature instead.
            Assert.True(tc.TCVals[1].IntTemp.SigFaulting);
        }

        [Fact]
        public void SampleRatePayloadRoundTrips()
        {
            var rate = new HFSetSampleRate(3, 250000);

            Assert.Equal(rate, new HFSetSampleRate(rate.GetPayloadBytes(false)));
            // Passing true makes GetPayloadBytes return no bytes.
            Assert.Empty(rate.GetPayloadBytes(true));
        }

        [Fact]
        public void AnalogZeroOf30001IsInsideItsLimits()
        {
            // Entry 0 of the table is the battery signal, so an0 is at index 1.
            TELDEMEXSignalDefinition an0 = TELDEMEXCommon.GetDefTableFromModId(TELDEMEXModelID.MODID_TELDEMEX30001)[1];

            Assert.Equal("an0", an0.ShortName);
            Assert.True(TELDEMEXCommon.SigInLimits(1.5, an0));
            Assert.False(TELDEMEXCommon.SigInLimits(3.5, an0));
            // A controller model has no signal definition table.
            Assert.Throws<NotSupportedException>(() => TELDEMEXCommon.GetDefTableFromModId(TELDEMEXModelID.MODID_CTRL));
        }
    }
}

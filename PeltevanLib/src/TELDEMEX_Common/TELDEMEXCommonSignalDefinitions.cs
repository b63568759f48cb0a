/*
 * Holds the signal metadata that PeltevanCSVWriter turns into column headers: a definition type, a
 * lookup from device model ID to a definition table, and the two tables themselves. Each table is
 * a static list of 47 definitions, and a signal's position in the list is the signal ID the writer
 * receives, sorts and uses to fetch ShortName for its header. Indexes 0 to 6 are the general
 * signals, and five 8-entry groups start at the GroupNOffset values 7, 15, 23, 31 and 39. The
 * tables and offsets are mutable static fields shared by every caller, so changing one affects
 * every later lookup.
 */
namespace TELDEMEX_Common {
    /// <summary>
    /// Describes a signal's metadata: source device, name, layout, limits, etc.
    /// </summary>
    public class TELDEMEXSignalDefinition {
        /// <summary>
        /// Creates an TELDEMEX signal definition
        /// </summary>
        public TELDEMEXSignalDefinition(string shortName, string longName, uint logicalChannel, uint padding,
            uint bitLength, TELDEMEXDataType dataType, uint numElements, TELDEMEXUnit unit,
            float scaling, float offset, float min, float max) {
            // The constructor stores each argument as given and validates nothing, so a short name
            // longer than DaqNameMaxLen, a Min above Max or any Scaling value is kept unchanged.
            // ShortName becomes a CSV column header in PeltevanCSVWriter.PrintHeader, where names
            // are joined with ';'. A name containing ';' or a line break would therefore give the
            // header row a different column count from the data rows that AddData writes.
            ShortName = shortName;
            // LongName is not read by the CSV writer or by SigInLimits. In both tables it is the
            // spelled-out form of the short name, for example "tc0" and "Thermocouple 0", or
            // "res4" and "Resistance 4".
            LongName = longName;
            // In both tables each thermocouple/cold-junction pair or RTD/resistance pair shares
            // one logical channel. The channels count up from 0x01 to 0x14, which gives 20
            // channels for the 40 paired entries at indexes 7 to 46, while the seven general
            // signals all use channel 0. A channel number alone therefore does not identify one
            // entry; the list index does.
            LogicalChannel = logicalChannel;
            // Every entry in both tables has padding 0, so no entry asks for gap bytes after it.
            Padding = padding;
            // Every table entry uses 32 here, for the DT_SINGLE entries and for the DT_UINT
            // entries alike. The constructor does not check that BitLength fits DataType.
            BitLength = bitLength;
            // In both tables only the six analog inputs an0 to an5 are DT_UINT; vbatt and all
            // temperature and resistance entries are DT_SINGLE. The CSV writer ignores this field
            // and formats every value as a double rounded by double.Round.
            DataType = dataType;
            // NumElements is 1 for every table entry, so each index stands for one scalar value.
            // That matches AddData, which writes exactly one value per selected signal ID and
            // therefore one CSV column per index.
            NumElements = numElements;
            // The tables use three units: VOLT for vbatt and the analog inputs, KELVIN for the
            // thermocouple, cold-junction and RTD entries, and OHM for the resistance entries. The
            // CSV header holds only ShortName and no unit, so a reader of the file has to take the
            // unit from this table.
            Unit = unit;
            // Scaling is 1 in every entry of both tables. SigInLimits compares the value against
            // Min and Max without applying Scaling or Offset. With scaling 1 and offset 0 that
            // makes no difference for these tables, but an entry added with other factors would
            // have its limits checked against the unconverted value.
            Scaling = scaling;
            // Offset is 0 in every entry of both tables. Like Scaling it is held as a 32-bit
            // float, so a double offset assigned here keeps only about seven significant digits.
            Offset = offset;
            // Min is the inclusive lower bound in SigInLimits. Limits are floats and are widened
            // to double for that comparison, so a table value such as 3.15f is compared as
            // 3.1500000953674316. SigInLimits(3.15, thermocouple entry) therefore returns false,
            // even though 3.15 and the limit print alike.
            Min = min;
            // Max is the exclusive upper bound in SigInLimits. In kelvin the thermal ranges are:
            // thermocouple 3.15 to 2093.15 (-270 to 1820 °C), cold junction 218.15 to 398.15 (-55
            // to 125 °C), and RTD 4 to 11 77.15 to 933.15 (-196 to 660 °C). Resistance entries use
            // 20.22 to 3137.1 ohm.
            Max = max;
        }

        /// <summary>
        /// This parameter serves as handle within DAQ to identify signals within one ECU
        /// </summary>
        public string ShortName { get; set; }

        /// <summary>
        /// Descriptive name of the signal
        /// </summary>
        public string LongName { get; set; }

        /// <summary>
        /// Index of logical channel to which object belongs (1..4095)
        /// </summary>
        public uint LogicalChannel { get; set; }

        /// <summary>
        /// Padding bytes between this element and the next one. Only needed
        /// for non-contiguous memory space (e.g. AUTOSAR ECUs)
        /// </summary>
        public uint Padding { get; set; }

        /// <summary>
        /// Size of each atomic element of this measurement object: 8, 16, 32?
        /// </summary>
        public uint BitLength { get; set; }

        /// <summary>
        /// Which variable type is the value of this measurement object?
        /// </summary>
        public TELDEMEXDataType DataType { get; set; }

        /// <summary>
        /// Number of array entries of this measurement object
        /// </summary>
        public uint NumElements { get; set; }

        /// <summary>
        /// SI-Unit of this measurement object
        /// </summary>
        public TELDEMEXUnit Unit { get; set; }

        /// <summary>
        /// Scaling value from uC to PC
        /// </summary>
        public float Scaling { get; set; }

        /// <summary>
        /// Offset value from uC to PC
        /// </summary>
        public float Offset { get; set; }

        /// <summary>
        /// Minimum signal value (non physical)
        /// </summary>
        public float Min { get; set; }

        /// <summary>
        /// Maximum signal value (non physical)
        /// </summary>
        public float Max { get; set; }
    }

/// <summary>
/// Utility class for simple TELDEMEX device manipulation operations and metadata retrieval.
/// </summary>
public static class TELDEMEXCommon {
    /// <summary>
    /// Gets whether the provided signal value is between the minimum and maximum limits of the given definition.
    /// </summary>
    /// <param name="val">A signal value (NOT in adu)</param>
    /// <param name="def">The signal definition to check the value against</param>
    /// <returns>True if the given value matches the definition's min/max settings, false otherwise.</returns>
    public static bool SigInLimits(double val, TELDEMEXSignalDefinition def) {
        // Returns true only when Min <= val < Max, with both limits widened from float to double.
        // For an analog input (Min 0, Max 3.4f), 0 gives true and 3.3 gives true. 3.4 also gives
        // true, because 3.4f widens to 3.4000000953674316, while 3.5 and any negative value give
        // false. NaN gives false, since every comparison with NaN is false.
        return val >= def.Min && val < def.Max;
    }

    /// <summary>
    /// DAQ shortname max length
    /// </summary>
    public static int DaqNameMaxLen = 32;

    /// <summary>
    /// User Defined shortname max length
    /// </summary>
    public static int UserDefinedNameMaxLen = 32;

    /// <summary>
    /// Retrieves the metadata def table associated with the TELDEMEX device's model ID.
    /// NOTE: Peltevan USB and 10Bar Peltevans are 30001. Peltevan F1 (flow devices) are 30002. Hardware Stack-Peltevans are 30002. 33xxx keysight devices are 30002.
    /// </summary>
    /// <param name="modId">The TELDEMEX device model ID to retrieve a def table for</param>
    /// <returns>The signal definition table for the given model ID</returns>
    /// <exception cref="NotSupportedException">If the model ID is neither TELDEMEX30001 nor TELDEMEX30002</exception>
    public static List<TELDEMEXSignalDefinition> GetDefTableFromModId(TELDEMEXModelID modId) {
        // Chooses the table by exact model ID and returns the static list field itself, not a
        // copy. PeltevanCSVWriter's DefTable and every other caller therefore share one instance,
        // and a change made through any reference, such as adding entries or setting a
        // definition's properties, is seen by all of them. Callers index the result by signal ID.
        // An ID below 0 or at 47 or above makes the List indexer throw
        // ArgumentOutOfRangeException, as happens in PrintHeader when it reads
        // DefTable[SignalIds[i]].
        switch (modId) {
            // For this model, indexes 7 to 22 hold tc0/cj0 through tc7/cj7, so signal ID 7 becomes
            // the column "tc0". The same ID gives "rtd0" from the TELDEMEX30002 table, so one
            // signal ID list produces different headers depending on the model passed in.
            case TELDEMEXModelID.MODID_TELDEMEX30001: return TELDEMEXCommonSignalDefinitions.TELDEMEX30001SignalTable;
            // The TELDEMEX30002 table has the same 47-entry layout and the same short names from index
            // 15 onward. Indexes 7 to 14 hold rtd0 to rtd3 and res0 to res3 instead of
            // thermocouples and cold junctions.
            case TELDEMEXModelID.MODID_TELDEMEX30002: return TELDEMEXCommonSignalDefinitions.TELDEMEX30002SignalTable;
            // The two named cases share the default branch, so MODID_CTRL behaves exactly like any
            // unlisted value and throws.
            case TELDEMEXModelID.MODID_CTRL:
            // MODID_NONE also throws, so a caller holding an unset model ID cannot get a table and
            // cannot build a PeltevanCSVWriter.
            case TELDEMEXModelID.MODID_NONE:
            // The default branch also catches integers cast to TELDEMEXModelID that match no named
            // member, because a C# switch on an enum does not restrict the value to its declared
            // members.
            default:
                // This throw is the only failure path of the lookup. PeltevanCSVWriter calls the
                // lookup inside its try block after creating the temporary file, so this exception
                // makes the writer close and delete that file and then rethrow. Any other caller
                // has to handle NotSupportedException itself.
                throw new NotSupportedException("Only TELDEMEX30001 and TELDEMEX30002 products supported");
        }
    }
}

/// <summary>
/// Signal definition tables for TELDEMEX30001 and TELDEMEX30002 devices.
/// </summary>
public static class TELDEMEXCommonSignalDefinitions {
    /// <summary>
    /// Index offset for signal groups within the signal table
    /// </summary>
    public static int Group1Offset = 7;
    /// <summary>
    /// Index offset for signal groups within the signal table
    /// </summary>
    public static int Group2Offset = 15;
    /// <summary>
    /// Index offset for signal groups within the signal table
    /// </summary>
    public static int Group3Offset = 23;
    /// <summary>
    /// Index offset for signal groups within the signal table
    /// </summary>
    public static int Group4Offset = 31;
    /// <summary>
    /// Index offset for signal groups within the signal table
    /// </summary>
    public static int Group5Offset = 39;
    
    /// <summary>
    /// Signal definition table for TELDEMEX30001 devices (10Bars and USB sensors)
    /// </summary>
    public static List<TELDEMEXSignalDefinition> TELDEMEX30001SignalTable = [
        // General signals
        new TELDEMEXSignalDefinition("vbatt", "Vbatt", logicalChannel: 0x00, padding: 0, bitLength: 32, dataType: TELDEMEXDataType.DT_SINGLE, numElements: 1, unit: TELDEMEXUnit.VOLT, scaling: 1f, offset: 0f, min: 0, max: 99),
        new TELDEMEXSignalDefinition("an0", "Analog 0", logicalChannel: 0x00, padding: 0, bitLength: 32, dataType: TELDEMEXDataType.DT_UINT, numElements: 1, unit: TELDEMEXUnit.VOLT, scaling: 1f, offset: 0f, min: 0, max: 3.4f),
        new TELDEMEXSignalDefinition("an1", "Analog 1", logicalChannel: 0x00, padding: 0, bitLength: 32, dataType: TELDEMEXDataType.DT_UINT, numElements: 1, unit: TELDEMEXUnit.VOLT, scaling: 1f, offset: 0f, min: 0, max: 3.4f),
        new TELDEMEXSignalDefinition("an2", "Analog 2", logicalChannel: 0x00, padding: 0, bitLength: 32, dataType: TELDEMEXDataType.DT_UINT, numElements: 1, unit: TELDEMEXUnit.VOLT, scaling: 1f, offset: 0f, min: 0, max: 3.4f),
        new TELDEMEXSignalDefinition("an3", "Analog 3", logicalChannel: 0x00, padding: 0, bitLength: 32, dataType: TELDEMEXDataType.DT_UINT, numElements: 1, unit: TELDEMEXUnit.VOLT, scaling: 1f, offset: 0f, min: 0, max: 3.4f),
        new TELDEMEXSignalDefinition("an4", "Analog 4", logicalChannel: 0x00, padding: 0, bitLength: 32, dataType: TELDEMEXDataType.DT_UINT, numElements: 1, unit: TELDEMEXUnit.VOLT, scaling: 1f, offset: 0f, min: 0, max: 3.4f),
        new TELDEMEXSignalDefinition("an5", "Analog 5", logicalChannel:  0x00, padding:  0, bitLength:  32, dataType:  TELDEMEXDataType.DT_UINT, numElements:  1, unit:  TELDEMEXUnit.VOLT, scaling: 1f, offset: 0f, min: 0, max: 3.4f),
        // Group 1
        new TELDEMEXSignalDefinition("tc0", "Thermocouple 0", logicalChannel:  0x01, padding:  0, bitLength:  32, dataType:  TELDEMEXDataType.DT_SINGLE, numElements:  1, unit:  TELDEMEXUnit.KELVIN, scaling: 1f, offset: 0f, min: 3.15f, max: 2093.15f),
        new TELDEMEXSignalDefinition("cj0", "Cold Junction 0", logicalChannel:  0x01, padding:  0, bitLength:  32, dataType:  TELDEMEXDataType.DT_SINGLE, numElements:  1, unit:  TELDEMEXUnit.KELVIN, scaling: 1f, offset: 0f, min: 218.15f, max: 398.15f),
        new TELDEMEXSignalDefinition("tc1", "Thermocouple 1", logicalChannel:  0x02, padding:  0, bitLength:  32, dataType:  TELDEMEXDataType.DT_SINGLE, numElements:  1, unit:  TELDEMEXUnit.KELVIN, scaling: 1f, offset: 0f, min: 3.15f, max: 2093.15f),
        new TELDEMEXSignalDefinition("cj1", "Cold Junction 1", logicalChannel:  0x02, padding:  0, bitLength:  32, dataType:  TELDEMEXDataType.DT_SINGLE, numElements:  1, unit:  TELDEMEXUnit.KELVIN, scaling: 1f, offset: 0f, min: 218.15f, max: 398.15f),
        new TELDEMEXSignalDefinition("tc2", "Thermocouple 2", logicalChannel:  0x03, padding:  0, bitLength:  32, dataType:  TELDEMEXDataType.DT_SINGLE, numElements:  1, unit:  TELDEMEXUnit.KELVIN, scaling: 1f, offset: 0f, min: 3.15f, max: 2093.15f),
        new TELDEMEXSignalDefinition("cj2", "Cold Junction 2", logicalChannel:  0x03, padding:  0, bitLength:  32, dataType:  TELDEMEXDataType.DT_SINGLE, numElements:  1, unit:  TELDEMEXUnit.KELVIN, scaling: 1f, offset: 0f, min: 218.15f, max: 398.15f),
        new TELDEMEXSignalDefinition("tc3", "Thermocouple 3", logicalChannel:  0x04, padding:  0, bitLength:  32, dataType:  TELDEMEXDataType.DT_SINGLE, numElements:  1, unit:  TELDEMEXUnit.KELVIN, scaling: 1f, offset: 0f, min: 3.15f, max: 2093.15f),
        new TELDEMEXSignalDefinition("cj3", "Cold Junction 3", logicalChannel:  0x04, padding:  0, bitLength:  32, dataType:  TELDEMEXDataType.DT_SINGLE, numElements:  1, unit:  TELDEMEXUnit.KELVIN, scaling: 1f, offset: 0f, min: 218.15f, max: 398.15f),
        new TELDEMEXSignalDefinition("tc4", "Thermocouple 4", logicalChannel:  0x05, padding:  0, bitLength:  32, dataType:  TELDEMEXDataType.DT_SINGLE, numElements:  1, unit:  TELDEMEXUnit.KELVIN, scaling: 1f, offset: 0f, min: 3.15f, max: 2093.15f),
        new TELDEMEXSignalDefinition("cj4", "Cold Junction 4", logicalChannel:  0x05, padding:  0, bitLength:  32, dataType:  TELDEMEXDataType.DT_SINGLE, numElements:  1, unit:  TELDEMEXUnit.KELVIN, scaling: 1f, offset: 0f, min: 218.15f, max: 398.15f),
        new TELDEMEXSignalDefinition("tc5", "Thermocouple 5", logicalChannel:  0x06, padding:  0, bitLength:  32, dataType:  TELDEMEXDataType.DT_SINGLE, numElements:  1, unit:  TELDEMEXUnit.KELVIN, scaling: 1f, offset: 0f, min: 3.15f, max: 2093.15f),
        new TELDEMEXSignalDefinition("cj5", "Cold Junction 5", logicalChannel:  0x06, padding:  0, bitLength:  32, dataType:  TELDEMEXDataType.DT_SINGLE, numElements:  1, unit:  TELDEMEXUnit.KELVIN, scaling: 1f, offset: 0f, min: 218.15f, max: 398.15f),
        new TELDEMEXSignalDefinition("tc6", "Thermocouple 6", logicalChannel:  0x07, padding:  0, bitLength:  32, dataType:  TELDEMEXDataType.DT_SINGLE, numElements:  1, unit:  TELDEMEXUnit.KELVIN, scaling: 1f, offset: 0f, min: 3.15f, max: 2093.15f),
        new TELDEMEXSignalDefinition("cj6", "Cold Junction 6", logicalChannel:  0x07, padding:  0, bitLength:  32, dataType:  TELDEMEXDataType.DT_SINGLE, numElements:  1, unit:  TELDEMEXUnit.KELVIN, scaling: 1f, offset: 0f, min: 218.15f, max: 398.15f),
        new TELDEMEXSignalDefinition("tc7", "Thermocouple 7", logicalChannel:  0x08, padding:  0, bitLength:  32, dataType:  TELDEMEXDataType.DT_SINGLE, numElements:  1, unit:  TELDEMEXUnit.KELVIN, scaling: 1f, offset: 0f, min: 3.15f, max: 2093.15f),
        new TELDEMEXSignalDefinition("cj7", "Cold Junction 7", logicalChannel:  0x08, padding:  0, bitLength:  32, dataType:  TELDEMEXDataType.DT_SINGLE, numElements:  1, unit:  TELDEMEXUnit.KELVIN, scaling: 1f, offset: 0f, min: 218.15f, max: 398.15f),
        new TELDEMEXSignalDefinition("rtd4", "RTD 4", logicalChannel:  0x09, padding:  0, bitLength:  32, dataType:  TELDEMEXDataType.DT_SINGLE, numElements:  1, unit:  TELDEMEXUnit.KELVIN, scaling: 1f, offset: 0f, min: 77.15f, max: 933.15f),
        new TELDEMEXSignalDefinition("res4", "Resistance 4", logicalChannel:  0x09, padding:  0, bitLength:  32, dataType:  TELDEMEXDataType.DT_SINGLE, numElements:  1, unit:  TELDEMEXUnit.OHM, scaling: 1f, offset: 0f, min: 20.22f, max: 3137.1f),
        new TELDEMEXSignalDefinition("rtd5", "RTD 5", logicalChannel:  0x0a, padding:  0, bitLength:  32, dataType:  TELDEMEXDataType.DT_SINGLE, numElements:  1, unit:  TELDEMEXUnit.KELVIN, scaling: 1f, offset: 0f, min: 77.15f, max: 933.15f),
        new TELDEMEXSignalDefinition("res5", "Resistance 5", logicalChannel:  0x0a, padding:  0, bitLength:  32, dataType:  TELDEMEXDataType.DT_SINGLE, numElements:  1, unit:  TELDEMEXUnit.OHM, scaling: 1f, offset: 0f, min: 20.22f, max: 3137.1f),
        new TELDEMEXSignalDefinition("rtd6", "RTD 6", logicalChannel:  0x0b, padding:  0, bitLength:  32, dataType:  TELDEMEXDataType.DT_SINGLE, numElements:  1, unit:  TELDEMEXUnit.KELVIN, scaling: 1f, offset: 0f, min: 77.15f, max: 933.15f),
        new TELDEMEXSignalDefinition("res6", "Resistance 6", logicalChannel:  0x0b, padding:  0, bitLength:  32, dataType:  TELDEMEXDataType.DT_SINGLE, numElements:  1, unit:  TELDEMEXUnit.OHM, scaling: 1f, offset: 0f, min: 20.22f, max: 3137.1f),
        new TELDEMEXSignalDefinition("rtd7", "RTD 7", logicalChannel:  0x0c, padding:  0, bitLength:  32, dataType:  TELDEMEXDataType.DT_SINGLE, numElements:  1, unit:  TELDEMEXUnit.KELVIN, scaling: 1f, offset: 0f, min: 77.15f, max: 933.15f),
        new TELDEMEXSignalDefinition("res7", "Resistance 7", logicalChannel:  0x0c, padding:  0, bitLength:  32, dataType:  TELDEMEXDataType.DT_SINGLE, numElements:  1, unit:  TELDEMEXUnit.OHM, scaling: 1f, offset: 0f, min: 20.22f, max: 3137.1f),
        new TELDEMEXSignalDefinition("tc8", "Thermocouple 8", logicalChannel:  0x0d, padding:  0, bitLength:  32, dataType:  TELDEMEXDataType.DT_SINGLE, numElements:  1, unit:  TELDEMEXUnit.KELVIN, scaling: 1f, offset: 0f, min: 3.15f, max: 2093.15f),
        new TELDEMEXSignalDefinition("cj8", "Cold Junction 8", logicalChannel:  0x0d, padding:  0, bitLength:  32, dataType:  TELDEMEXDataType.DT_SINGLE, numElements:  1, unit:  TELDEMEXUnit.KELVIN, scaling: 1f, offset: 0f, min: 218.15f, max: 398.15f),
        new TELDEMEXSignalDefinition("tc9", "Thermocouple 9", logicalChannel:  0x0e, padding:  0, bitLength:  32, dataType:  TELDEMEXDataType.DT_SINGLE, numElements:  1, unit:  TELDEMEXUnit.KELVIN, scaling: 1f, offset: 0f, min: 3.15f, max: 2093.15f),
        new TELDEMEXSignalDefinition("cj9", "Cold Junction 9", logicalChannel:  0x0e, padding:  0, bitLength:  32, dataType:  TELDEMEXDataType.DT_SINGLE, numElements:  1, unit:  TELDEMEXUnit.KELVIN, scaling: 1f, offset: 0f, min: 218.15f, max: 398.15f),
        new TELDEMEXSignalDefinition("tc10", "Thermocouple 10", logicalChannel:  0x0f, padding:  0, bitLength:  32, dataType:  TELDEMEXDataType.DT_SINGLE, numElements:  1, unit:  TELDEMEXUnit.KELVIN, scaling: 1f, offset: 0f, min: 3.15f, max: 2093.15f),
        new TELDEMEXSignalDefinition("cj10", "Cold Junction 10", logicalChannel:  0x0f, padding:  0, bitLength:  32, dataType:  TELDEMEXDataType.DT_SINGLE, numElements:  1, unit:  TELDEMEXUnit.KELVIN, scaling: 1f, offset: 0f, min: 218.15f, max: 398.15f),
        new TELDEMEXSignalDefinition("tc11", "Thermocouple 11", logicalChannel:  0x10, padding:  0, bitLength:  32, dataType:  TELDEMEXDataType.DT_SINGLE, numElements:  1, unit:  TELDEMEXUnit.KELVIN, scaling: 1f, offset: 0f, min: 3.15f, max: 2093.15f),
        new TELDEMEXSignalDefinition("cj11", "Cold Junction 11", logicalChannel:  0x10, padding:  0, bitLength:  32, dataType:  TELDEMEXDataType.DT_SINGLE, numElements:  1, unit:  TELDEMEXUnit.KELVIN, scaling: 1f, offset: 0f, min: 218.15f, max: 398.15f),
        new TELDEMEXSignalDefinition("rtd8", "RTD 8", logicalChannel:  0x11, padding:  0, bitLength:  32, dataType:  TELDEMEXDataType.DT_SINGLE, numElements:  1, unit:  TELDEMEXUnit.KELVIN, scaling: 1f, offset: 0f, min: 77.15f, max: 933.15f),
        new TELDEMEXSignalDefinition("res8", "Resistance 8", logicalChannel:  0x11, padding:  0, bitLength:  32, dataType:  TELDEMEXDataType.DT_SINGLE, numElements:  1, unit:  TELDEMEXUnit.OHM, scaling: 1f, offset: 0f, min: 20.22f, max: 3137.1f),
        new TELDEMEXSignalDefinition("rtd9", "RTD 9", logicalChannel:  0x12, padding:  0, bitLength:  32, dataType:  TELDEMEXDataType.DT_SINGLE, numElements:  1, unit:  TELDEMEXUnit.KELVIN, scaling: 1f, offset: 0f, min: 77.15f, max: 933.15f),
        new TELDEMEXSignalDefinition("res9", "Resistance 9", logicalChannel:  0x12, padding:  0, bitLength:  32, dataType:  TELDEMEXDataType.DT_SINGLE, numElements:  1, unit:  TELDEMEXUnit.OHM, scaling: 1f, offset: 0f, min: 20.22f, max: 3137.1f),
        new TELDEMEXSignalDefinition("rtd10", "RTD 10", logicalChannel:  0x13, padding:  0, bitLength:  32, dataType:  TELDEMEXDataType.DT_SINGLE, numElements:  1, unit:  TELDEMEXUnit.KELVIN, scaling: 1f, offset: 0f, min: 77.15f, max: 933.15f),
        new TELDEMEXSignalDefinition("res10", "Resistance 10", logicalChannel:  0x13, padding:  0, bitLength:  32, dataType:  TELDEMEXDataType.DT_SINGLE, numElements:  1, unit:  TELDEMEXUnit.OHM, scaling: 1f, offset: 0f, min: 20.22f, max: 3137.1f),
        new TELDEMEXSignalDefinition("rtd11", "RTD 11", logicalChannel:  0x14, padding:  0, bitLength:  32, dataType:  TELDEMEXDataType.DT_SINGLE, numElements:  1, unit:  TELDEMEXUnit.KELVIN, scaling: 1f, offset: 0f, min: 77.15f, max: 933.15f),
        new TELDEMEXSignalDefinition("res11", "Resistance 11", logicalChannel:  0x14, padding:  0, bitLength:  32, dataType:  TELDEMEXDataType.DT_SINGLE, numElements:  1, unit:  TELDEMEXUnit.OHM, scaling: 1f, offset: 0f, min: 20.22f, max: 3137.1f),
    ];
    /// <summary>
    /// Signal definition table for TELDEMEX30002 devices (Stack-Peltevans, Flow devices, and keysight instruments)
    /// </summary>
    public static List<TELDEMEXSignalDefinition> TELDEMEX30002SignalTable = [
        // general signals
        new TELDEMEXSignalDefinition("vbatt", "Vbatt", logicalChannel:  0x00, padding:  0, bitLength:  32, dataType:  TELDEMEXDataType.DT_SINGLE, numElements:  1, unit:  TELDEMEXUnit.VOLT, scaling: 1f, offset: 0f, min: 0, max: 99),
        new TELDEMEXSignalDefinition("an0", "Analog 0", logicalChannel:  0x00, padding:  0, bitLength:  32, dataType:  TELDEMEXDataType.DT_UINT, numElements:  1, unit:  TELDEMEXUnit.VOLT, scaling: 1f, offset: 0f, min: 0, max: 3.4f),
        new TELDEMEXSignalDefinition("an1", "Analog 1", logicalChannel:  0x00, padding:  0, bitLength:  32, dataType:  TELDEMEXDataType.DT_UINT, numElements:  1, unit:  TELDEMEXUnit.VOLT, scaling: 1f, offset: 0f, min: 0, max: 3.4f),
        new TELDEMEXSignalDefinition("an2", "Analog 2", logicalChannel:  0x00, padding:  0, bitLength:  32, dataType:  TELDEMEXDataType.DT_UINT, numElements:  1, unit:  TELDEMEXUnit.VOLT, scaling: 1f, offset: 0f, min: 0, max: 3.4f),
        new TELDEMEXSignalDefinition("an3", "Analog 3", logicalChannel:  0x00, padding:  0, bitLength:  32, dataType:  TELDEMEXDataType.DT_UINT, numElements:  1, unit:  TELDEMEXUnit.VOLT, scaling: 1f, offset: 0f, min: 0, max: 3.4f),
        new TELDEMEXSignalDefinition("an4", "Analog 4", logicalChannel:  0x00, padding:  0, bitLength:  32, dataType:  TELDEMEXDataType.DT_UINT, numElements:  1, unit:  TELDEMEXUnit.VOLT, scaling: 1f, offset: 0f, min: 0, max: 3.4f),
        new TELDEMEXSignalDefinition("an5", "Analog 5", logicalChannel:  0x00, padding:  0, bitLength:  32, dataType:  TELDEMEXDataType.DT_UINT, numElements:  1, unit:  TELDEMEXUnit.VOLT, scaling: 1f, offset: 0f, min: 0, max: 3.4f),
        // group 1
        new TELDEMEXSignalDefinition("rtd0", "RTD 0", logicalChannel:  0x01, padding:  0, bitLength:  32, dataType:  TELDEMEXDataType.DT_SINGLE, numElements:  1, unit:  TELDEMEXUnit.KELVIN, scaling: 1f, offset: 0f, min: 3.15f, max: 2093.15f),
        new TELDEMEXSignalDefinition("res0", "Resistance 0", logicalChannel:  0x01, padding:  0, bitLength:  32, dataType:  TELDEMEXDataType.DT_SINGLE, numElements:  1, unit:  TELDEMEXUnit.OHM, scaling: 1f, offset: 0f, min: 20.22f, max: 3137.1f),
        new TELDEMEXSignalDefinition("rtd1", "RTD 1", logicalChannel:  0x02, padding:  0, bitLength:  32, dataType:  TELDEMEXDataType.DT_SINGLE, numElements:  1, unit:  TELDEMEXUnit.KELVIN, scaling: 1f, offset: 0f, min: 3.15f, max: 2093.15f),
        new TELDEMEXSignalDefinition("res1", "Resistance 1", logicalChannel:  0x02, padding:  0, bitLength:  32, dataType:  TELDEMEXDataType.DT_SINGLE, numElements:  1, unit:  TELDEMEXUnit.OHM, scaling: 1f, offset: 0f, min: 20.22f, max: 3137.1f),
        new TELDEMEXSignalDefinition("rtd2", "RTD 2", logicalChannel:  0x03, padding:  0, bitLength:  32, dataType:  TELDEMEXDataType.DT_SINGLE, numElements:  1, unit:  TELDEMEXUnit.KELVIN, scaling: 1f, offset: 0f, min: 3.15f, max: 2093.15f),
        new TELDEMEXSignalDefinition("res2", "Resistance 2", logicalChannel:  0x03, padding:  0, bitLength:  32, dataType:  TELDEMEXDataType.DT_SINGLE, numElements:  1, unit:  TELDEMEXUnit.OHM, scaling: 1f, offset: 0f, min: 20.22f, max: 3137.1f),
        new TELDEMEXSignalDefinition("rtd3", "RTD 3", logicalChannel:  0x04, padding:  0, bitLength:  32, dataType:  TELDEMEXDataType.DT_SINGLE, numElements:  1, unit:  TELDEMEXUnit.KELVIN, scaling: 1f, offset: 0f, min: 3.15f, max: 2093.15f),
        new TELDEMEXSignalDefinition("res3", "Resistance 3", logicalChannel:  0x04, padding:  0, bitLength:  32, dataType:  TELDEMEXDataType.DT_SINGLE, numElements:  1, unit:  TELDEMEXUnit.OHM, scaling: 1f, offset: 0f, min: 20.22f, max: 3137.1f),
        new TELDEMEXSignalDefinition("tc4", "Thermocouple 4", logicalChannel:  0x05, padding:  0, bitLength:  32, dataType:  TELDEMEXDataType.DT_SINGLE, numElements:  1, unit:  TELDEMEXUnit.KELVIN, scaling: 1f, offset: 0f, min: 3.15f, max: 2093.15f),
        new TELDEMEXSignalDefinition("cj4", "Cold Junction 4", logicalChannel:  0x05, padding:  0, bitLength:  32, dataType:  TELDEMEXDataType.DT_SINGLE, numElements:  1, unit:  TELDEMEXUnit.KELVIN, scaling: 1f, offset: 0f, min: 218.15f, max: 398.15f),
        new TELDEMEXSignalDefinition("tc5", "Thermocouple 5", logicalChannel:  0x06, padding:  0, bitLength:  32, dataType:  TELDEMEXDataType.DT_SINGLE, numElements:  1, unit:  TELDEMEXUnit.KELVIN, scaling: 1f, offset: 0f, min: 3.15f, max: 2093.15f),
        new TELDEMEXSignalDefinition("cj5", "Cold Junction 5", logicalChannel:  0x06, padding:  0, bitLength:  32, dataType:  TELDEMEXDataType.DT_SINGLE, numElements:  1, unit:  TELDEMEXUnit.KELVIN, scaling: 1f, offset: 0f, min: 218.15f, max: 398.15f),
        new TELDEMEXSignalDefinition("tc6", "Thermocouple 6", logicalChannel:  0x07, padding:  0, bitLength:  32, dataType:  TELDEMEXDataType.DT_SINGLE, numElements:  1, unit:  TELDEMEXUnit.KELVIN, scaling: 1f, offset: 0f, min: 3.15f, max: 2093.15f),
        new TELDEMEXSignalDefinition("cj6", "Cold Junction 6", logicalChannel:  0x07, padding:  0, bitLength:  32, dataType:  TELDEMEXDataType.DT_SINGLE, numElements:  1, unit:  TELDEMEXUnit.KELVIN, scaling: 1f, offset: 0f, min: 218.15f, max: 398.15f),
        new TELDEMEXSignalDefinition("tc7", "Thermocouple 7", logicalChannel:  0x08, padding:  0, bitLength:  32, dataType:  TELDEMEXDataType.DT_SINGLE, numElements:  1, unit:  TELDEMEXUnit.KELVIN, scaling: 1f, offset: 0f, min: 3.15f, max: 2093.15f),
        new TELDEMEXSignalDefinition("cj7", "Cold Junction 7", logicalChannel:  0x08, padding:  0, bitLength:  32, dataType:  TELDEMEXDataType.DT_SINGLE, numElements:  1, unit:  TELDEMEXUnit.KELVIN, scaling: 1f, offset: 0f, min: 218.15f, max: 398.15f),
        new TELDEMEXSignalDefinition("rtd4", "RTD 4", logicalChannel:  0x09, padding:  0, bitLength:  32, dataType:  TELDEMEXDataType.DT_SINGLE, numElements:  1, unit:  TELDEMEXUnit.KELVIN, scaling: 1f, offset: 0f, min: 77.15f, max: 933.15f),
        new TELDEMEXSignalDefinition("res4", "Resistance 4", logicalChannel:  0x09, padding:  0, bitLength:  32, dataType:  TELDEMEXDataType.DT_SINGLE, numElements:  1, unit:  TELDEMEXUnit.OHM, scaling: 1f, offset: 0f, min: 20.22f, max: 3137.1f),
        new TELDEMEXSignalDefinition("rtd5", "RTD 5", logicalChannel:  0x0a, padding:  0, bitLength:  32, dataType:  TELDEMEXDataType.DT_SINGLE, numElements:  1, unit:  TELDEMEXUnit.KELVIN, scaling: 1f, offset: 0f, min: 77.15f, max: 933.15f),
        new TELDEMEXSignalDefinition("res5", "Resistance 5", logicalChannel:  0x0a, padding:  0, bitLength:  32, dataType:  TELDEMEXDataType.DT_SINGLE, numElements:  1, unit:  TELDEMEXUnit.OHM, scaling: 1f, offset: 0f, min: 20.22f, max: 3137.1f),
        new TELDEMEXSignalDefinition("rtd6", "RTD 6", logicalChannel:  0x0b, padding:  0, bitLength:  32, dataType:  TELDEMEXDataType.DT_SINGLE, numElements:  1, unit:  TELDEMEXUnit.KELVIN, scaling: 1f, offset: 0f, min: 77.15f, max: 933.15f),
        new TELDEMEXSignalDefinition("res6", "Resistance 6", logicalChannel:  0x0b, padding:  0, bitLength:  32, dataType:  TELDEMEXDataType.DT_SINGLE, numElements:  1, unit:  TELDEMEXUnit.OHM, scaling: 1f, offset: 0f, min: 20.22f, max: 3137.1f),
        new TELDEMEXSignalDefinition("rtd7", "RTD 7", logicalChannel:  0x0c, padding:  0, bitLength:  32, dataType:  TELDEMEXDataType.DT_SINGLE, numElements:  1, unit:  TELDEMEXUnit.KELVIN, scaling: 1f, offset: 0f, min: 77.15f, max: 933.15f),
        new TELDEMEXSignalDefinition("res7", "Resistance 7", logicalChannel:  0x0c, padding:  0, bitLength:  32, dataType:  TELDEMEXDataType.DT_SINGLE, numElements:  1, unit:  TELDEMEXUnit.OHM, scaling: 1f, offset: 0f, min: 20.22f, max: 3137.1f),
        new TELDEMEXSignalDefinition("tc8", "Thermocouple 8", logicalChannel:  0x0d, padding:  0, bitLength:  32, dataType:  TELDEMEXDataType.DT_SINGLE, numElements:  1, unit:  TELDEMEXUnit.KELVIN, scaling: 1f, offset: 0f, min: 3.15f, max: 2093.15f),
        new TELDEMEXSignalDefinition("cj8", "Cold Junction 8", logicalChannel:  0x0d, padding:  0, bitLength:  32, dataType:  TELDEMEXDataType.DT_SINGLE, numElements:  1, unit:  TELDEMEXUnit.KELVIN, scaling: 1f, offset: 0f, min: 218.15f, max: 398.15f),
        new TELDEMEXSignalDefinition("tc9", "Thermocouple 9", logicalChannel:  0x0e, padding:  0, bitLength:  32, dataType:  TELDEMEXDataType.DT_SINGLE, numElements:  1, unit:  TELDEMEXUnit.KELVIN, scaling: 1f, offset: 0f, min: 3.15f, max: 2093.15f),
        new TELDEMEXSignalDefinition("cj9", "Cold Junction 9", logicalChannel:  0x0e, padding:  0, bitLength:  32, dataType:  TELDEMEXDataType.DT_SINGLE, numElements:  1, unit:  TELDEMEXUnit.KELVIN, scaling: 1f, offset: 0f, min: 218.15f, max: 398.15f),
        new TELDEMEXSignalDefinition("tc10", "Thermocouple 10", logicalChannel:  0x0f, padding:  0, bitLength:  32, dataType:  TELDEMEXDataType.DT_SINGLE, numElements:  1, unit:  TELDEMEXUnit.KELVIN, scaling: 1f, offset: 0f, min: 3.15f, max: 2093.15f),
        new TELDEMEXSignalDefinition("cj10", "Cold Junction 10", logicalChannel:  0x0f, padding:  0, bitLength:  32, dataType:  TELDEMEXDataType.DT_SINGLE, numElements:  1, unit:  TELDEMEXUnit.KELVIN, scaling: 1f, offset: 0f, min: 218.15f, max: 398.15f),
        new TELDEMEXSignalDefinition("tc11", "Thermocouple 11", logicalChannel:  0x10, padding:  0, bitLength:  32, dataType:  TELDEMEXDataType.DT_SINGLE, numElements:  1, unit:  TELDEMEXUnit.KELVIN, scaling: 1f, offset: 0f, min: 3.15f, max: 2093.15f),
        new TELDEMEXSignalDefinition("cj11", "Cold Junction 11", logicalChannel:  0x10, padding:  0, bitLength:  32, dataType:  TELDEMEXDataType.DT_SINGLE, numElements:  1, unit:  TELDEMEXUnit.KELVIN, scaling: 1f, offset: 0f, min: 218.15f, max: 398.15f),
        new TELDEMEXSignalDefinition("rtd8", "RTD 8", logicalChannel:  0x11, padding:  0, bitLength:  32, dataType:  TELDEMEXDataType.DT_SINGLE, numElements:  1, unit:  TELDEMEXUnit.KELVIN, scaling: 1f, offset: 0f, min: 77.15f, max: 933.15f),
        new TELDEMEXSignalDefinition("res8", "Resistance 8", logicalChannel:  0x11, padding:  0, bitLength:  32, dataType:  TELDEMEXDataType.DT_SINGLE, numElements:  1, unit:  TELDEMEXUnit.OHM, scaling: 1f, offset: 0f, min: 20.22f, max: 3137.1f),
        new TELDEMEXSignalDefinition("rtd9", "RTD 9", logicalChannel:  0x12, padding:  0, bitLength:  32, dataType:  TELDEMEXDataType.DT_SINGLE, numElements:  1, unit:  TELDEMEXUnit.KELVIN, scaling: 1f, offset: 0f, min: 77.15f, max: 933.15f),
        new TELDEMEXSignalDefinition("res9", "Resistance 9", logicalChannel:  0x12, padding:  0, bitLength:  32, dataType:  TELDEMEXDataType.DT_SINGLE, numElements:  1, unit:  TELDEMEXUnit.OHM, scaling: 1f, offset: 0f, min: 20.22f, max: 3137.1f),
        new TELDEMEXSignalDefinition("rtd10", "RTD 10", logicalChannel:  0x13, padding:  0, bitLength:  32, dataType:  TELDEMEXDataType.DT_SINGLE, numElements:  1, unit:  TELDEMEXUnit.KELVIN, scaling: 1f, offset: 0f, min: 77.15f, max: 933.15f),
        new TELDEMEXSignalDefinition("res10", "Resistance 10", logicalChannel:  0x13, padding:  0, bitLength:  32, dataType:  TELDEMEXDataType.DT_SINGLE, numElements:  1, unit:  TELDEMEXUnit.OHM, scaling: 1f, offset: 0f, min: 20.22f, max: 3137.1f),
        new TELDEMEXSignalDefinition("rtd11", "RTD 11", logicalChannel:  0x14, padding:  0, bitLength:  32, dataType:  TELDEMEXDataType.DT_SINGLE, numElements:  1, unit:  TELDEMEXUnit.KELVIN, scaling: 1f, offset: 0f, min: 77.15f, max: 933.15f),
        new TELDEMEXSignalDefinition("res11", "Resistance 11", logicalChannel:  0x14, padding:  0, bitLength:  32, dataType:  TELDEMEXDataType.DT_SINGLE, numElements:  1, unit:  TELDEMEXUnit.OHM, scaling: 1f, offset: 0f, min: 20.22f, max: 3137.1f),
    ];
}
}

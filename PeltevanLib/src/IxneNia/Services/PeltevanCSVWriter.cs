using TELDEMEX_Common;

namespace IxneNia.Services;

/// <summary>
/// A class to create and manipulate Peltevan data files (.csv files)
/// </summary>
public class PeltevanCSVWriter : IDisposable {
    /// <summary>
    /// The list of signal IDs to be included in the file
    /// </summary>
    public readonly List<int> SignalIds;
    /// <summary>
    /// The model ID for the data
    /// </summary>
    private readonly TELDEMEXModelID ModelID;
    /// <summary>
    /// The definition table for the data, mapping signal IDs to names and metadata
    /// </summary>
    private readonly IList<TELDEMEXSignalDefinition> DefTable;
    /// <summary>
    /// A temporary file containing the data for the current recording, to be built up incrementally before a final file write
    /// </summary>
    private string Filename;
    /// <summary>
    /// The temporary file writer for the current recording
    /// </summary>
    private StreamWriter Writer;
    /// <summary>
    /// The timestamp of the last data point added to the file
    /// </summary>
    private double _lastStamp;

    /// <summary>
    /// Creates a PeltevanCSVWriter designed to generate a Peltevan-compatible CSV file for the provided set of signal definitions for a given device type
    /// </summary>
    /// <param name="modelID">The model ID for the source device</param>
    /// <param name="signalIDs">A list of specific signals desired to be included in the output .csv file, provided as a list of integers which are the index of their definition in the relevant device signal table</param>
    public PeltevanCSVWriter(TELDEMEXModelID modelID, List<int> signalIDs) {
        // The writer keeps this caller's list rather than a copy, so the sort below also reorders
        // the caller's list.
        ModelID = modelID;
        SignalIds = signalIDs;
        // GetTempFileName already creates an empty file, and the writer below opens it again
        // without append, so it starts empty.
        Filename = Path.GetTempFileName();
        Writer = new(Filename);
        try {
            // Only TELDEMEX30001 and TELDEMEX30002 have a table; any other model ID throws NotSupportedException
            // here, after the temporary file is closed and deleted.
            DefTable = TELDEMEXCommon.GetDefTableFromModId(modelID);
            // The sort must run before PrintHeader so that the header names and every data row share
            // one column order, which is ascending table index.
            signalIDs.Sort();
            PrintHeader();
        } catch {
            Dispose();
            throw;
        }
    }

    /// <summary>
    /// Adds a dataset of all the signals passed to the file, with the timestamp rounded to one decimal place.
    /// Throws an exception if any IDs given are not in the registered set from the constructor.
    /// </summary>
    /// <param name="timestamp">The time in seconds at which the measurement was taken</param>
    /// <param name="signals">The signal values in acquisition units</param>
    /// <exception cref="ArgumentException">If a given signalId is not in the list of registered signal IDs from the constructor</exception>
    public void AddData(double timestamp, Dictionary<int, double> signals, int digits=1) {
        // check IDs
        foreach (var id in signals.Keys) {
            // This only rejects extra IDs. A registered ID missing from the dictionary throws
            // KeyNotFoundException later, while the row is being built.
            if (!SignalIds.Contains(id)) {
                throw new ArgumentException("Cannot dynamically add more signal types to CSV file. Passed signals must match provided SignalList");
            }
        }
        // A row is the timestamp followed by the values in SignalIds order. For example, timestamp
        // 12.34 with values 293.456 and 20.04 at digits=1 gives "12.3;293.5;20".
        var line = "";
        // timestamp
        line += double.Round(timestamp, 1) + ";";
        // signal values
        for (var i = 0; i < SignalIds.Count; i++) {
            // double.Round rounds halves to even by default, so 0.25 becomes 0.2. The number is
            // turned into text with the current culture's number format.
            line += double.Round(signals[SignalIds[i]], digits);
            // There is no trailing separator, so each row has exactly SignalIds.Count + 1 fields,
            // matching the header.
            if (i < SignalIds.Count - 1) line += ";";
        }
        // Rows stay buffered in the StreamWriter until it is flushed or closed, so the temporary
        // file can lag behind the rows already added.
        Writer.WriteLine(line);
    }

    /// <summary>
    /// Copies out the CSV contents to a new file of the given name. This may be called multiple times over the course of a loop to save data as it comes in without losing previous data.
    /// </summary>
    /// <param name="fileName">The filepath to create, as a full path.</param>
    public void WriteCSVData(string fileName) {
        // Closing flushes the buffered rows, so the copy below contains every row added so far.
        Writer.Close();
        // The destination is overwritten, so saving again to the same path replaces the earlier
        // snapshot with the longer file.
        File.Copy(Filename, fileName, true);
        // The file is reopened in append mode, so later rows follow the ones already copied
        // instead of replacing them.
        Writer = new(Filename, true);
    }

    /// <summary>
    /// Clears all data and resets state to almost as if there was no start timestamp and no recorded data, only a file header.
    /// </summary>
    public void Reset() {
        // The writer must be closed before the delete, because the open stream holds the file.
        Writer.Close();
        File.Delete(Filename);
        // The file no longer exists, so append mode creates a new empty file here.
        Writer = new(Filename, true);
        // After a reset the file holds only the header, with the same model and the same columns
        // as before.
        PrintHeader();
    }

    /// <summary>
    /// Closes and deletes the temporary file. The instance is not used after this.
    /// </summary>
    public void Dispose() {
        Writer.Close();
        File.Delete(Filename);
    }

    /// <summary>
    ///  Gets the number of signals currently associated with this CSV instance.
    /// </summary>
    /// <returns>The number of signals currently associated with this CSV instance.</returns>
    public int GetNumSignals() {
        return SignalIds.Count;
    }

    /// <summary>
    /// Writes the file header to the temporary file
    /// </summary>
    private void PrintHeader() {
        // The embedded "\n" is a bare LF, while WriteLine ends lines with Environment.NewLine. The
        // header is ".HEAD", then "MODID=" with the enum's name, then ".DATA", then the column
        // names.
        Writer.WriteLine(".HEAD\nMODID="+ModelID);
        Writer.WriteLine(".DATA");
        string line = "timestamp;";
        // The header columns are "timestamp" followed by each signal's ShortName in sorted ID
        // order, for example "timestamp;vbatt;tc0".
        for (var i = 0; i < SignalIds.Count;i++){
            // Each signal ID is used directly as an index into the definition table. An ID outside
            // the table throws ArgumentOutOfRangeException.
            line += DefTable[SignalIds[i]].ShortName;
            if (i<SignalIds.Count-1) line += ";";
        }
        Writer.WriteLine(line);
    }
}

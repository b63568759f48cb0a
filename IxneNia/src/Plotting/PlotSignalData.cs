/*
 * One plotted sample with signal ID, value, name and fault flag.
 */
namespace IxneNia.Plotting
{
    public class PlotSignalData
    {
        public PlotSignalData(int id, double value, string name, bool faulted)
        {
            ID = id;
            Value = value;
            Name = name;
            Faulted = faulted;
        }

        public int ID { get; set; }
        public double Value { get; set; }
        public string Name { get; set; }
        public bool Faulted { get; }

        /// <summary>
        /// Only ID and Value count, so samples differing just in Name or Faulted compare equal;
        /// GetHashCode combines the same two fields to stay consistent.
        /// </summary>
        public override bool Equals(object? obj)
        {
            PlotSignalData pd = obj as PlotSignalData;
            
            if (pd == null) return false;
            return ID == pd.ID && Value == pd.Value;
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(ID, Value);
        }
    }
}

/*
 * Holds one signal reading for display as a name, a raw value and a fault flag; its text and
 * visibility properties are all derived from that flag.
 */
using System.Windows;

namespace IxneNia.Models
{
    public class SignalValue
    {
        public SignalValue(string name, double rawValue, bool faulted)
        {
            Name = name;
            SigVal = rawValue;
            Faulted = faulted;
        }

        public string Name { get; set; }
        /// <summary>
        /// Formats with two decimals in the current culture, e.g. 23.456 gives "23.46"; a faulted
        /// reading shows "----" instead.
        /// </summary>
        public string Value { get
            {
                if (!Faulted)
                {
                    return string.Format("{0:0.00}", SigVal);
                }

                return "----";
            } }
        public double SigVal { get; set; }
        /// <summary>
        /// Visible only when faulted and Collapsed otherwise, the reverse of Value, which hides the
        /// number.
        /// </summary>
        public Visibility Visibility
        {
            get {
                if (!Faulted)
                {
                    return Visibility.Collapsed;
                }
                else
                {
                    return Visibility.Visible;
                }
            }
        }
        public bool Faulted { get; }
        public string FaultText { get {
                if (!Faulted)
                {
                    return "";
                }

                return "Faulted";
            }
        }
    }
}

/*
 * Stateless static helpers used by the views. They turn scanned serial ports into labeled choices,
 * produce time stamps and file names, map channel types and model IDs, read optional files and
 * split coordinates. For temperatures, kelvin is the common unit: ToKelvin converts into it and
 * the KtoF and KtoC functions convert out of it.
 */
using IxneNia.Models;
using PeltevanLib;
using PeltevanLib.PeltevanSerial;
using PeltevanLib.PeltevanConfigure;
using static IxneNia.Constants.DevConfig;
using IxneNia.Data;
using System.Windows;
using ScottPlot;
using TELDEMEX_Common;

namespace IxneNia.Utilities
{
    public static class PeltevanViewConfigUtils
    {
        public static List<DisplayPeltevanPort> GetPorts()
        {
            List<DisplayPeltevanPort> ret = new List<DisplayPeltevanPort>();

            List<PeltevanPort> ports = PeltevanSerialService.GetPeltevanPorts();
            // An empty scan gives an empty list, and ports of any type other than TC or RTD are
            // left out.
            if (ports.Count > 0)
            {
                foreach (PeltevanPort port in ports)
                {
                    // show ports that have Peltevans connected to them
                    if (port.ThermalType == PeltevanChanType.TC)
                    {
                        // A new PeltevanPort is built from the scanned port's name and type rather
                        // than reusing the scanned object.
                        ret.Add(new DisplayPeltevanPort($"Peltevan TC ({port.PortName})", new PeltevanPort(port.PortName, port.ThermalType)));
                    }
                    else if (port.ThermalType == PeltevanChanType.RTD)
                    {
                        ret.Add(new DisplayPeltevanPort($"Peltevan RTD ({port.PortName})", new PeltevanPort(port.PortName, port.ThermalType)));
                    }
                }
            }

            return ret;
        }

        public static double GetUnixTimestamp()
        {
            // Unix time is UTC-based, so the local offset does not matter; dividing by 1000.0
            // gives seconds with a fraction, e.g. 1500 ms gives 1.5.
            return DateTimeOffset.Now.ToUnixTimeMilliseconds() / 1000.0;
        }

        public static string GetCurrentTimeFilename()
        {
            // Uses local time with an unpadded day and underscores instead of colons, so no
            // character is invalid in a Windows file name.
            return DateTime.Now.ToString("yyyy-MM-d-THH_mm_ss");
        }

        /// <summary>
        /// Gives the same names as DDefaultConfigs, e.g. (RTD, 2) gives "RTD Chan 2"; any other
        /// value throws.
        /// </summary>
        public static string GetChannelName(PeltevanChanType chanType, int index)
        {
            switch (chanType)
            {
                case PeltevanChanType.TC:
                    return $"TC Chan {index}";
                case PeltevanChanType.RTD:
                    return $"RTD Chan {index}";
                case PeltevanChanType.AN:
                    return $"Analog Chan {index}";
                case PeltevanChanType.NONE:
                    return $"None {index}";
                default:
                    throw new ArgumentException("Invalid channel type");
            }
        }

        /// <summary>
        /// Only the two controller IDs map to a type; every other ID throws, including the
        /// MODID_NONE that shields use.
        /// </summary>
        public static PeltevanBoardType GetPeltevanBoardType(TELDEMEXModelID modId)
        {

            switch (modId)
            {
                case TELDEMEXModelID.MODID_TELDEMEX30001:
                case TELDEMEXModelID.MODID_TELDEMEX30002:
                    return PeltevanBoardType.PELTEVAN_CONTROLLER;
            }

            throw new NotSupportedException("The selected model ID is not supported in Peltevan Hub");
        }

        /// <summary>
        /// Returns null when nothing exists at the path; otherwise the whole file is read and the
        /// reader is disposed.
        /// </summary>
        public static string? GetFileTextIfExists(string filename)
        {
            if (Path.Exists(filename))
            {
                using StreamReader sr = new StreamReader(filename);
                return sr.ReadToEnd();
            }

            return null;
        }

        /// <summary>
        /// Both output lists are new and index-aligned, so xs[i] and ys[i] come from coords[i].
        /// </summary>
        public static void CoordinatesToXY(List<Coordinates> coords, out List<double> xs, out List<double> ys)
        {
            xs = new List<double>();
            ys = new List<double>();

            foreach (Coordinates coord in coords)
            {
                xs.Add(coord.X);
                ys.Add(coord.Y);
            }
        }

        public static double KtoF(double k)
        {
            // 9 / 5.0 keeps the factor floating point; e.g. 300 K gives 26.85 × 1.8 + 32 = 80.33
            // °F.
            return ((k - 273.15) * (9 / 5.0)) + 32.0;
        }

        public static double KtoC(double k)
        {
            return k - 273.15;
        }

        public static double FtoK(double f)
        {
            // Inverse of KtoF: 80.33 °F gives 48.33 / 1.8 + 273.15 = 300 K.
            return ((f - 32.0) / (9 / 5.0)) + 273.15;
        }

        public static double CtoK(double c)
        {
            return c + 273.15;
        }

        public static double ToKelvin(PlotTempUnits fromUnits, double tempInFromUnits)
        {
            switch (fromUnits)
            {
                case PlotTempUnits.F:
                    return FtoK(tempInFromUnits);
                case PlotTempUnits.K:
                    return tempInFromUnits;
                case PlotTempUnits.C:
                    return CtoK(tempInFromUnits);
                default:
                    throw new Exception("Temp units is invalid");
            }
        }
    }
}

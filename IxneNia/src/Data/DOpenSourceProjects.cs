/*
 * Holds the third-party projects the app credits. Each entry is an OpenSourceProject made of a
 * title, author, URL, description and license text, and the entries keep the order they are
 * written in.
 */
using IxneNia.Models;

namespace IxneNia.Data
{
    /// <summary>
    /// Static holder with no behavior beyond initialising the list below.
    /// </summary>
    public static class DOpenSourceProjects
    {
        /// <summary>
        /// Filled by a collection expression. The field is public and not readonly, so other code
        /// can add, remove or replace entries, or swap out the whole list, at run time. Each
        /// license string holds a short label followed by where the full text can be found.
        /// </summary>
        public static List<OpenSourceProject> OpenSourceProjects =
            [
                new OpenSourceProject(
                    ".NET Runtime",
                    "Microsoft & Community",
                    "https://github.com/dotnet/runtime",
                    "IxneNia is built on .NET and its runtime dependencies provided by Microsoft to develop applications",
                    "MIT License Available Here: https://raw.githubusercontent.com/dotnet/runtime/refs/heads/main/LICENSE.TXT"
                ),

                new OpenSourceProject(
                    "ScottPlot",
                    "Alex Placeholder & Community",
                    "https://github.com/scottplot/scottplot",
                    "ScottPlot is at the heart of IxneNia plotting, allowing us to display graphical data with multiple axis in .NET applications",
                    "MIT License Available Here: https://raw.githubusercontent.com/ScottPlot/ScottPlot/refs/heads/main/LICENSE"
                ),

                new OpenSourceProject(
                    "BOSSA",
                    "Robin Placeholder",
                    "https://github.com/shumatech/BOSSA",
                    "BOSSA (Basic Open Source SAM-BA Application) provides functionality for flashing the microcontrollers present on Peltevan hardware",
                    "BSD-3-Clause License Available Here: https://raw.githubusercontent.com/shumatech/BOSSA/refs/heads/master/LICENSE"
                ),

                new OpenSourceProject(
                    "Arduino_SAMD Core",
                    "Arduino LLC, Atmel, Derivative work by SolsaVan",
                    "https://repo.example/Arduino_SAMD/tree/main",
                    "This is a repository forked from Arduino's SAMD core, which gives users an easy interface to write custom software for these boards, just like regular Arduinos. Note that SolsaVan has modified some parts of this core, but it has remained largely unchanged from its forked version. You can find the changes we made here: https://repo.example/Arduino_SAMD/refs/heads/main/Source/VARIANT_COMPLIANCE_CHANGELOG",
                    "LGPL V2.1 License Availalbe Here: https://www.gnu.org/licenses/old-licenses/lgpl-2.1-standalone.html"
                )
            ];
    }
}

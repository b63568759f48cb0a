/*
 * Holds fixed user-facing text as static readonly strings: dialog titles, support contact text,
 * the open-source introduction, the hub description and the app version.
 */
namespace IxneNia.Data
{
    public static class DStrings
    {
        // App wide strings
        public static readonly string SaveErrorDialogTitle = "Peltevan Save File Error";
        public static readonly string SaveFileDialogTitle = "Peltevan Save Config File";
        public static readonly string ConfigDialogTitle = "Peltevan Configuration";
        public static readonly string ContactText = "If you have any support questions, or issues with your products please contact our support staff at: technicalsupport@vendor.example";
        public static readonly string OpenSourceBlock = "IxneNia uses a few different open source projects to aid it's functionality. Below is a lit of those projects, how we use them, and their licenses.";

        // hub strings
        public static readonly string DescriptionText = "The IxneNia program is designed to interface you with your Peltevan data collection products. With IxneNia, you can monitor data live, log data to your computer, configure Peltevan boards, and view past logs from both this application, as well as logs from Peltevan hardware from the on-board SD card. ";
        /// <summary>
        /// AddErrorEntry writes this value into every error log line, so changing it changes what
        /// the logs report as the app version.
        /// </summary>
        public static readonly string Version = "1.1.4";
    }
}

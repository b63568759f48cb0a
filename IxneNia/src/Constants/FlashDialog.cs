namespace IxneNia.Constants
{
    /// <summary>
    /// Same text as the controller names in DPeltevanBoards.
    /// </summary>
    public static class FlashDialog
    {
        public static readonly string TELDEMEX30001Board = "TELDEMEX-30001";
        public static readonly string TELDEMEX30002Board = "TELDEMEX-30002";
    }
}

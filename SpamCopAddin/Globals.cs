namespace SpamCopAddin
{
    /// <summary>
    /// The add-in, set when it connects, and the form region and ribbon collections it creates.
    /// </summary>
    internal static class Globals
    {
        internal static Connect SpamCopAddin { get; set; }

        internal static ThisFormRegionCollection FormRegions
        {
            get { return SpamCopAddin.FormRegions; }
        }

        internal static ThisRibbonCollection Ribbons
        {
            get { return SpamCopAddin.Ribbons; }
        }
    }
}

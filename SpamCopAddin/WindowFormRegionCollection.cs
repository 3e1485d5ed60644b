/*
 * Holds form regions as a list and is the type that ThisFormRegionCollection's window indexers
 * cast their results to.
 */
namespace SpamCopAddin
{
    using Microsoft.Office.Tools.Outlook;
    using System.Collections.Generic;

    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal sealed class WindowFormRegionCollection : FormRegionCollectionBase
    {
        
        public WindowFormRegionCollection(IList<IFormRegion> list) : 
                base(list)
        {
        }
    }
}

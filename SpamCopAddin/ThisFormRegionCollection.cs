/*
 * Holds a list of Outlook form regions. Its two indexers take an explorer or inspector window, ask
 * the add-in's global instance for that window's form regions, and cast the result to
 * WindowFormRegionCollection.
 */
namespace SpamCopAddin
{
    using Microsoft.Office.Tools.Outlook;
    using System.Collections.Generic;
    using Microsoft.Office.Interop.Outlook;
    
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal sealed class ThisFormRegionCollection : FormRegionCollectionBase
    {
        
        public ThisFormRegionCollection(IList<IFormRegion> list) : 
                base(list)
        {
        }

        internal WindowFormRegionCollection this[Explorer explorer]
        {
            get
            {
                // Both indexers request the same collection type, and only the window argument
                // differs.
                return ((WindowFormRegionCollection)(Globals.SpamCopAddin.GetFormRegions(explorer, typeof(WindowFormRegionCollection))));
            }
        }

        internal WindowFormRegionCollection this[Inspector inspector]
        {
            get
            {
                return ((WindowFormRegionCollection)(Globals.SpamCopAddin.GetFormRegions(inspector, typeof(WindowFormRegionCollection))));
            }
        }
    }
}

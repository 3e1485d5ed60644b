using Microsoft.Office.Tools.Outlook;
using Microsoft.Office.Tools.Ribbon;

namespace SpamCopAddin
{
	// The Office tools runtime's side of the add-in: the form regions and ribbons it hands on.
	public partial class Connect : OutlookAddInBase
	{
		private ThisRibbonCollection _ribbons;

		internal ThisFormRegionCollection FormRegions
		{
			get { return new ThisFormRegionCollection(AllFormRegions()); }
		}

		internal ThisRibbonCollection Ribbons
		{
			get { return _ribbons ?? (_ribbons = new ThisRibbonCollection(new RibbonFactory())); }
		}
	}
}

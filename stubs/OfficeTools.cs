// Stand-in for the Office tools runtime (Microsoft.Office.Tools.Outlook and .Ribbon): the add-in
// base, which keeps the form regions that each Outlook window shows, and the ribbon collections.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Microsoft.Office.Tools.Outlook
{
	public interface IFormRegion
	{
	}

	public abstract class FormRegionCollectionBase : IEnumerable<IFormRegion>
	{
		private readonly IList<IFormRegion> _list;
		protected FormRegionCollectionBase(IList<IFormRegion> list) { _list = list; }
		public int Count => _list.Count;
		public IEnumerator<IFormRegion> GetEnumerator() => _list.GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}

	public abstract class OutlookAddInBase
	{
		private readonly List<KeyValuePair<object, IFormRegion>> _shown = new List<KeyValuePair<object, IFormRegion>>();

		// What the host does when it shows a form region in an explorer or inspector.
		public void ShowFormRegion(object window, IFormRegion formRegion) =>
			_shown.Add(new KeyValuePair<object, IFormRegion>(window, formRegion));

		protected IList<IFormRegion> AllFormRegions() => _shown.Select(s => s.Value).ToList();

		// The form regions shown in that one window, as a collection of the given type.
		public FormRegionCollectionBase GetFormRegions(object window, Type formRegionCollectionType) =>
			(FormRegionCollectionBase)Activator.CreateInstance(formRegionCollectionType,
				_shown.Where(s => s.Key == window).Select(s => s.Value).ToList());
	}
}

namespace Microsoft.Office.Tools.Ribbon
{
	public class RibbonFactory
	{
	}

	public abstract class RibbonCollectionBase
	{
		private readonly RibbonFactory _factory;
		protected RibbonCollectionBase(RibbonFactory factory) { _factory = factory; }

		// The window whose ribbons this collection holds; null for the add-in's own.
		public object Context { get; private set; }

		protected T GetRibbonContextCollection<T>(object window) where T : RibbonCollectionBase
		{
			T collection = (T)Activator.CreateInstance(typeof(T), BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { _factory }, null);
			collection.Context = window;
			return collection;
		}
	}
}

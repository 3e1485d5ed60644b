// Stand-in for Office's command bars (Microsoft.Office.Core), as Outlook's explorer shows them.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Office.Core
{
	public enum MsoControlType { msoControlButton = 1, msoControlPopup = 10 }

	public delegate void CommandBarButtonClickHandler(CommandBarButton Ctrl, ref bool CancelDefault);

	public class CommandBars
	{
		private readonly List<CommandBar> _bars;
		public CommandBars(params CommandBar[] bars) { _bars = new List<CommandBar>(bars); }
		public CommandBar this[string name] =>
			_bars.Find(b => b.Name == name) ?? throw new ArgumentException("No command bar named " + name);
	}

	public class CommandBar
	{
		public CommandBar(string name) { Name = name; }
		public string Name { get; }
		public CommandBarControls Controls { get; } = new CommandBarControls();
	}

	public class CommandBarControls : IEnumerable
	{
		private readonly List<CommandBarControl> _controls = new List<CommandBarControl>();
		public int Count => _controls.Count;
		public CommandBarControl this[string caption] =>
			_controls.Find(c => c.Caption == caption) ?? throw new ArgumentException("No control captioned " + caption);
		public IEnumerator GetEnumerator() => _controls.GetEnumerator();

		/// <summary>
		/// Id, Parameter, Before and Temporary are ignored in this stub, and every control is
		/// appended at the end; in Office, Before sets where the control is inserted and Temporary
		/// makes it vanish when the application closes.
		/// </summary>
		public CommandBarControl Add(object Type, object Id, object Parameter, object Before, object Temporary)
		{
			CommandBarControl control = (MsoControlType)Type == MsoControlType.msoControlPopup
				? (CommandBarControl)new CommandBarPopup() : new CommandBarButton();
			control.Parent = this;
			_controls.Add(control);
			return control;
		}

		internal void Remove(CommandBarControl control) => _controls.Remove(control);
	}

	public abstract class CommandBarControl
	{
		internal CommandBarControls Parent;
		public abstract MsoControlType Type { get; }
		public string Caption { get; set; }
		public string Tag { get; set; }
		public string TooltipText { get; set; }
		public string DescriptionText { get; set; }
		public void Delete(object Temporary) => Parent.Remove(this);
	}

	public class CommandBarButton : CommandBarControl
	{
		public override MsoControlType Type => MsoControlType.msoControlButton;
		public event CommandBarButtonClickHandler Click;

		// Raises Click as a user's click on the button does.
		public void Execute()
		{
			bool cancel = false;
			Click?.Invoke(this, ref cancel);
		}
	}

	public class CommandBarPopup : CommandBarControl
	{
		public override MsoControlType Type => MsoControlType.msoControlPopup;
		public CommandBarControls Controls { get; } = new CommandBarControls();
	}
}

/*
 * Wraps a host menu and appends commands, separators and submenus through Ruby calls; each submenu
 * comes back as a new Menu.
 */
using System.Runtime.InteropServices;
using Eltador.Ruby;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.Sketchup
{
	public class Menu : RubyInstance, IMenu
	{
		public Menu(RubyValue value) : base(value)
		{
		}

		public void AddItem(SketchupApi.UI.ICommand command)
		{
			RubyApi.rb_funcallv(
				Value,
				(RubyId)"add_item",
				((IRubyInstance)command).Value);

			// The handle is never freed, so the command stays rooted for the process lifetime.
			GCHandle.Alloc(command);
		}

		public void AddSeparator()
		{
			RubyApi.rb_funcallv(
				Value,
				(RubyId)"add_separator");
		}

		public IMenu AddSubmenu(string title)
		{
			return new Menu(
				RubyApi.rb_funcallv(
					Value,
					(RubyId)"add_submenu",
					title));
		}
	}
}

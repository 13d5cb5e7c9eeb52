using System;
using SyleTo.WebControls;

namespace SyleTo.Installation
{
	/// <summary>
	/// The left box: its title over the menu's own markup.
	/// </summary>
	public class LeftMenu : Title
	{
		public string Render(ref ASPNetDHTMLMenu Menu)
		{
			return "<div class=\"SideBox\">" + Render() + Menu.Render() + "</div>";
		}
	}
}

using System;

namespace SyleTo.Installation
{
	/// <summary>
	/// The title box at the top of a side column.
	/// </summary>
	public class Title
	{
		public string TitleText = "";

		public string Render()
		{
			return "<div class=\"SideTitle\">" + TitleText + "</div>";
		}
	}
}

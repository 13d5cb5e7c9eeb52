/*
 * Keeps the messages of a render in two lists, one of codes and one of parameters, which Add grows
 * together so that entry i of one belongs with entry i of the other. GetAll walks them in the
 * order they were added and writes each as a bold code, its fixed text, an optional parameter
 * after a colon, and a line break. A code added twice is kept and printed twice, while Exists only
 * tells whether it was added at all.
 */
namespace SyleTo.WebControls
{
	using System;
	using System.Collections;

	/// <summary>
	/// The messages collected while a menu renders, in the order they were added. GetAll gives
	/// the HTML lines that DrawMessages puts under the product line.
	/// </summary>
	public class MessageCollection
	{
		/// <summary>
		/// Both lists must always have the same length, since GetAll reads parameters[i] for every
		/// index of codes.
		/// </summary>
		ArrayList codes=new ArrayList();
		ArrayList parameters=new ArrayList();

		public int Count
		{get {return codes.Count;}
		}

		public void Add(string code)
		{
			// An empty parameter is how GetAll knows that there is none, so no colon is printed.
			Add(code, "");
		}

		public void Add(string code, string param)
		{
			codes.Add(code);
			parameters.Add(param);
		}

		public bool Exists(string code)
		{
			return codes.Contains(code);
		}

		public void ClearCollection()
		{
			codes.Clear();
			// Both lists are cleared so they stay aligned.
			parameters.Clear();
		}

		public string GetAll()
		{
			// An empty collection gives an empty string.
			string returnVal="";
			for (int i=0;i<codes.Count;i++)
			{
				string code=(string)codes[i];
				string param=(string)parameters[i];
				returnVal+="<b>" + code + "</b> " + GetText(code);
				// For example, Add("ER:0006", "Menu.xml") gives "<b>ER:0006</b> The structure file
				// can not be read: Menu.xml<br>".
				if (param!="") {returnVal+=": " + param;}
				returnVal+="<br>";
			}
			return returnVal;
		}

		private string GetText(string code)
		{
			switch (code)
			{
				case "INF:0001": return "The menu is drawn at run time only";
				case "ER:0001": return "The structure file is not valid XML";
				case "ER:0005": return "The CSS file can not be read";
				case "ER:0006": return "The structure file can not be read";
				case "ER:0007": return "The images folder does not exist";
				case "ER:0008": return "The arrow image can not be read";
				case "ER:0009": return "The bin folder of the control can not be found";
				case "ER:0010": return "The server side procedure can not be called";
				case "ER:1001": return "The default menu structure can not be loaded";
				case "ER:1002": return "The menu parser can not be loaded";
				case "ER:1003": return "The menu items can not be prepared";
				case "ER:1004": return "The control resources can not be loaded";
				case "ER:1005": return "The common script and styles can not be written";
				case "ER:1006": return "The menu styles can not be processed";
				case "ER:1007": return "The menu transform failed";
				case "ER:1008": return "The menu markup can not be built";
				case "ER:1014": return "The default styles can not be loaded";
			}
			// Any code not listed above gets this text.
			return "Unknown message";
		}
	}
}

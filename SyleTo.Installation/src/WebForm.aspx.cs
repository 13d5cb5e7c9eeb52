/*
 * Builds an ASP.NET page that shows demonstrations of a DHTML menu control. On load, one menu
 * object renders the horizontal main menu and then the vertical left menu into include
 * placeholders. It is then reset and reused for the example chosen by the MD query value, and the
 * result goes into the main content area. That content comes from HTML files under ./Includes,
 * named from MD and the language letter L, whose placeholders such as $Example$ are replaced with
 * the rendered menu markup. ReadFromTextFile supplies all file text, returning "" on any failure.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Design;
using System.IO;
using System.Reflection;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Xml;
using SyleTo.WebControls;

namespace SyleTo.Installation
{
	public class WebForm : System.Web.UI.Page
	{
		/// <summary>
		/// Placeholders that receive rendered HTML through their Text property: main menu, left
		/// menu and main content.
		/// </summary>
		protected SyleTo.WebControls.ASPNetInclude inc_MainMenu	;
		protected SyleTo.WebControls.ASPNetInclude inc_LeftMenu	;
		protected SyleTo.WebControls.ASPNetInclude inc_MainData	;
		protected SyleTo.WebControls.ASPNetDHTMLMenu myMenu		;

		private LeftMenu myLeftMenu = new LeftMenu();
		private Title mySideTitle = new Title();

		public SortedList Labels = new SortedList();

		/// <summary>
		/// Relative URLs. They are passed to the menu as URLs, and passed through MapPath when a
		/// file has to be read from disk.
		/// </summary>
		public string MenuStructuresFolder = "./MenuStructures/";
		private string StyleFilesFolder = "./Styles/";
		private string ImagesFolderURL = "./Images/";

		/// <summary>
		/// The next three fields are used only by the transitions example: the option list, the
		/// select-box HTML built from it, and the effect that follows the selected one.
		/// </summary>
		private XmlDocument TransEffects = new XmlDocument();
		private string TransEffectsListBox = "";
		private string NextTransEffect = "";
		/// <summary>
		/// Language letter used in include and structure file names, for example
		/// menu_exmpl_icons_E.htm.
		/// </summary>
		private string _L = "E";
		/// <summary>
		/// Text substituted for $Result$ in the server-side procedure example; ServerSideProcedure
		/// replaces it.
		/// </summary>
		private string myLabel = "Main text.";

		/// <summary>
		/// Attached to the page's Load event in InitializeComponent.
		/// </summary>
		void Page_Load(object sender, System.EventArgs e)
		{
			My_Page_Load();
		}
		
		/// <summary>
		/// The setter discards its value, so L always returns _L, which starts as "E".
		/// </summary>
		public string L
		{
			get
			{
				return _L;
			}
			set
			{
			}
		}

		/// <summary>
		/// Steps run in a fixed order: the main menu, then the left menu, then Reset, then one
		/// example. Each step changes the same myMenu object, so each later step starts from the
		/// settings the earlier ones left.
		/// </summary>
		private void My_Page_Load()
		{
			// Response.Redirect ends the request with a ThreadAbortException. Any other exception
			// goes on to the host, which shows its error page.
			try
			{
				myMenu = new ASPNetDHTMLMenu();
				myMenu.BasePage = this.Page;
				myMenu.ImagesFolderURL = this.ImagesFolderURL;

				string _Struct = "";
				XmlDocument StructureDocument = new XmlDocument();

				string[] Values;
				string strLM = "";
				string TranEffect = "Barn";
				string myTransEffect = "";

				// Only the first MD value is used, lowercased. With no MD, strLM stays "" and the
				// default branch runs.
				Values = Request.QueryString.GetValues("MD");
				if(Values != null) strLM = Values[0].ToLower();

				Values = Request.QueryString.GetValues("TE");

				if(Values != null)
				{
					// Maps the lowercased TE value to the exact member spelling, because
					// StringToEnum matches case-sensitively. For example, TE=GRADIENTWIPE becomes
					// "GradientWipe". Unknown values keep "Barn".
					myTransEffect = Values[0].ToLower();
					if(myTransEffect == "barn") TranEffect = "Barn";
					if(myTransEffect == "blinds") TranEffect = "Blinds";
					if(myTransEffect == "checkerboard") TranEffect = "Checkerboard";
					if(myTransEffect == "fade") TranEffect = "Fade";
					if(myTransEffect == "gradientwipe") TranEffect = "GradientWipe";
					if(myTransEffect == "inset") TranEffect = "Inset";
					if(myTransEffect == "iris") TranEffect = "Iris";
					if(myTransEffect == "pixelate") TranEffect = "Pixelate";
					if(myTransEffect == "radialwipe") TranEffect = "RadialWipe";
					if(myTransEffect == "randombars") TranEffect = "RandomBars";
					if(myTransEffect == "randomdissolve") TranEffect = "RandomDissolve";
					if(myTransEffect == "slide") TranEffect = "Slide";
					if(myTransEffect == "spiral") TranEffect = "Spiral";
					if(myTransEffect == "stretch") TranEffect = "Stretch";
					if(myTransEffect == "strips") TranEffect = "Strips";
					if(myTransEffect == "wheel") TranEffect = "Wheel";
					if(myTransEffect == "zigzag") TranEffect = "Zigzag";
				}

				myMenu.StructureFileURL = MenuStructuresFolder + "Main_e.xml";
				myMenu.CSSFileURL = StyleFilesFolder + "MainMenu.CSS";
				// The main menu always uses Spiral. TE affects only the transitions example.
				myMenu.TransitionEffect = ASPNetDHTMLMenu.TransitionEffectValues.Spiral;

				inc_MainMenu.Text = myMenu.Render();
                
				// The same object is reconfigured for the left menu: vertical, its own CSS and
				// arrow image, and a structure document loaded from disk.
				myMenu.Orientation = ASPNetDHTMLMenu.OrientationValues.Vertical;
				myMenu.CSSFileURL = StyleFilesFolder + "LeftMenu.CSS";
				myMenu.ArrowFileName = "Arr.gif";

				XmlDocument LeftMenuDocument = new XmlDocument();
				// If the file is missing, ReadFromTextFile returns "", LoadXml throws, and the
				// host shows its error page.
				LeftMenuDocument.LoadXml(ReadFromTextFile(HttpContext.Current.Request.MapPath(MenuStructuresFolder + "Menu_Main_e.xml")));
				myMenu.StructureXMLDocument = LeftMenuDocument;

				myLeftMenu.TitleText = "<b>" + "Main Menu" + "</b>";
				// LeftMenu renders the menu passed by reference under the bold title. The examples
				// HTML file is appended after it; a missing file adds nothing.
				inc_LeftMenu.Text += myLeftMenu.Render(ref myMenu) + "<br>";
				inc_LeftMenu.Text += ReadFromTextFile(HttpContext.Current.Request.MapPath(MenuStructuresFolder + "Menu_Examples_htm_e.htm"));

				// The examples reuse the object, so Reset runs first and ImagesFolderURL and ID
				// are then assigned again.
				myMenu.Reset();
				myMenu.ImagesFolderURL = this.ImagesFolderURL;
				myMenu.ID = "a9";

				switch(strLM)
				{
					case "contacts":
						// Both contacts pages share Contacts_e.htm and differ only in the
						// introduction file inserted at the <!--$Introduction$--> marker.
						inc_MainData.Text = ReadFromTextFile(HttpContext.Current.Request.MapPath("./Includes/Contacts_e.htm")).Replace("<!--$Introduction$-->", ReadFromTextFile(HttpContext.Current.Request.MapPath("./Includes/Contacts_Intr_e.htm")));
						break;
					case "menu_contacts":
						inc_MainData.Text = ReadFromTextFile(HttpContext.Current.Request.MapPath("./Includes/Contacts_e.htm")).Replace("<!--$Introduction$-->", ReadFromTextFile(HttpContext.Current.Request.MapPath("./Includes/Menu_Contacts_Intr_e.htm")));
						break;
					case "menu_exmpl_icons":
						myMenu.StructureFileURL = MenuStructuresFolder + "Std_Txt_Icn.xml";
						// Pattern shared by the example cases. MD=Menu_Exmpl_Icons reads
						// ./Includes/menu_exmpl_icons_E.htm and replaces $Example$ with the
						// rendered menu. A missing file yields "", leaving the main area empty.
						inc_MainData.Text = ReadFromTextFile(HttpContext.Current.Request.MapPath("./Includes/" + strLM + "_" + L + ".htm")).Replace("$Example$", myMenu.Render());
						break;
					case "menu_exmpl_bgimage":
						myMenu.StructureFileURL = MenuStructuresFolder + "Std_Txt_Short.xml";
						myMenu.ImagesFolderURL = "./Styles/ASPNetDHTMLMenu/Gray/Rock(T)/";
						myMenu.CSSFileURL = "./Styles/ASPNetDHTMLMenu/Gray/Rock(T)/CSSFile_Horizontal.CSS";
						myMenu.ArrowFileName = "Arrow.gif";
						myMenu.ArrowOverFileName = "ArrowOver.gif";
						inc_MainData.Text = ReadFromTextFile(HttpContext.Current.Request.MapPath("./Includes/" + strLM + "_" + L + ".htm")).Replace("$Example$", myMenu.Render());
						break;
					case "menu_exmpl_images":
						myMenu.StructureFileURL = MenuStructuresFolder + "Std_Img.xml";
						myMenu.CSSFileURL = StyleFilesFolder + "Images.CSS";
						inc_MainData.Text = ReadFromTextFile(HttpContext.Current.Request.MapPath("./Includes/" + strLM + "_" + L + ".htm")).Replace("$Example$", myMenu.Render());
						break;
					case "menu_exmpl_arrow":
						myMenu.ArrowFileName = "MyArrow.gif";
						myMenu.ArrowOverFileName = "MyArrowOver.gif";
						inc_MainData.Text = ReadFromTextFile(HttpContext.Current.Request.MapPath("./Includes/" + strLM + "_" + L + ".htm")).Replace("$Example$", myMenu.Render());
						break;
					case "menu_exmpl_transitions":
						// TranEffect always holds one of the mapped spellings, so this lookup
						// finds a member.
						myMenu.TransitionEffect = (ASPNetDHTMLMenu.TransitionEffectValues)StringToEnum(typeof(ASPNetDHTMLMenu.TransitionEffectValues), TranEffect);
						TransEffects.LoadXml("<TransEffects>" +
							"<option value=\"Barn\"/>" +
							"<option value=\"Blinds\"/>" +
							"<option value=\"Checkerboard\"/>" +
							"<option value=\"Fade\"/>" +
							"<option value=\"GradientWipe\"/>" +
							"<option value=\"Inset\"/>" +
							"<option value=\"Iris\"/>" +
							"<option value=\"Pixelate\"/>" +
							"<option value=\"RadialWipe\"/>" +
							"<option value=\"RandomBars\"/>" +
							"<option value=\"RandomDissolve\"/>" +
							"<option value=\"Slide\"/>" +
							"<option value=\"Spiral\"/>" +
							"<option value=\"Stretch\"/>" +
							"<option value=\"Strips\"/>" +
							"<option value=\"Wheel\"/>" +
							"<option value=\"Zigzag\"/>" +
							"</TransEffects>");
						XmlNodeList Nodes = TransEffects.DocumentElement.ChildNodes;
						// Changing the selection reloads the page with MD set to this example and
						// TE set to the chosen value.
						TransEffectsListBox = "<select name=Trans size=1 onChange=\"window.location='?LM=Menu_Examples&MD=Menu_Exmpl_Transitions&TE='+document.frmTransition.Trans[document.frmTransition.Trans.selectedIndex].value\">";
						for(int i = 0 ; i < Nodes.Count ; i++)
						{
							myTransEffect = Nodes.Item(i).Attributes.GetNamedItem("value").Value;
							TransEffectsListBox += "<option value=\"" + myTransEffect + "\"";
							if(myTransEffect.ToLower() == TranEffect.ToLower()) 
							{
								TransEffectsListBox += " selected";
								// The next effect wraps around. Zigzag, the last of the 17
								// options, is followed by Barn; Barn is followed by Blinds.
								if(Nodes.Count == i+1) NextTransEffect = Nodes.Item(0).Attributes.GetNamedItem("value").Value;
								else NextTransEffect = Nodes.Item(i+1).Attributes.GetNamedItem("value").Value;
							}

							TransEffectsListBox += ">" + myTransEffect + "</option>";
						}
						TransEffectsListBox += "</select>";

						// $TrEf$, $Select$ and $Next$ get the current effect, the select box and
						// the next effect, which the include can use to step through all effects.
						inc_MainData.Text = ReadFromTextFile(HttpContext.Current.Request.MapPath("./Includes/" + strLM + "_" + L + ".htm")).Replace("$Example$", myMenu.Render()).Replace("$TrEf$", TranEffect).Replace("$Select$", TransEffectsListBox).Replace("$Next$", NextTransEffect);
						break;
					case "menu_exmpl_shadow":
						myMenu.ShadowColor = ColorTranslator.FromHtml("#C0C0C0");
						myMenu.ShadowDepth = 4;
						myMenu.ImagesFolderURL = "./Styles/ASPNetDHTMLMenu/Gray/Gray/";
						myMenu.CSSFileURL = "./Styles/ASPNetDHTMLMenu/Gray/Gray/CSSFile_Horizontal.CSS";
						myMenu.ArrowFileName = "Arrow.gif";
						myMenu.ArrowOverFileName = "ArrowOver.gif";
						inc_MainData.Text = ReadFromTextFile(HttpContext.Current.Request.MapPath("./Includes/" + strLM + "_" + L + ".htm")).Replace("$Example$", myMenu.Render());
						break;
					case "menu_exmpl_overlaying":
						inc_MainData.Text = ReadFromTextFile(HttpContext.Current.Request.MapPath("./Includes/" + strLM + "_" + L + ".htm")).Replace("$Example$", myMenu.Render());
						break;
					case "menu_exmpl_clientsideproc":
						myMenu.ClientSideProcedureName = "ClientSideProcedure";
						myMenu.StructureFileURL = MenuStructuresFolder + "Menu_ClientSideProc_" + L + ".xml";
						inc_MainData.Text = ReadFromTextFile(HttpContext.Current.Request.MapPath("./Includes/" + strLM + "_" + L + ".htm")).Replace("$Example$", myMenu.Render());
						break;
					case "menu_exmpl_serversideproc":
						myMenu.ServerSideProcedureName = "ServerSideProcedure";
						myMenu.StructureFileURL = MenuStructuresFolder + "Menu_ServerSideProc_" + L + ".xml";
						// The chained Replace reads myLabel only after myMenu.Render() has
						// returned, so a label set during rendering is the one shown.
						inc_MainData.Text = ReadFromTextFile(HttpContext.Current.Request.MapPath("./Includes/" + strLM + "_" + L + ".htm")).Replace("$Example$", myMenu.Render()).Replace("$Result$", myLabel);
						break;
					case "menu_exmpl_structurexmldocument":
						// An inline structure replaces a structure file: three top-level items,
						// with children nested two levels under Item 2.
						_Struct += "<menu>" +
							"<item title=\"Item 1\"/>" +
							"<item title=\"Item 2\">" +
							"<item title=\"Item 2_1\"/>" +
							"<item title=\"Item 2_2\">" +
							"<item title=\"Item 2_2_1\"/>" +
							"<item title=\"Item 2_2_2\"/>" +
							"</item>" +
							"</item>" +
							"<item title=\"Item 3\"/>" +
							"</menu>";

						StructureDocument.LoadXml(_Struct);

						myMenu.StructureXMLDocument = StructureDocument;
						
						inc_MainData.Text = ReadFromTextFile(HttpContext.Current.Request.MapPath("./Includes/" + strLM + "_" + L + ".htm")).Replace("$Example$", myMenu.Render());

						break;
					case "menu_exmpl_horizontal":
						inc_MainData.Text = ReadFromTextFile(HttpContext.Current.Request.MapPath("./Includes/" + strLM + "_" + L + ".htm")).Replace("$Example$", myMenu.Render());
						break;
					case "menu_exmpl_vertical_left":
						myMenu.Orientation = ASPNetDHTMLMenu.OrientationValues.Vertical;
						inc_MainData.Text = ReadFromTextFile(HttpContext.Current.Request.MapPath("./Includes/" + strLM + "_" + L + ".htm")).Replace("$Example$", myMenu.Render());
						break;
					case "menu_exmpl_vertical_right":
						myMenu.Orientation = ASPNetDHTMLMenu.OrientationValues.Vertical;
						myMenu.ExpandDirection = ASPNetDHTMLMenu.ExpandDirectionValues.RightToLeft;
						inc_MainData.Text = ReadFromTextFile(HttpContext.Current.Request.MapPath("./Includes/" + strLM + "_" + L + ".htm")).Replace("$Example$", myMenu.Render());
						break;
					case "menu_exmpl_absolute":
						// Positioned absolutely, 100 from the left and 10 from the top, and shown
						// vertically.
						myMenu.Position = ASPNetDHTMLMenu.PositionValues.Absolute;
						myMenu.Left = 100;
						myMenu.Top = 10;
						myMenu.Orientation = ASPNetDHTMLMenu.OrientationValues.Vertical;
						inc_MainData.Text = ReadFromTextFile(HttpContext.Current.Request.MapPath("./Includes/" + strLM + "_" + L + ".htm")).Replace("$Example$", myMenu.Render());
						break;

					default:
						// These three MD values send the browser to an external site, carrying the
						// whole query string along.
						if(strLM=="menu_styleslibrary" || strLM=="menu_purchase" || strLM=="menu_downloads")
							Response.Redirect("http://www.menu-vendor.example?" + Request.QueryString.ToString());
						// Any other MD value, including none, tries ./Includes/<md>_E.htm when
						// IsIncludeName accepts it. If the area is still empty afterwards, the
						// overview include is added.
						if(IsIncludeName(strLM)) inc_MainData.AddTextFromURL("./Includes/" + strLM + "_" + L + ".htm");
						if(inc_MainData.Text == "") inc_MainData.AddTextFromURL("./Includes/Menu_Overview_" + L + ".htm");
						break;
				}
			}
			catch(System.Threading.ThreadAbortException)
			{
			}
		}

		/// <summary>
		/// Reads only the third key of the collection (index 2) and its first value, both
		/// lowercased; fewer than three keys leaves myLabel unchanged. For example, a third pair
		/// SetColor=Blue gives the blue label, and NewText=GetTime gives the current time. Key
		/// names other than newtext and setcolor change nothing.
		/// </summary>
		public void ServerSideProcedure(System.Collections.Specialized.NameValueCollection QueryString)
		{
			string[] QS_Keys = QueryString.AllKeys;
			if(QS_Keys.Length < 3) return;
			string nv_Name = QS_Keys[2].ToLower();
			string nv_Value = QueryString.GetValues(QS_Keys[2])[0].ToLower();

			switch(nv_Name)
			{
				case "newtext":
					switch(nv_Value)
					{
						case "getdate":
							myLabel = "The current date is: " + System.DateTime.Now.ToShortDateString();
							break;
						case "gettime":
							myLabel = "The current time is: " + System.DateTime.Now.ToShortTimeString();
							break;
						default:
							myLabel = "Main text";
							break;
					}
					break;
				case "setcolor":
					switch(nv_Value)
					{
						case "red":
							myLabel = "<font color=Red>Main text.</font>";
							break;
						case "blue":
							myLabel = "<font color=Blue>Main text.</font>";
							break;
						case "green":
							myLabel = "<font color=Green>Main text.</font>";
							break;
						default:
							myLabel = "Main text.";
							break;
					}
					break;
			}
		}

		private bool IsIncludeName(string Name)
		{
			// Accepts a name only if it has no slash, backslash, colon, ?, #, % or "..", so the
			// include path built from it names a file directly inside ./Includes. An empty name
			// passes.
			return Name.IndexOfAny(new char[] {'/', '\\', ':', '?', '#', '%'}) < 0 && Name.IndexOf("..") < 0;
		}

		/// <summary>
		/// Looks up an enum member by exact, case-sensitive name. An unknown name throws, and the
		/// host then shows its error page.
		/// </summary>
		private object StringToEnum(Type t, string Value)
		{
			// For an enum type, GetFields returns its members, which are static, so each is read
			// with a null target. It also returns the instance field value__.
			foreach (FieldInfo enumInfo in t.GetFields())
			{
				if (enumInfo.Name == Value)
				{
					return enumInfo.GetValue(null);
				}
			}
			throw new Exception(string.Format("Can't convert {0} to {1}", Value, t.ToString()));
		}

		/// <summary>
		/// Like StringToEnum, but it ignores case: "zigzag" matches Zigzag. On a match it sets the
		/// menu's effect and returns freshly rendered markup. With no match it returns "" and
		/// leaves the menu unchanged.
		/// </summary>
		private string TransitionEffect(Type t, string Value)
		{
			foreach (FieldInfo myField in t.GetFields())
			{
				if (myField.Name.ToLower() == Value.ToLower())
				{
					myMenu.TransitionEffect = (ASPNetDHTMLMenu.TransitionEffectValues)myField.GetValue(null);
					return myMenu.Render();
				}
			}
			return "";
		}

		public string ReadFromTextFile(string FileWithPath)
		{
			string _Return = "";

			try
			{
				// Opened read-only with FileShare.Read, so other readers can open the file at the
				// same time. Any exception from opening or reading leaves _Return as "".
				FileStream fin = new FileStream(FileWithPath, FileMode.Open, FileAccess.Read, FileShare.Read);
				StreamReader Readin = new StreamReader(fin);
				_Return = Readin.ReadToEnd();
				Readin.Close();
				fin.Close();
			}
			catch
			{
			}

			return _Return;
		}

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			// InitializeComponent runs first and attaches Page_Load, so the handler is in place
			// before the Load event fires.
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}

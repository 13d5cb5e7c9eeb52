/*
 * Renders a navigation menu as HTML by turning an XML item tree into markup with an embedded XSL
 * stylesheet, and writes inline CSS and JavaScript alongside it. Both Render overloads go through
 * GetOutput, which loads the stylesheet from the bin folder, numbers the items and fills inherited
 * size attributes, then builds the page-wide block, the menu CSS, the layout CSS, a settings
 * script and the transformed markup, in that order. Every step records failures as codes in
 * myMessagesHeap instead of throwing. If any code is present at the end, a message box replaces
 * the menu markup. MenuID prefixes every CSS class and script name, so several menus can share one
 * page.
 */
namespace SyleTo.WebControls
{
	using System;
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.ComponentModel;
	using System.IO;
	using System.Xml;
	using System.Xml.Xsl;
	using System.Xml.XPath;
	using System.Net;
	using System.Drawing;

	[ToolboxData("<{0}:ASPNetDHTMLMenu runat=server></{0}:ASPNetDHTMLMenu>")]
	[DefaultPropertyAttribute("StructureFileURL")]
	public class ASPNetDHTMLMenu : WebControl
	{
		public enum ExpandDirectionValues
		{
			LeftToRight,
			RightToLeft
		}
		public enum OrientationValues
		{
			Horizontal,
			Vertical
		}
		public enum PositionValues
		{
			Absolute,
			Static
		}
		public enum TransitionEffectValues
		{
			None,
			Barn,
			Blinds,
			Checkerboard,
			Fade,
			GradientWipe,
			Inset,
			Iris,
			Pixelate,
			RadialWipe,
			RandomBars,
			RandomDissolve,
			Slide,
			Spiral,
			Stretch,
			Strips,
			Wheel,
			Zigzag
		}
		
		/// <summary>
		/// Category names that group the public properties in a designer property grid.
		/// </summary>
		const string SettingsBehavior = "ASP.NET DHTML Menu (Behavior)"; 
		const string SettingsData = "ASP.NET DHTML Menu (Data)"; 
		const string SettingsDisposition = "ASP.NET DHTML Menu (Disposition)"; 
		const string SettingsEffects = "ASP.NET DHTML Menu (Effects)"; 
		/// <summary>
		/// Timeout in milliseconds for each WebRequest made by ReadText, ResourceExists and
		/// ReadArrowSize.
		/// </summary>
		const int URLOperationsTimeout = 2000;
		/// <summary>
		/// Per-request counter used by SetMenuID when the control has no ID; its value is read from
		/// and written back to HttpContext.Items.
		/// </summary>
		uint MenuIDidx = 0;
		/// <summary>
		/// Prefix set by SetMenuID at each render and put in front of every generated CSS class and
		/// JavaScript name.
		/// </summary>
		string MenuID = ""; 
		/// <summary>
		/// First of three submenu slots filled by TrackSubmenu with item ids; DebugModeTitle and
		/// ReflectionVector back the second and third slots.
		/// </summary>
		string MenuIDPrefix = ""; 
		/// <summary>
		/// Folder found by FindBinPath; CharEncoder reads the parser stylesheet from it.
		/// </summary>
		string _BinPath="";
		/// <summary>
		/// Embedded stylesheet text that GetOutput puts in place of "$MainTemplate$" in the parser
		/// stylesheet.
		/// </summary>
		string MenuDataParserMainTemplate = ""; 
		string _DebugModeTitle = "";
		string _ReflectionVector="";
		Resource myResource ;
		XmlDocument _XmlMenuData;
		XmlDocument _MenuDataParser;
		MessageCollection myMessagesHeap;
		CharEncoder myCharEncoder;
		const string _JSFile = "JSFile.js";
		const string _CommonCSSFileName = "StyleCommon.CSS";
		const string _DefaultCSSFileName = "StyleDefault.CSS";

		/// <summary>
		/// Sizes recorded per nesting level, keyed by level number, so that InheritAttribute can
		/// copy the nearest recorded value to items and separators that lack one.
		/// </summary>
		System.Collections.SortedList iconWidthColl = null;
		System.Collections.SortedList iconHeightColl = null;
		System.Collections.SortedList imageWidthColl = null;
		System.Collections.SortedList imageHeightColl = null;
		System.Collections.SortedList imageSepWidthColl = null;
		System.Collections.SortedList imageSepHeightColl = null;

		/// <summary>
		/// Its backing field is also the second submenu slot, so ResetSubmenus clears a value set
		/// here at the start of each render and TrackSubmenu may overwrite it.
		/// </summary>
		public string DebugModeTitle 
		{get {return _DebugModeTitle;}
		 set {_DebugModeTitle = value;}
		}
		/// <summary>
		/// Its backing field is the third submenu slot; once it holds a value, TrackSubmenu records
		/// nothing more for the render.
		/// </summary>
		public string ReflectionVector 
		{get {return _ReflectionVector;}
		 set {_ReflectionVector = value;}
		}
		
		/// <summary>
		/// The value goes to the client script as "ed": 1 for LeftToRight and 2 for RightToLeft.
		/// </summary>
		ExpandDirectionValues _ExpandDirection = ExpandDirectionValues.LeftToRight;
		[CategoryAttribute(SettingsBehavior), 
		DescriptionAttribute ("Expand Direction.")]
		public ExpandDirectionValues ExpandDirection
		{get {return _ExpandDirection;}
		 set {_ExpandDirection = value;}
		}
		
		string _ArrowFileName="";
		[CategoryAttribute(SettingsBehavior), 
		DescriptionAttribute ("File Name For The Sub Menu Arrow Image.\r\nExample:\r\nArr.gif")]
		public string ArrowFileName
		{ get {return _ArrowFileName;}
		  set {_ArrowFileName = value.Trim();}
		}

		string _ArrowOverFileName="";
		[CategoryAttribute(SettingsBehavior), 
		DescriptionAttribute ("File Name For The Sub Menu Arrow Over Image.\r\nExample:\r\nArr_w.gif")]
		public string ArrowOverFileName
		{ get {return _ArrowOverFileName;}
		  set {_ArrowOverFileName = value.Trim();}
		}
		
		/// <summary>
		/// Set by ReadArrowSize from the arrow image and written into the img tag that
		/// TransformMenu builds; they are zero when no arrow file is named.
		/// </summary>
		byte _ArrowWidth=0;
		byte _ArrowHeight=0;

		string _ServerSideProcedureName="";
		[CategoryAttribute(SettingsBehavior), 
		DescriptionAttribute ("Server Side Procedure Name. The Procedure Starts Before The Menu is Displayed.")]
		public string ServerSideProcedureName
		{ get {return _ServerSideProcedureName;}
		  set {_ServerSideProcedureName = value;}
		}
		

		string _ClientSideProcedureName="";
		[CategoryAttribute(SettingsBehavior), 
		DescriptionAttribute ("Client Side Procedure Name.")]
		public string ClientSideProcedureName
		{ get {return _ClientSideProcedureName;}
		  set {_ClientSideProcedureName = value.Trim();}
		}

		string _StructureFileURL="";
		[CategoryAttribute(SettingsData),
		DescriptionAttribute ("Structure File URL.\r\nExample:\r\n" +
								"http://localhost/ASPNetDHTMLMenu/StructureFiles/StructureFile.xml\r\n" + 
								"or relative URL:\r\n" +
								"\"StructureFiles/StructureFile.xml\" or \"./StructureFiles/StructureFile.xml\""
			),
		EditorAttribute(typeof(System.Web.UI.Design.XmlUrlEditor),typeof(System.Drawing.Design.UITypeEditor) )]
		public string StructureFileURL
		{get {return _StructureFileURL;}
		  set {_StructureFileURL = value.Trim();}
		}
		

		/// <summary>
		/// When set, LoadMenuData uses this document object itself, so numbering, inherited
		/// attributes and the extra elements added by TransformMenu change the caller's document.
		/// </summary>
		XmlDocument _StructureXMLDocument=null;
		[DescriptionAttribute ("Structure XML Document.")]
		public XmlDocument StructureXMLDocument
		{get {return _StructureXMLDocument;}
		 set {_StructureXMLDocument = value;}
		}
		

		string _ImagesFolderURL="";
		[CategoryAttribute(SettingsData),
		DescriptionAttribute ("Images Folder URL.\r\nExample:\r\n" +
								"http://localhost/ASPNetDHTMLMenu/images/\r\n" +
								"or relative URL:\r\n" +
								"\"images/\" or \"./images/\""
			),
		EditorAttribute(typeof(System.Web.UI.Design.XmlUrlEditor),typeof(System.Drawing.Design.UITypeEditor) )]
		public string ImagesFolderURL
		{get {return _ImagesFolderURL;}
		 set {_ImagesFolderURL = value.Trim();
				// A trailing slash is added only when one is missing. "images" becomes "images/",
				// "images/" is unchanged, and an empty value stays empty because both sides of the
				// comparison are -1.
				if (_ImagesFolderURL.LastIndexOf("/") != _ImagesFolderURL.Length - 1)
				  {_ImagesFolderURL+="/";}
			 }
		}
		

		string _CSSFileURL="";
		[DescriptionAttribute ("CSS File URL.\r\nExample:\r\n" +
								"http://localhost/ASPNetDHTMLMenu/Styles/Classic.css\r\n" +
								"or relative URL:\r\n" +
								"\"Styles/Classic.css\" or \"./Styles/Classic.css\""
			),
		CategoryAttribute(SettingsData),
		EditorAttribute(typeof(System.Web.UI.Design.XmlUrlEditor),typeof(System.Drawing.Design.UITypeEditor) )]
		public string CSSFileURL
		{get {return _CSSFileURL;}
		 set {_CSSFileURL = value.Trim();}
		}

		string _LicenseFileName="Menu_Lic.xml";
		[DescriptionAttribute ("License File Name.\r\nExample:\r\n" +
								"Menu_Lic.xml"
			),
		CategoryAttribute(SettingsData)]
		public string LicenseFileName
		{get {return _LicenseFileName;}
		 set {_LicenseFileName = value;}
		}

		Page _BasePage=null;
		/// <summary>
		/// Falls back to the control's own Page on first read unless a page was assigned.
		/// </summary>
		public Page BasePage
		{get {if (_BasePage==null)
					{_BasePage=this.Page;}
				return _BasePage;
			}
		 set {_BasePage = value;}
		}

		OrientationValues _Orientation = OrientationValues.Horizontal;
		[CategoryAttribute(SettingsDisposition), 
		DescriptionAttribute ("Menu Orientation.")]
		public OrientationValues Orientation
		{get {return _Orientation;}
		 set {_Orientation = value;}
		}
		
		PositionValues _Position = PositionValues.Static;
		[CategoryAttribute(SettingsDisposition), 
		DescriptionAttribute ("Menu Position.")]
		public PositionValues Position
		{get {return _Position;}
		 set {_Position = value;}
		}
		
		int _Left = 0;
		[CategoryAttribute(SettingsDisposition), 
		DescriptionAttribute ("Left Coordinate For The Absolute Position.")]
		public int Left
		{get {return _Left;}
		 set {_Left = value;}
		}
		
		int _Top = 0;
		[CategoryAttribute(SettingsDisposition), 
		DescriptionAttribute ("Top Coordinate For The Absolute Position.")]
		public int Top
		{get {return _Top;}
		 set {_Top = value;}
		}
		
		TransitionEffectValues _TransitionEffect = TransitionEffectValues.None;		
		[CategoryAttribute(SettingsEffects), 
		DescriptionAttribute ("Transition Effect For IE.")]
		public TransitionEffectValues TransitionEffect
		{get {return _TransitionEffect;}
		 set {_TransitionEffect = value;}
		}
		
		Color _ShadowColor = Color.Empty;		
		[CategoryAttribute(SettingsEffects), 
		DescriptionAttribute ("Shadow Color.")]
		public Color ShadowColor
		{get {return _ShadowColor;}
		 set {_ShadowColor=value;
			  // Color.Empty stays empty, so that no shadow is drawn.
			  if (_ShadowColor.IsEmpty) {return;}
			  try{
					// Round-trips through a Win32 colour to drop alpha and named-colour identity.
					// Failures keep the assigned value.
					int tmp=System.Drawing.ColorTranslator.ToWin32(_ShadowColor);
					_ShadowColor=System.Drawing.ColorTranslator.FromWin32(tmp);
				 }
			  catch
				 {}
			 }
		}

		/// <summary>
		/// Used as the Shadow filter strength in GetSettingsScript; no shadow is emitted while it
		/// is zero.
		/// </summary>
		byte _ShadowDepth = 0;
		[CategoryAttribute(SettingsEffects), 
		DescriptionAttribute ("Shadow Depth (0-20).")]
		public byte ShadowDepth
		{get {return _ShadowDepth;}
		 set {try{_ShadowDepth=value;}catch{}
			  // Values above 20 are clamped, so setting 50 stores 20.
			  if (_ShadowDepth>20) {_ShadowDepth=20;}
			 }
		}
		

		/// <summary>
		/// Loads the embedded main template. A failure records ER:1004, which GetOutput checks
		/// before it clears the other messages, so the constructor's failure is reported on every
		/// render.
		/// </summary>
		public ASPNetDHTMLMenu():base()
		{
			try
			{
				myResource=new Resource();
				myResource.DefaultNamespace = "SyleTo.WebControls";
				myMessagesHeap=new MessageCollection();
				myCharEncoder=new CharEncoder();
				myCharEncoder.Resource=myResource;
				myResource.ResourceName="MenuDataParserMainTemplate.xsl";
				MenuDataParserMainTemplate=myResource.GetTxtResource();
			}
			catch
				{myMessagesHeap.Add("ER:1004");}
			// After a failure the XML documents are not created; GetOutput returns before anything
			// uses them.
			if (myMessagesHeap.Count>0) {return;}

			_XmlMenuData=new XmlDocument();
			// With a null resolver, external DTDs and entities in loaded menu XML are not fetched.
			_XmlMenuData.XmlResolver=null;
			_MenuDataParser=new XmlDocument();
		}


		/// <summary>
		/// Restores the property defaults through the setters, so trimming and slash handling run
		/// as they do for any assignment. LicenseFileName and BasePage are left as they are.
		/// </summary>
		public void  Reset()
		{
		ExpandDirection = ExpandDirectionValues.LeftToRight; 
		ArrowFileName = ""; 
		ArrowOverFileName = ""; 
		_ArrowWidth = 0; 
		_ArrowHeight = 0;
		ServerSideProcedureName = "";
		ClientSideProcedureName = "";
		StructureFileURL = "";
		StructureXMLDocument = null;
		ImagesFolderURL = "";
		CSSFileURL = "";
		Orientation = OrientationValues.Horizontal;
		Position = PositionValues.Static;
		Left = 0; 
		Top = 0;
		TransitionEffect = TransitionEffectValues.None;
		ShadowColor = Color.Empty;
		ShadowDepth = 0; 
		}		

		/// <summary>
		/// Writes the complete HTML, or the message box, to the page output.
		/// </summary>
		protected override void Render(HtmlTextWriter output) 
		{
			output.Write(GetOutput());
		}


		/// <summary>
		/// Returns the same HTML as the control render, for callers that place the string
		/// themselves.
		/// </summary>
		public string Render()
		{
			return GetOutput();
		}

		
		/// <summary>
		/// Builds the complete control HTML. Messages left from an earlier render are cleared,
		/// except when the constructor failed. Design mode shows only an information box.
		/// </summary>
		private string GetOutput()
		{
			string returnVal = "";
			if (myMessagesHeap.Exists("ER:1004")) {return DrawMessages();}
			myMessagesHeap.ClearCollection();

			if (IsDesignMode()) 
				{myMessagesHeap.Add("INF:0001");
				 return DrawMessages();
				}

			// The bin folder must be known before CharEncoder can read the parser stylesheet from
			// disk.
			FindBinPath();
			if (myMessagesHeap.Count>0) {return DrawMessages();}

			try
			{
				myCharEncoder.ResourceFileDir=_BinPath;
				// CharEncoder is given two stylesheet names and the license file name. The
				// stylesheet it returns gets the embedded main template spliced in and becomes the
				// parser used by every TransformMenu call.
				_MenuDataParser.LoadXml(
						myCharEncoder.GetTxtResource(
								"MenuDataParser.xsl", 
								"MenuDataParserTrial.xsl", 
								LicenseFileName
						 ).Replace("$MainTemplate$", MenuDataParserMainTemplate));
			}
			catch
				{myMessagesHeap.Add("ER:1002");
				 return DrawMessages();
				}
			
			if (myMessagesHeap.Count<=0)
			{
			// Slots must be empty before ProcessNodes fills them, and MenuID must be set before
			// any CSS class or script name is written.
			ResetSubmenus();
			SetMenuID();

			// The page-wide block is emitted only by the first menu on a page; see GetCommonBlock.
			try {returnVal+=GetCommonBlock();}
			catch{myMessagesHeap.Add("ER:1005");}
			if ((ImagesFolderURL!="") && (ResourceExists(ImagesFolderURL)==false))
					{myMessagesHeap.Add("ER:0007", ImagesFolderURL);}
			returnVal+=GetMenuStyle();
			
			// When ArrowFileName is given, its image sets the arrow size and the hover image is
			// only checked for existence. When only the hover image is given, its size is used.
			if (ArrowFileName!="")
				{
					try {ReadArrowSize(ImagesFolderURL+ArrowFileName);}
					catch {myMessagesHeap.Add("ER:0008", ImagesFolderURL+ArrowFileName);}
					if (ArrowOverFileName!="")
						{
							if (ResourceExists(ImagesFolderURL+ArrowOverFileName)==false)
								{myMessagesHeap.Add("ER:0008", ImagesFolderURL+ArrowOverFileName);}
						}
				}
			else
				{
					if (ArrowOverFileName!="")
						{
							try {ReadArrowSize(ImagesFolderURL+ArrowOverFileName);}
							catch {myMessagesHeap.Add("ER:0008", ImagesFolderURL+ArrowOverFileName);}
						}
				}
				// Without any arrow file the size stays zero, so a size read in an earlier render
				// of this instance is not carried over.
				if ((ArrowFileName=="")&&(ArrowOverFileName=="")&& (!IsDesignMode()))
					{
						_ArrowWidth=0;
						_ArrowHeight=0;
					}
		
						
			returnVal+=GetLayoutStyle();
			// Markup is built here, but whether it is used is decided only after the server-side
			// procedure has run.
			string s=GetMenuMarkup();

			// The public page method with this name is called through reflection with the request
			// QueryString as its only argument. Any exception, including a missing method, records
			// ER:0010.
			if ((ServerSideProcedureName!="")&&(BasePage!=null))
				{object[] myParam=new object[1];
				 myParam[0]=BasePage.Request.QueryString;
				 try {InvokeMethod(BasePage, ServerSideProcedureName, myParam);}
				 catch {myMessagesHeap.Add("ER:0010", ServerSideProcedureName);}
				}
			
			// Any message replaces only the menu markup; the style blocks already appended to
			// returnVal stay in the output.
			if (myMessagesHeap.Count>0)
				{returnVal+=DrawMessages();}
			else
				{returnVal+=s;}
				
			}
			return returnVal;
		}

		/// <summary>
		/// Emits the client script, the common CSS and ten iframes (ids dm_2f to dm_11f) once per
		/// page. A client script block registered under a fixed key marks that this has been done;
		/// the registered text is only an HTML comment, and the real script is written inline here.
		/// </summary>
		private string GetCommonBlock()
		{
			string returnVal="";
			string key="REG_KEY";			
			string scriptValue="<!--REG_SCRIPT-->";
			bool isRegistered=false;
				
			// When no page is available the call throws and is ignored, so the block is written as
			// if it were the first menu.
			try {isRegistered=BasePage.IsClientScriptBlockRegistered(key); }
			catch {}
			if (!isRegistered)
				{returnVal+=GetClientScript();
				 returnVal+=GetCommonStyle();

					for (int i=2;i<12;i++)
						{returnVal+="<iframe class=dmIfr id=dm_" + i + "f scrolling=no frameborder=0></iframe>";}
				
				try {BasePage.RegisterClientScriptBlock(key, scriptValue);}
				catch {}
					
				// The notice comment goes in front of the script and styles.
				returnVal=GetNotice()+returnVal;
				}
			return returnVal;
		}
		

		/// <summary>
		/// Reads the menu CSS from CSSFileURL, or from the embedded default sheet when none is set.
		/// Comments, blank lines and tabs are then stripped, class selectors are given the MenuID
		/// prefix, and the result is wrapped in a style tag.
		/// </summary>
		private string GetMenuStyle()
		{
			string returnVal="";
			if (CSSFileURL!="")
				{
				try {returnVal=ReadText(CSSFileURL);}
				catch{myMessagesHeap.Add("ER:0005", CSSFileURL);return returnVal;}
				}
			else
				{try {myResource.ResourceName=_DefaultCSSFileName;
					  returnVal=myResource.GetTxtResource();
					 }
				catch{myMessagesHeap.Add("ER:1014");return returnVal;}
				}
			try
			{
				CleanStyle(ref returnVal);
				PrefixStyleClasses(ref returnVal);
				WrapInStyleTag(ref returnVal);
			}
			catch {myMessagesHeap.Add("ER:1006");}
			return returnVal;
		}

		
		/// <summary>
		/// Reads the embedded common CSS unchanged; selectors are not prefixed here.
		/// </summary>
		private string GetCommonStyle()
		{
			string returnVal="";
			myResource.ResourceName=_CommonCSSFileName;
			returnVal+=myResource.GetTxtResource();
			WrapInStyleTag(ref returnVal);
			return returnVal;
		}


		/// <summary>
		/// Builds two classes per menu. Example: MenuID "a1", Position Absolute, Left 10 and Top 5
		/// give ".a1MainDiv" with POSITION:Absolute, LEFT:10px and TOP:5px. ".a1SubDiv" is hidden
		/// and absolutely placed at 1px, 1px.
		/// </summary>
		private string GetLayoutStyle()
		{
				string returnVal;
				returnVal="." + MenuID + "MainDiv{\r\n"
							+ "Z-INDEX:1;\r\n"
							+ "height:auto;\r\n"
							+ "width:auto;\r\n"
							+ "POSITION:" + Position + ";\r\n"
							+ "LEFT:" + Left + "px;\r\n"
							+ "TOP:" + Top + "px;\r\n"
						 + "border:outset 0px;"
							+ "\r\n}\r\n"
						 + "." + MenuID + "SubDiv{\r\n"
							+ "Z-INDEX:1;\r\n"
							+ "height:auto;\r\n"
							+ "visibility:hidden;\r\n"
							+ "POSITION:absolute;\r\n"
							+ "LEFT:1px;\r\n"
							+ "TOP:1px;\r\n"
							+ "}";
				WrapInStyleTag(ref returnVal);
			return returnVal;
		}

		/// <summary>
		/// Removes comments, collapses blank lines and leading spaces, and prefixes every class
		/// selector that starts a line or the text with MenuID. Example: ".item" with MenuID "a1"
		/// becomes ".a1item". Selectors not at the start of a line are left alone.
		/// </summary>
		private void PrefixStyleClasses(ref string style)
		{
			string pattern;
			string s = style;
			pattern = @"(/\*)([^/]|([^\*]/))*\*/";
			s = System.Text.RegularExpressions.Regex.Replace(s, pattern, "");
			pattern = @"\r[\s]*\n";
			s = System.Text.RegularExpressions.Regex.Replace(s, pattern, "\r\n");
			pattern = @"\t";
			s = System.Text.RegularExpressions.Regex.Replace(s, pattern, " ");
			// Leading spaces after each line break are removed so that indented selectors also
			// start a line and match the prefix pattern below.
			pattern = @"(\r\n[ ]*)";
			s = System.Text.RegularExpressions.Regex.Replace(s, pattern, "\r\n");
			
			pattern = @"(?<=^|\r\n)\.";
			s = System.Text.RegularExpressions.Regex.Replace(s, pattern, "."+MenuID);
			style = s;
		}
		
		private void CleanStyle(ref string style)
		{
			string pattern;
			string s = style;
			pattern = @"(/\*)([^/]|([^\*]/))*\*/";
			s = System.Text.RegularExpressions.Regex.Replace(s, pattern, "");
			pattern = @"\r[\s]*\n";
			s = System.Text.RegularExpressions.Regex.Replace(s, pattern, "\r\n");
			pattern = @"\t";
			s = System.Text.RegularExpressions.Regex.Replace(s, pattern, "");
			style = s;
		}

		private void WrapInStyleTag(ref string String)
		{
			string openTag="\r\n<style>\r\n";
			string closeTag="\r\n</style>\r\n";
			String=openTag + String + closeTag;
		}

		/// <summary>
		/// Reads the embedded client script resource and wraps it in a script tag.
		/// </summary>
		private string GetClientScript()
		{
			string returnVal="";
			myResource.ResourceName=_JSFile;
			returnVal+=myResource.GetTxtResource();
			WrapInScriptTag(ref returnVal);
			return returnVal;
		}


		private void WrapInScriptTag(ref string String)
		{
			string openTag="\r\n<script type=\"text/javascript\">\r\n";
			string closeTag="\r\n</script>\r\n";
			String=openTag + String + closeTag;
		}

		/// <summary>
		/// Writes a JavaScript constructor and one instance named from MenuID; with MenuID "a1" the
		/// output starts "var a1L = new a1LCn()". Properties set on it are o (1 horizontal, 2
		/// vertical), ed, s (CSS URL), a and ao (arrows), tr (filters) and csp.
		/// </summary>
		private string GetSettingsScript()
		{
			string returnVal="";
			string returnValTr="";
		
			returnVal+="var " + MenuID + "L = new " + MenuID + "LCn()\r\n";
			returnVal=returnVal+"function " + MenuID + "LCn()\r\n";
			returnVal+="{\r\n";

			switch (Orientation)
					{
					 case OrientationValues.Horizontal:
							 returnVal=returnVal+"this." + MenuID + "o=1;\r\n";break;
					 case OrientationValues.Vertical:
							 returnVal=returnVal+"this." + MenuID + "o=2;\r\n";break;
					}

			switch (ExpandDirection)
					{
					 case ExpandDirectionValues.LeftToRight:
							 returnVal=returnVal+"this." + MenuID + "ed=1;\r\n";break;
					 case ExpandDirectionValues.RightToLeft:
							 returnVal=returnVal+"this." + MenuID + "ed=2;\r\n";break;
					}

			// Values are inserted between single quotes as they stand.
			returnVal=returnVal+"this." + MenuID + "s='" + CSSFileURL + "';\r\n";

			// Without arrow images, text "&gt;" arrows are used: black normally and white on
			// hover.
			if ((ArrowFileName=="")&&(ArrowOverFileName=="")) 
				{returnVal=returnVal+"this." + MenuID + "a='<font color=black>&gt;</font>';\r\n";
				 returnVal=returnVal+"this." + MenuID + "ao='<font color=white>&gt;</font>';\r\n";
				}
			else{
				// When only the hover image is set, it becomes "a" and no "ao" is written.
				if (ArrowFileName!="")
					{returnVal=returnVal+"this." + MenuID + "a='" + ImagesFolderURL + ArrowFileName + "';\r\n";
					 if (ArrowOverFileName!="")
						 {returnVal=returnVal+"this." + MenuID + "ao='" + ImagesFolderURL + ArrowOverFileName + "';\r\n";
						 }
					}
				else
					{if (ArrowOverFileName!="")
						 {returnVal=returnVal+"this." + MenuID + "a='" + ImagesFolderURL + ArrowOverFileName + "';\r\n";
						 }
					}
				}

			returnValTr="";
			// Each filter prefix is left open with a trailing comma or parenthesis; the duration
			// added below closes it.
			switch (TransitionEffect)
					{
					 case TransitionEffectValues.None:
						returnValTr="";break;
				
					 case TransitionEffectValues.Barn:
						returnValTr="progid:DXImageTransform.Microsoft.Barn(motion=out,orientation=horizontal,";break;
					
					 case TransitionEffectValues.Blinds:
						returnValTr="progid:DXImageTransform.Microsoft.Blinds(Bands=10,direction=right,";break;

					 case TransitionEffectValues.Checkerboard:
						returnValTr="progid:DXImageTransform.Microsoft.Checkerboard(direction=right,SquaresX=10,SquaresY=10,";break;

					 case TransitionEffectValues.Fade:
						returnValTr="progid:DXImageTransform.Microsoft.Fade(";break;

					 case TransitionEffectValues.GradientWipe:
						returnValTr="progid:DXImageTransform.Microsoft.GradientWipe(GradientSize=0.50,wipestyle=0,motion=forward,";break;

					 case TransitionEffectValues.Inset:
						returnValTr="progid:DXImageTransform.Microsoft.Inset(";break;

					 case TransitionEffectValues.Iris:
						returnValTr="progid:DXImageTransform.Microsoft.Iris(irisstyle=STAR,motion=out,";break;

					 case TransitionEffectValues.Pixelate:
						returnValTr="progid:DXImageTransform.Microsoft.Pixelate(MaxSquare=5,";break;

					 case TransitionEffectValues.RadialWipe:
						returnValTr="progid:DXImageTransform.Microsoft.RadialWipe(wipestyle=CLOCK,";break;

					 case TransitionEffectValues.RandomBars:
						returnValTr="progid:DXImageTransform.Microsoft.RandomBars(orientation=horizontal,";break;

					 case TransitionEffectValues.RandomDissolve:
						returnValTr="progid:DXImageTransform.Microsoft.RandomDissolve(";break;

						case TransitionEffectValues.Slide:
							returnValTr="progid:DXImageTransform.Microsoft.Slide(slidestyle=HIDE,Bands=50,";break;

					 case TransitionEffectValues.Spiral:
						returnValTr="progid:DXImageTransform.Microsoft.Spiral(GridSizeX=8,GridSizeY=8,";break;
						
					 case TransitionEffectValues.Stretch:
						returnValTr="progid:DXImageTransform.Microsoft.Stretch(stretchstyle=SPIN,";break;

					 case TransitionEffectValues.Strips:
						returnValTr="progid:DXImageTransform.Microsoft.Strips(motion=rightdown,";break;


					 case TransitionEffectValues.Wheel:
						returnValTr="progid:DXImageTransform.Microsoft.Wheel(spokes=10,";break;

					 case TransitionEffectValues.Zigzag:
						returnValTr="progid:DXImageTransform.Microsoft.Zigzag(GridSizeX=16,GridSizeY=16,";break;
					}

				// Example: Fade gives "progid:DXImageTransform.Microsoft.Fade(duration=0.2);".
				if (returnValTr!="")
						{returnValTr+="duration=0.2);";}

				// The shadow filter needs both a colour and a non-zero depth; it is appended after
				// any transition, separated by a space.
				if ((ShadowColor!=Color.Empty) && (ShadowDepth>0))
						{returnValTr=returnValTr+" progid:DXImageTransform.Microsoft.Shadow(direction=135,color=" + System.Drawing.ColorTranslator.ToHtml(ShadowColor) + ",strength=" + ShadowDepth + ");";}
				// "tr" is written only when a transition, a shadow or both are present.
				if (returnValTr!="")
						{returnValTr="this." + MenuID + "tr='" + returnValTr + "';\r\n";}
				

				if (returnValTr!="")
						{returnVal+=returnValTr;}
				

				if (ClientSideProcedureName!="")
						{returnVal=returnVal+"this." + MenuID + "csp='" + ClientSideProcedureName + "';\r\n";}

				returnVal+="}\r\n";

				WrapInScriptTag(ref returnVal);
				
				return returnVal;
		}


		/// <summary>
		/// Loads the item tree, numbers and prepares it, then writes the settings script and the
		/// transformed markup. Nothing is produced if loading recorded a message.
		/// </summary>
		private string GetMenuMarkup()
		{
			string returnVal="";
			LoadMenuData();
			if (myMessagesHeap.Count<=0)
			    {
					PrepareItems();
					returnVal+=GetSettingsScript();

			
					// When CharEncoder reports IsCharEncoded, only the top level and up to three
					// tracked submenus are transformed; otherwise the whole tree is transformed at
					// once.
					if (myCharEncoder.IsCharEncoded==true)
						{returnVal+=TransformLimited();}
					else
						{returnVal+=TransformMenu(ref _XmlMenuData);}
					
					}

			return returnVal;
		}

		/// <summary>
		/// Adds the values the stylesheet reads as child elements of the root, then applies the
		/// parser. The document passed in is changed, so a second call on the same document adds a
		/// second set of these elements.
		/// </summary>
		private string TransformMenu(ref XmlDocument XmlDoc)
		{
			string returnVal="";
			try {
				XmlNode xmlNode=XmlDoc.DocumentElement;
				XmlElement xmlElement;
				
				xmlElement = XmlDoc.CreateElement("ID");
				xmlElement.InnerText = MenuID;
				xmlNode.AppendChild(xmlElement);
		
				xmlElement = XmlDoc.CreateElement("Orientation");
				xmlElement.InnerText=Orientation.ToString();
				xmlNode.AppendChild(xmlElement);

				xmlElement = XmlDoc.CreateElement("ImagesFolderURL");
				if (ImagesFolderURL!="")
					{xmlElement.InnerText=ImagesFolderURL;}
				else
					{xmlElement.InnerText="";}
				xmlNode.AppendChild(xmlElement);


				string s="";
				if (ArrowFileName!="") {s=ArrowFileName;}
				else
				{
				 if (ArrowOverFileName!="") {s=ArrowOverFileName;}
				}
		
				// The img or font markup is stored as element text, so it is escaped within the
				// XML and the stylesheet receives it as a string.
				xmlElement = XmlDoc.CreateElement("SubMenuArrow");
				if (s!="")
					{xmlElement.InnerText="<img src=\"" + ImagesFolderURL + s + "\" width=\"" + _ArrowWidth + "\" height=\"" + _ArrowHeight + "\">";}
				else
					{xmlElement.InnerText="<font color=black>&gt;</font>";}
				xmlNode.AppendChild(xmlElement);
				
				returnVal = ApplyTransform(XmlDoc,_MenuDataParser);
				// Removes the XML declaration that the transform writes at the start of its
				// output.
				returnVal = System.Text.RegularExpressions.Regex.Replace(returnVal,@"<\?xml[^>]*>","");}
				
			catch {myMessagesHeap.Add("ER:1008");}
			return returnVal;
		}
		
		/// <summary>
		/// Sources in order of priority: an assigned StructureXMLDocument, then StructureFileURL,
		/// then the embedded MenuDataDefault.xml. A file that cannot be read records ER:0006, and
		/// XML that cannot be parsed records ER:0001.
		/// </summary>
		private void LoadMenuData()
		{
			string xml="";
			if (StructureXMLDocument!=null)
				{_XmlMenuData=StructureXMLDocument;
				 return;
				}
		
			if (StructureFileURL!="")
				{
					try {xml=ReadText(StructureFileURL);}
					catch{myMessagesHeap.Add("ER:0006", StructureFileURL);return;}
					
					CleanMenuXml(ref xml);
					try {_XmlMenuData.LoadXml(xml);}
					catch{myMessagesHeap.Add("ER:0001", StructureFileURL);}
				}
			else
				{
					myResource.ResourceName="MenuDataDefault.xml";
					try {
						_XmlMenuData.LoadXml(myResource.GetTxtResource());
					}
					catch
						{myMessagesHeap.Add("ER:1001");}
				}
		}

		/// <summary>
		/// Deletes XML comments, CRLF line breaks and tabs before parsing, so
		/// "&lt;a&gt;\r\n\t&lt;b/&gt;" becomes "&lt;a&gt;&lt;b/&gt;". Line breaks made of a single
		/// LF are kept.
		/// </summary>
		private void CleanMenuXml(ref string menuXml)
		{
			string pattern;
			string xml = menuXml;
			pattern = @"(<!--)([^>]|([^-]>))*-->";
			xml = System.Text.RegularExpressions.Regex.Replace(xml, pattern, "");
			pattern = @"\r[\s]*\n";
			xml = System.Text.RegularExpressions.Regex.Replace(xml, pattern, "\r\n");
			pattern = @"\r\n";
			xml = System.Text.RegularExpressions.Regex.Replace(xml, pattern, "");
			pattern = @"\t";
			xml = System.Text.RegularExpressions.Regex.Replace(xml, pattern, "");
			menuXml = xml;
		}

		/// <summary>
		/// The size collections are created fresh for each render, so inherited sizes do not leak
		/// between renders; any exception records ER:1003.
		/// </summary>
		private void PrepareItems()
		{
			try
			{
				iconWidthColl		= new System.Collections.SortedList(); 
				iconHeightColl		= new System.Collections.SortedList(); 
				imageWidthColl		= new System.Collections.SortedList(); 
				imageHeightColl		= new System.Collections.SortedList(); 
				imageSepWidthColl	= new System.Collections.SortedList(); 
				imageSepHeightColl	= new System.Collections.SortedList(); 

				// Children of the root element are level 1.
				XmlNodeList rootNodeList=_XmlMenuData.DocumentElement.ChildNodes;
				ProcessNodes(rootNodeList, 1);
			}
			catch
			{myMessagesHeap.Add("ER:1003");}
		}
		

		/// <summary>
		/// Next number handed out to items. It is not reset by PrepareItems, so a second render of
		/// the same instance continues the count.
		/// </summary>
		int ItemID = 1;
		/// <summary>
		/// Walks the tree depth first in document order. Each item gets a new sequential id,
		/// replacing any id it had. Example: item A holding B and C, followed by item D, gives A=1,
		/// B=2, C=3, D=4.
		/// </summary>
		private void ProcessNodes(XmlNodeList nodes, int level)
		{
			XmlAttribute idAttribute;
			XmlNode curNode;
			string itemID;

			foreach (XmlNode node in nodes)
			{
				curNode=node;
				if (curNode.Name=="item")
					{
						idAttribute=(XmlAttribute)curNode.Attributes.GetNamedItem("id");
						if (idAttribute==null) 
							{idAttribute=_XmlMenuData.CreateAttribute("id");
							 idAttribute.Value=ItemID.ToString();
							 curNode.Attributes.Append(idAttribute);
							}
						else {idAttribute.Value=ItemID.ToString();}
						ItemID++;

						itemID=curNode.Attributes.GetNamedItem("id").Value;
						InheritAttribute("iconWidth", ref curNode, ref iconWidthColl, ref level);
						InheritAttribute("iconHeight", ref curNode, ref iconHeightColl, ref level);
						InheritAttribute("imageWidth", ref curNode, ref imageWidthColl, ref level);
						InheritAttribute("imageHeight", ref curNode, ref imageHeightColl, ref level);

						// Called before the item's children are visited, so slots fill in the
						// order that items with children appear in the walk.
						TrackSubmenu(itemID, ref curNode);

					}
				// Separators keep their own size collections, so item sizes are not copied onto
				// separators.
				if (curNode.Name=="separator")
					{
					InheritAttribute("imageWidth", ref curNode, ref imageSepWidthColl, ref level);
					InheritAttribute("imageHeight", ref curNode, ref imageSepHeightColl, ref level);
					}

				// Every node with children is descended into, not only items, and each step adds
				// one to the level.
				if (node.HasChildNodes) 
					{ProcessNodes(node.ChildNodes, level+1);}
			}
			
		}
		
		
		/// <summary>
		/// If the node has the attribute, its value is stored for this level, replacing an earlier
		/// value. Otherwise the nearest stored value at this level or above (lower level number) is
		/// copied onto the node. Example: level-1 iconWidth="16" makes a level-2 item without one
		/// get 16.
		/// </summary>
		private void InheritAttribute(string attributeName, ref XmlNode currentNode, ref System.Collections.SortedList Coll, ref int Level)
		{
			int currentLevel;	
			XmlAttribute attribute=(XmlAttribute)currentNode.Attributes.GetNamedItem(attributeName);
			if (attribute!=null)
				{
				// Stored values are kept across siblings, so a level-2 value set under one top
				// item also applies to level-2 items under the next top item until it is replaced.
				if (Coll.ContainsKey(Level))
					{Coll.SetByIndex(Coll.IndexOfKey(Level), attribute.Value);}
				else
					{Coll.Add(Level, attribute.Value);}
				}
			else
				{currentLevel=Level;
				 while (currentLevel>0)
					{
					if (Coll.ContainsKey(currentLevel))
						{
						attribute=_XmlMenuData.CreateAttribute(attributeName);
						attribute.Value=Coll.GetByIndex(Coll.IndexOfKey(currentLevel)).ToString();
						currentNode.Attributes.Append(attribute);
						currentLevel=0;
						}
					else {currentLevel--;}
					}
				}
		}
		


		/// <summary>
		/// Tries the directory of the executing assembly's CodeBase with its first six characters
		/// removed, then that path with a leading double backslash. If neither exists, it walks up
		/// from the request folder, looking for bin with this assembly's dll in it.
		/// </summary>
		private void FindBinPath() 
		{
			string strPath="";
			byte bCount=0;
			string ADLL;
			try
			{
				strPath=Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().CodeBase).Substring(6);
				if (Directory.Exists(strPath)) {_BinPath=strPath;return;}
				strPath="\\\\"+strPath;
				if (Directory.Exists(strPath)) {_BinPath=strPath;return;}
				
				strPath=System.Web.HttpContext.Current.Request.MapPath(".");
				ADLL=System.Reflection.Assembly.GetExecutingAssembly().GetName().Name + ".dll";
				do
				{
					// The walk stops after 100 levels or when no backslash is left, because
					// Substring throws then. Both cases end in ER:0009.
					if (Directory.Exists(strPath + @"\bin") && File.Exists(strPath + @"\bin\" + ADLL)) {_BinPath = strPath + @"\bin";return;}
					strPath=strPath.Substring(0, strPath.LastIndexOf(@"\"));
					bCount++;
				} while ((bCount<100));
				
				myMessagesHeap.Add("ER:0009");
			}

			catch
				{myMessagesHeap.Add("ER:0009");}
		}
		
		/// <summary>
		/// Sets MenuID from the control ID when one exists, otherwise from the per-request counter.
		/// </summary>
		private void SetMenuID()
		{
			string returnVal=this.ID;
			if ((this.ID==null)||(this.ID==""))
				{
					// Without an ID the prefix is "a" plus a counter kept for the request, so
					// menus without IDs on one page get "a1", "a2" and so on.
					if (System.Web.HttpContext.Current!=null)
						{MenuIDidx=Convert.ToUInt32(System.Web.HttpContext.Current.Items["SyleTo.MenuIDidx"]);}
					MenuIDidx++;
					if (System.Web.HttpContext.Current!=null)
						{System.Web.HttpContext.Current.Items["SyleTo.MenuIDidx"]=MenuIDidx;}
					MenuID = "a" + MenuIDidx;
				}
			else
				{
				 // The ID is hashed to uppercase hex with no leading zeros; hex that starts with a
				 // digit gets "a" in front, so a result of 3F2A becomes "a3F2A" and B10 stays
				 // "B10". This keeps MenuID usable at the start of CSS class and JavaScript names.
				 returnVal=GetCrcCode(this.ID);
				 if (System.Text.RegularExpressions.Regex.IsMatch(returnVal, @"^[0-9]")) 
					{returnVal="a" + returnVal;}
				 MenuID=returnVal;
				}
		}

		/// <summary>
		/// Compiles the stylesheet and transforms the data into a string. Both calls get a null
		/// resolver. On failure it returns an empty string and records ER:1007.
		/// </summary>
		private string ApplyTransform(XmlDocument data, XmlDocument stylesheet) 
		{
			string report="";
			XslTransform transformer= new XslTransform();
			StringWriter sw=new StringWriter();
			
			try
			{
				transformer.Load(stylesheet, null, null);
				transformer.Transform(data, null, sw, null);

				report=sw.ToString();
				
			}
				
				
			catch
			{report="";
			 myMessagesHeap.Add("ER:1007");
			}
			sw.Close();
			return report;
		}
		
		private string ReadText(string location)
		{
			string returnVal="";
			WebRequest myWebRequest;
			Stream myStream=null;
			if (location.ToLower().IndexOf("http://")==0) 
					{
					 myWebRequest=WebRequest.Create(location);
					 myWebRequest.Timeout=URLOperationsTimeout;
					 myStream=myWebRequest.GetResponse().GetResponseStream();
					 StreamReader sr=new StreamReader(myStream);
					 returnVal=sr.ReadToEnd();
					 sr.Close();
					 return returnVal;
					}
			
			returnVal=ReadFile(System.Web.HttpContext.Current.Request.MapPath(location));
			return returnVal;
		}
		
		/// <summary>
		/// A URL counts as present if a request to it returns a response within the timeout; any
		/// exception means absent.
		/// </summary>
		private bool ResourceExists(string location)
		{
			string Path;
			bool returnVal;
			HttpWebRequest myWebRequest;

			if (location.ToLower().IndexOf("http://")==0) 
					{try
						{
							myWebRequest=(HttpWebRequest)WebRequest.Create(location);
							myWebRequest.Timeout=URLOperationsTimeout;
							myWebRequest.GetResponse().Close();
							returnVal=true;
						}
					catch
						{returnVal=false;}
					return returnVal;
					}
			
			Path=System.Web.HttpContext.Current.Request.MapPath(location);
			// A local location ending in "/" is checked as a folder and any other as a file;
			// "images/" is tested with Directory.Exists.
			if ((location.LastIndexOf("/")!=(location.Length-1)) && File.Exists(Path))
				 {return true;} else {
			if ((location.LastIndexOf("/")==(location.Length-1)) && Directory.Exists(Path))
				 {return true;} else
				 {return false;}
				}
		}

		/// <summary>
		/// Design mode is reported only when the control has a Site, as it does on a designer
		/// surface; otherwise it is false.
		/// </summary>
		private bool IsDesignMode()
		{
			bool rval=false;
			if (this.Site!=null)
			{rval=this.Site.DesignMode;}
			return rval;
		}
		
		/// <summary>
		/// Shows the product line and all recorded messages in a grey box. GetOutput returns this
		/// in place of the menu markup.
		/// </summary>
		private string DrawMessages()
		{
			string return_view=GetProductInfo();
			return_view+="<br>" +  myMessagesHeap.GetAll();
			return_view="<table cellspacing=\"2\" style=\"FONT-FAMILY:Tahoma,Verdana; FONT-SIZE:11px; background-color:#DDDDDD; border:solid 1px; border-left-color:#efefef; border-top-color:#efefef; border-right-color:gray; border-bottom-color:gray;\"><tr><td>" + return_view + "</td></tr></table>";
			return return_view;
		}
		
		private string GetNotice()
		{
			string returnVal="";
			returnVal=GetProductInfo() + "\r\n";
			returnVal=System.Text.RegularExpressions.Regex.Replace(returnVal,@"<[^>]*>","");
			returnVal=returnVal + "Copyright 2003-" + DateTime.Now.Year + " SyleTo. All rights reserved.\r\n";
			returnVal+="http://www.menu-vendor.example\r\n";
			returnVal+="Status: 000000";returnVal+=myCharEncoder.Status;returnVal+="\r\n";
			returnVal="\r\n<!--\r\n" + returnVal + "-->\r\n";
			return returnVal;
		}
		
		private string GetProductInfo()
		{
			string returnVal="";
			// GetCallingAssembly gives the assembly of the method that called this one; in every
			// call shown here that is this control's own assembly.
			System.Reflection.Assembly assCallingAsm=System.Reflection.Assembly.GetCallingAssembly();
			System.Reflection.AssemblyCompanyAttribute companyAttribute;
			System.Reflection.AssemblyProductAttribute productAttribute;
		
			object[] attribs;

			attribs=assCallingAsm.GetCustomAttributes(typeof(System.Reflection.AssemblyCompanyAttribute),true);
			if ((attribs!=null)&&(attribs[0]!=null))
				{companyAttribute=(System.Reflection.AssemblyCompanyAttribute)attribs[0];
				 returnVal+=companyAttribute.Company + " ";
				}

			attribs=assCallingAsm.GetCustomAttributes(typeof(System.Reflection.AssemblyProductAttribute),true);
			if ((attribs!=null)&&(attribs[0]!=null))
				{productAttribute=(System.Reflection.AssemblyProductAttribute)attribs[0];
				 returnVal+="<b>" + productAttribute.Product + "</b> ";
				}

			System.Reflection.AssemblyName asmName=assCallingAsm.GetName();
			// Version is written as Major.Minor (Build), for example "2.1 (340)".
			returnVal+="<font color=\"Gray\">" + asmName.Version.Major + "." + asmName.Version.Minor + " (" + asmName.Version.Build + ")</font>" ;
			
			return returnVal;
		}

		/// <summary>
		/// Loads the image over HTTP or from the mapped disk path to read its size. Load failures
		/// throw to GetOutput, which records ER:0008.
		/// </summary>
		private void ReadArrowSize(string imageURL)
		{
				System.Drawing.Image img=null;
				WebRequest httpWebRequest;
				Stream inStream=null;
				// The stream and the image are released however the read ends.
				try
				{
				if (imageURL.ToLower().IndexOf("http://")==0) 
						{
						 httpWebRequest=WebRequest.Create(imageURL);
						 httpWebRequest.Timeout=URLOperationsTimeout;
						 inStream=httpWebRequest.GetResponse().GetResponseStream();
						 img=System.Drawing.Image.FromStream(inStream);
						}
				else
					{
						 inStream=new System.IO.FileStream(System.Web.HttpContext.Current.Request.MapPath(imageURL),FileMode.Open,FileAccess.Read,FileShare.Read);
						 img=System.Drawing.Image.FromStream(inStream);
						 inStream.Close();
					}
				try
				{
				 // Sizes go into bytes, so a dimension over 255 fails to parse and both become 16;
				 // a 300 by 20 image is recorded as 16 by 16.
				 _ArrowWidth=byte.Parse(img.Width.ToString());
				 _ArrowHeight=byte.Parse(img.Height.ToString());	
				}
				catch
					{_ArrowWidth = 16;
					 _ArrowHeight = 16;
					}
				}
				finally
				{
				 if (img!=null) {img.Dispose();}
				 if (inStream!=null) {inStream.Close();}
				}
		}

		/// <summary>
		/// Type.GetMethod(string) finds only public methods. A missing name leaves the method info
		/// null, and the Invoke call then throws.
		/// </summary>
		private void InvokeMethod(object target, string methodName, object[] Param)
		{
			Type tp=target.GetType();
			System.Reflection.MethodInfo defaultMethodInfo=tp.GetMethod(methodName);
			defaultMethodInfo.Invoke(target,Param);
		}


		/// <summary>
		/// Reads a whole file as text while allowing other readers.
		/// </summary>
		private string ReadFile(string filePath)
		 {
		 	string returnVal="";
			FileStream tmpFile=new FileStream(filePath,FileMode.Open,FileAccess.Read,FileShare.Read);
			StreamReader sr=new StreamReader(tmpFile);
			returnVal=sr.ReadToEnd();
			sr.Close();
			tmpFile.Close();
			return returnVal;
		 }


	/// <summary>
	/// Computes a 16-bit table-driven CRC over the ASCII bytes of the text, using polynomial
	/// 0x1021, starting value 0xFFFF and most significant bit first. The result is returned as
	/// uppercase hex without padding.
	/// </summary>
	private string GetCrcCode(string String)
	{
			int p, k;
			ulong temp, cnt;
			ulong[] CrcArray=new ulong[256];
			byte[] ByteArray = System.Text.Encoding.ASCII.GetBytes(String);

			//Initialization the table 
			for (p=0; p<256; p++)
				{
					// Each table entry is the byte shifted to the top of 16 bits and run through
					// eight shift-and-XOR steps, then masked to 16 bits.
					cnt=(ulong)p;
					cnt<<= 8;
					for (k=0; k<8; k++)
						{
							temp = cnt & 0x8000;
							cnt <<= 1;
							if (temp!=0) cnt ^= 0x1021;
						}
					cnt &= 0xFFFF;
					CrcArray[p]=cnt;
				}

			//Calculation the resulting code
			cnt=0xFFFF;
			// Each byte is combined with the high byte of the running value to pick a table entry,
			// which is XORed with the running value shifted left by eight.
			for (int i = 0; i < ByteArray.Length; i++)
				cnt = CrcArray[(cnt>>8)&0xFF ^ ByteArray[i]] ^ (cnt<<8);
			
			// Bits above 16 left by the shifts are masked off before formatting.
			cnt &= 0xFFFF;
			return cnt.ToString("X");
		}
		
    	/// <summary>
    	/// Transforms the top level and then each filled submenu slot separately, concatenating the
    	/// results; items deeper than those slots are not rendered.
    	/// </summary>
    	private string TransformLimited()
    	{
		string returnVal="";
		returnVal+=TransformLevel("0");
		returnVal+=TransformFirstSubmenu();
		returnVal+=TransformSecondSubmenu();
		returnVal+=TransformThirdSubmenu();
			
		return returnVal;
		}
		
		/// <summary>
		/// Fills the three slots in order with ids of items that have any child node, including
		/// text. Later items are ignored once the third slot is filled.
		/// </summary>
		private void TrackSubmenu(string itemID, ref XmlNode Node)
		{
		if (ReflectionVector != "") {return;}
		if (!Node.HasChildNodes) {return;}
		if ((MenuIDPrefix == "")&&(DebugModeTitle == "")&&(ReflectionVector == "")) 
			{SetFirstSubmenu(itemID);return;}
		if ((MenuIDPrefix != "")&&(DebugModeTitle == "")&&(ReflectionVector == "")) 
			{SetSecondSubmenu(itemID);return;}
		if ((MenuIDPrefix != "")&&(DebugModeTitle != "")&&(ReflectionVector == "")) 
			{SetThirdSubmenu(itemID);}

		}
		private void SetFirstSubmenu(string Nodes)
		{
		MenuIDPrefix = Nodes;		
		}
		private void SetSecondSubmenu(string Nodes)
		{
		DebugModeTitle = Nodes;		
		}
		private void SetThirdSubmenu(string Nodes)
		{
		ReflectionVector=Nodes;
		
		}

		
		/// <summary>
		/// Each of these returns nothing when its slot is empty.
		/// </summary>
		private string TransformFirstSubmenu()
		{
			if (MenuIDPrefix!="") {return TransformLevel(MenuIDPrefix);}
			return "";
		}
		private string TransformSecondSubmenu()
		{
			if (DebugModeTitle!="") {return TransformLevel(DebugModeTitle);}
			return "";
		}
		private string TransformThirdSubmenu()
		{
			if (ReflectionVector != "") {return TransformLevel(ReflectionVector);}
			return "";
		}
		/// <summary>
		/// Builds a small document for one level: the direct item and separator children of the
		/// parent, copied without their own children, plus a ParentID element, and runs it through
		/// TransformMenu. "0" means the root level.
		/// </summary>
		private string TransformLevel(string parentID)
		{
			string returnVal="";
			XmlDocument levelDoc=new XmlDocument();
			XmlNode importedNode;
			XmlNode parentNode;
			string itemID="empty";
			try {
				// Ids come from ProcessNodes, so the match is against sequential numbers.
				if (parentID!="0")
						{parentNode=this._XmlMenuData.SelectSingleNode("//item[@id='" + parentID + "']");}
				else
						{parentNode=_XmlMenuData.GetElementsByTagName("menu")[0];}
				levelDoc.LoadXml("<menu />");
				if (parentNode.HasChildNodes) 
					{
						for (int i=0; i<parentNode.ChildNodes.Count; i++)
						{
							if ((parentNode.ChildNodes[i].Name=="item")||(parentNode.ChildNodes[i].Name=="separator"))
								{
									if (parentNode.ChildNodes[i].Name=="item")
										{itemID=parentNode.ChildNodes[i].Attributes.GetNamedItem("id").Value;
										 XmlNode tmp=parentNode.ChildNodes[i];
										 // The arrow mark is added to the node in the full tree
										 // before it is copied, so the copy carries it.
										 MarkArrow(itemID, ref tmp);
										}

									// Copying without children keeps attributes only, so each
									// level shows just its own items. Example: items 1 (holding 2
									// and 3) and 4 give level "0" with items 1 and 4, item 1
									// marked, and level "1" with items 2 and 3.
									importedNode = levelDoc.ImportNode(parentNode.ChildNodes[i], false);
									levelDoc.DocumentElement.AppendChild(importedNode);
								}
						}
					}
				parentNode=levelDoc.DocumentElement;
				XmlElement xmlElement = levelDoc.CreateElement("ParentID");
				xmlElement.InnerText = parentID;
				parentNode.AppendChild(xmlElement);

				returnVal = TransformMenu(ref levelDoc);
				}
			catch {returnVal="";}
			return returnVal;
		}

		/// <summary>
		/// Clears the three submenu slots before ProcessNodes fills them again.
		/// </summary>
		private void ResetSubmenus()
		{
		MenuIDPrefix="";
		DebugModeTitle="";
		ReflectionVector="";
		}

		/// <summary>
		/// Adds arrow="yes" to an item whose id is in any slot, marking it as one whose submenu is
		/// rendered.
		/// </summary>
		private void MarkArrow(string itemID, ref XmlNode node)
		{
		if ((MenuIDPrefix==itemID) || (DebugModeTitle==itemID) || (ReflectionVector==itemID))
			{
			 XmlAttribute xA=_XmlMenuData.CreateAttribute("arrow");
			 xA.Value="yes";
			 node.Attributes.Append(xA);
			}
		}

	}
}

namespace SyleTo.WebControls
{
	using System;
	using System.IO;
	using System.Net;
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.WebControls;

	/// <summary>
	/// Writes its Text into the page as it is. AddTextFromURL appends the text of a relative
	/// or http:// URL, and nothing when it can not be read.
	/// </summary>
	[ToolboxData("<{0}:ASPNetInclude runat=server></{0}:ASPNetInclude>")]
	public class ASPNetInclude : WebControl
	{
		const int URLOperationsTimeout = 2000;

		string _Text="";
		public string Text
		{get {return _Text;}
		 set {_Text = value;}
		}

		public void AddTextFromURL(string url)
		{
			try {Text+=ReadText(url);}
			catch {}
		}

		protected override void Render(HtmlTextWriter output)
		{
			output.Write(Text);
		}

		private string ReadText(string location)
		{
			Stream myStream;
			if (location.ToLower().IndexOf("http://")==0)
				{WebRequest myWebRequest=WebRequest.Create(location);
				 myWebRequest.Timeout=URLOperationsTimeout;
				 myStream=myWebRequest.GetResponse().GetResponseStream();
				}
			else
				{myStream=new FileStream(HttpContext.Current.Request.MapPath(location),FileMode.Open,FileAccess.Read,FileShare.Read);}
			StreamReader sr=new StreamReader(myStream);
			string returnVal=sr.ReadToEnd();
			sr.Close();
			return returnVal;
		}
	}
}

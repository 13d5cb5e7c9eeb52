namespace SyleTo.WebControls
{
	using System;
	using System.IO;

	/// <summary>
	/// Reads a text resource embedded in this assembly under DefaultNamespace + "." +
	/// ResourceName. A missing resource throws.
	/// </summary>
	public class Resource
	{
		string _DefaultNamespace="";
		public string DefaultNamespace
		{get {return _DefaultNamespace;}
		 set {_DefaultNamespace = value;}
		}

		string _ResourceName="";
		public string ResourceName
		{get {return _ResourceName;}
		 set {_ResourceName = value;}
		}

		public string GetTxtResource()
		{
			string name=DefaultNamespace + "." + ResourceName;
			Stream stream=typeof(Resource).Assembly.GetManifestResourceStream(name);
			if (stream==null) {throw new Exception("Resource not found: " + name);}
			StreamReader sr=new StreamReader(stream);
			string returnVal=sr.ReadToEnd();
			sr.Close();
			return returnVal;
		}
	}
}

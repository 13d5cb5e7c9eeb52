namespace SyleTo.WebControls
{
	using System;
	using System.IO;

	/// <summary>
	/// The licence check. No licence key format ships with this library and no licence file
	/// either, so it stands in for a licence server that always refuses: every licence file is
	/// refused and the trial resource is given, with IsCharEncoded true so that the menu draws
	/// its limited form. Nothing passes it.
	/// </summary>
	public class CharEncoder
	{
		Resource _Resource;
		public Resource Resource
		{get {return _Resource;}
		 set {_Resource = value;}
		}

		string _ResourceFileDir="";
		public string ResourceFileDir
		{get {return _ResourceFileDir;}
		 set {_ResourceFileDir = value;}
		}

		bool _IsCharEncoded=true;
		public bool IsCharEncoded
		{get {return _IsCharEncoded;}
		}

		// Printed after "Status: 000000": 1 when no licence file is found, 2 when it is refused.
		string _Status="1";
		public string Status
		{get {return _Status;}
		}

		public string GetTxtResource(string licensedName, string trialName, string licenceFileName)
		{
			string licenceFile=Path.Combine(ResourceFileDir, licenceFileName);
			_IsCharEncoded=true;
			if (!File.Exists(licenceFile))
				{_Status="1";}
			else if (!IsLicenceAccepted(licenceFile))
				{_Status="2";}
			else
				{_IsCharEncoded=false;
				 Resource.ResourceName=licensedName;
				 return Resource.GetTxtResource();
				}
			Resource.ResourceName=trialName;
			return Resource.GetTxtResource();
		}

		/// <summary>
		/// Stands in for the licence server: no key format is known here, so every file is
		/// refused.
		/// </summary>
		private bool IsLicenceAccepted(string licenceFile)
		{
			return false;
		}
	}
}

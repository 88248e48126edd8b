using System;
using System.Collections.Generic;
using System.Diagnostics;
using Lanlalor.Tools;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using System.IO;
using Rhino;


namespace BriviMex
{
	public class DataInteractionClass
	{

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private static bool m1KwUEEGxc;

		static DataInteractionClass()
		{
			// Any failure here leaves Display false, so labels fall back to English.
			try
			{
				string fieldBfuJeny = ((GH_AssemblyInfo)Instances.ComponentServer.FindAssembly(new Guid(ProjectKey.BriviMex))).Location;

				bool flag;

				// Drops the final 17 characters of the assembly location before appending the
				// settings path, so the location must end in exactly that many characters.
				fieldBfuJeny = fieldBfuJeny.Substring(0, fieldBfuJeny.Length - 17) + "Resources\\Settings\\chin.conf";
				if (File.Exists(fieldBfuJeny))
				{
					List<string> list = XmlReadAndWrite.XmlRead(fieldBfuJeny, "ChineseSetting", "Language", new List<string>
					{
						"0"
					});
					// Any stored value other than "0" selects Chinese; a missing entry reads as
					// "0".
					flag = list[0] != "0";
				}
				else
				{
					LanguageType languageType = RhinoLanguage.GetLanguage();
					flag = languageType == LanguageType.Chinese;
				}

				DisChin(flag);
			}
			catch (Exception)
			{
			}
		}

		public static bool Display
		{
			get
			{
				return m1KwUEEGxc;
			}
			private set
			{
				m1KwUEEGxc = value;
			}
		}

		public static void DisChin(bool b)
		{
			Display = b;
		}

		public static List<string> DisplayChinese(List<string> eng, List<string> chin)
		{
			// Returns one of the passed lists as is, without copying it.
			return Display ? chin : eng;
		}
	}
}

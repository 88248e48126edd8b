/*
 * Holds a process-wide flag that chooses Chinese or English text. The static constructor sets it
 * once, Display reads it, and DisplayChinese uses it to pick between two caller-supplied lists.
 */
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
		private static bool display;

		static DataInteractionClass()
		{
			try
			{
				string path = Instances.ComponentServer.FindAssembly(new Guid(ProjectKey.BriviMex)).Location;

				bool chinese;

				// Trims the last 17 characters of the assembly location before appending the
				// settings path; any exception in this block leaves Display at its default false.
				path = path.Substring(0, path.Length - 17) + "Resources\\Settings\\chin.conf";
				if (File.Exists(path))
				{
					List<string> list = XmlReadAndWrite.XmlRead(path, "ChineseSetting", "Language", new List<string>
					{
						"0"
					});
					// Any stored value other than "0" selects Chinese.
					chinese = list[0] != "0";
				}
				else
				{
					chinese = RhinoLanguage.GetLanguage() == LanguageType.Chinese;
				}

				DisChin(chinese);
			}
			catch (Exception)
			{
			}
		}

		public static bool Display
		{
			get
			{
				return display;
			}
			private set
			{
				display = value;
			}
		}

		public static void DisChin(bool b)
		{
			Display = b;
		}

		public static List<string> DisplayChinese(List<string> eng, List<string> chin)
		{
			return Display ? chin : eng;
		}
	}
}

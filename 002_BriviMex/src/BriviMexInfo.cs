/*
 * Describes the plugin assembly to Grasshopper, returning its name, icons, description,
 * identifier, author and version from shared project constants and resources.
 */
using BriviMex.Properties;
using Grasshopper.Kernel;
using System;
using System.Drawing;

namespace BriviMex
{
	public class BriviMexInfo : GH_AssemblyInfo
	{
		public override string Name
		{
			get
			{
				return ProjectInfo.FullNameZh;
			}
		}

		public override Bitmap Icon
		{
			get
			{
				return Resources._P;
			}
		}



		public override Bitmap AssemblyIcon
		{
			get
			{
				return Resources._P;
			}
		}

		public override string Description
		{
			get
			{
				return ProjectInfo.DescriptionGH2;
			}
		}

		/// <summary>
		/// The Guid is parsed from ProjectKey.BriviMex on each call, and DataInteractionClass finds
		/// the loaded assembly by this same Guid, so changing the key affects both.
		/// </summary>
		public override Guid Id
		{
			get
			{
				return new Guid(ProjectKey.BriviMex);
			}
		}

		public override string AuthorName
		{
			get
			{
				return ProjectInfo.Author;
			}
		}

		public override string AuthorContact
		{
			get
			{
				return ProjectInfo.AuthorByC;
			}
		}

		public override string AssemblyVersion
		{
			get
			{
				return ProjectInfo.VersionGH2;
			}
		}



		public BriviMexInfo()
		{
		}

	}
}

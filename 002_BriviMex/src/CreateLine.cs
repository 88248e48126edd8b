/*
 * Grasshopper component that turns two points into a line. A right-click menu flag, stored under
 * one key and on by default, switches between a plain start-to-end line and a line centred on the
 * first point. The flag's state drives the menu check mark, the component message and the solve
 * branch. Descriptions come from one of two five-entry text lists chosen when each instance is
 * created.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using System.Drawing;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace BriviMex
{
	public partial class CreateLine: GH_Component, ILanlalorUpdataInterface
	{
		private static List<string> defaultTexts;
		private static List<string> alternateTexts;
		/// <summary>
		/// Instance initializer; the static constructor has already filled both lists, so one of
		/// them can be chosen here.
		/// </summary>
		private List<string> activeTexts = DataInteractionClass.DisplayChinese(defaultTexts, alternateTexts);

		public CreateLine() : base("CreateLine", "CreateLine", defaultTexts[0], "Lanlalor", "Curve")
		{
			// Replaces the descriptions registered with the parameters, so Input[0], Input[1] and
			// Output[0] must exist by this point.
			UpdateParam(activeTexts);
		}

		/// <summary>
		/// Both lists need at least five entries, since indices 0 to 4 are read elsewhere.
		/// </summary>
		static CreateLine()
		{
			List<string> defaults = new List<string>();
			defaults.Add((string)LookupString(28932));
			defaults.Add((string)LookupString(28966));
			defaults.Add((string)LookupString(28980));
			defaults.Add((string)LookupString(28994));
			defaults.Add((string)LookupString(29008));
			defaultTexts = defaults;

			List<string> alternates = new List<string>();
			alternates.Add((string)LookupString(29034));
			alternates.Add((string)LookupString(29192));
			alternates.Add((string)LookupString(29228));
			alternates.Add((string)LookupString(29262));
			alternates.Add((string)LookupString(29290));
			alternateTexts = alternates;
		}

		protected override void RegisterInputParams(GH_InputParamManager pManager)
		{
			pManager.AddPointParameter((string)LookupString(28756), (string)LookupString(4128), alternateTexts[1], GH_ParamAccess.item);
			pManager.AddPointParameter((string)LookupString(28782), (string)LookupString(7292), alternateTexts[2], GH_ParamAccess.item);
		}

		protected override void RegisterOutputParams(GH_OutputParamManager pManager)
		{
			pManager.AddLineParameter((string)LookupString(20668), (string)LookupString(114), alternateTexts[3], GH_ParamAccess.item);
		}

		protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
		{
			base.AppendAdditionalComponentMenuItems(menu);
			// The check mark reflects the flag, which reads as true when never set.
			ToolStripMenuItem toolStripMenuItem = GH_DocumentObject.Menu_AppendItem(menu, (string)LookupString(8888), new EventHandler(Menu_OptionClicked), true, GetValue((string)LookupString(8888), true));
			toolStripMenuItem.ToolTipText = activeTexts[4];
		}

		private void Menu_OptionClicked(object sender, EventArgs e)
		{
			bool value = GetValue((string)LookupString(8888), false);
			if (value)
			{
				// The undo label depends on the flag's state before it is flipped below.
				RecordUndoEvent((string)LookupString(28804));
			}
			else
			{
				RecordUndoEvent((string)LookupString(28828));
			}
			SetValue((string)LookupString(8888), !GetValue((string)LookupString(8888), true));
			// Expiring recomputes the output using the new flag value.
			ExpireSolution(true);
		}

		protected override void ValuesChanged()
		{
			bool value = GetValue((string)LookupString(8888), true);
			if (value)
			{
				// While the flag is on, its key text is shown as the component message.
				Message = (string)LookupString(8888);
			}
			else
			{
				Message = "";
			}
		}

		public void UpdateParam(List<string> pa)
		{
			base.Description = pa[0];
			base.Params.Input[0].Description = pa[1];
			base.Params.Input[1].Description = pa[2];
			base.Params.Output[0].Description = pa[3];
		}

		protected override void SolveInstance(IGH_DataAccess DA)
		{
			Point3d a = Point3d.Unset;
			Point3d end = Point3d.Unset;
			if (!DA.GetData<Point3d>(0, ref a))
			{
				return;
			}
			if (!DA.GetData<Point3d>(1, ref end))
			{
				return;
			}
			bool value = GetValue((string)LookupString(8888), true);
			if (value)
			{
				// Reflects end through a, for example a=(0,0,0) and end=(1,0,0) give b=(-1,0,0),
				// so the line runs from (-1,0,0) to (1,0,0) with a at its midpoint.
				Vector3d offset = a - end;
				Point3d b = a + offset;
				DA.SetData(0, new GH_Line(new Line(b, end)));
			}
			else
			{
				DA.SetData(0, new GH_Line(new Line(a, end)));
			}
		}

		internal static object LookupString(int id)
		{
			// Every name, nickname and key in this class is looked up by numeric id through this
			// method.
			return StringTable.Default.p3FUn4AA20(id);
		}

		public override GH_Exposure Exposure
		{
			get
			{
				return GH_Exposure.primary;
			}
		}

		protected override Bitmap Icon
		{
			get
			{
				return BriviMex.Properties.Resources.AGfHTAffKT();
			}
		}

		public override Guid ComponentGuid
		{
			get
			{
				return new Guid((string)LookupString(28856));
			}
		}
	}
}

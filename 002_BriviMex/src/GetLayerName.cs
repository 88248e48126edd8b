/*
 * Lists layer full paths in a Grasshopper component, either from the active Rhino document or,
 * when the stored "Button00" toggle is on, from a file path given on a second input via
 * LanlalorLayer.TryGetRhino3dModelLayers. The context-menu item flips that toggle and calls
 * VariableParameterMaintenance, which adds or removes the second input so the input count matches
 * the mode. When the boolean input is true, a solution is rescheduled after each solve, so the
 * list keeps refreshing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Lanlalor.LanlalorDoc;
using System.Windows.Forms;
using Lanlalor;

namespace BriviMex
{
    public partial class GetLayerName : GH_Component, IGH_VariableParameterComponent,ILanlalorUpdataInterface
    {
		private static List<string> DescriptionTexts = new List<string>
		{
			RG.Texts["Btn00_Description"],
			RG.Texts["Btn00_00Description"],
			RG.Texts["Btn00_01Description"],
			RG.Texts["Btn00_03Description"],
			RG.Texts["Ctrl00_00Description"]
		};

		private static List<string> ParamDescriptions = new List<string>
		{
			RG.Texts["Btn00_Description"],
			RG.Texts["Btn00_00Description"],
			RG.Texts["Btn00_01Description"],
			RG.Texts["Btn00_03Description"],
			RG.Texts["Ctrl00_00Description"]
		};

		/// <summary>
		/// Chosen once per load; indices 0, 1, 3 feed UpdateParam, 2 feeds CreateParameter and 4
		/// the menu tooltip, so it needs at least five entries.
		/// </summary>
		private static List<string> ActiveTexts = DataInteractionClass.DisplayChinese(DescriptionTexts, ParamDescriptions);

		public GetLayerName() : base("GetLayerName", "GetLayerName", ActiveTexts[0], "Lanlalor", "Layer")
		{
			// The base constructor has already registered the parameters, so Input[0] and
			// Output[0] exist when their descriptions are overwritten here.
			UpdateParam(ActiveTexts);
		}

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
			pManager.AddBooleanParameter(RG.Texts["Btn00_00Name"], RG.Texts["Btn00_00NickName"], ParamDescriptions[1], GH_ParamAccess.item, false);
		}
		/// <summary>
		/// 输出参数
		/// </summary>
		protected override void RegisterOutputParams(GH_OutputParamManager pManager)
		{
				pManager.AddTextParameter(RG.Texts["Btn00_03Name"], RG.Texts["Btn00_03NickName"], ParamDescriptions[3], GH_ParamAccess.list);
		}

		protected override void SolveInstance(IGH_DataAccess DA)
		{
			bool _Input00 = false;
			string _Input01 = string.Empty;
			bool Continue00 = !DA.GetData(0, ref _Input00);
			if (Continue00)
			{
				return;
			}

			// Document mode skips layers flagged deleted, which can still remain in the layer
			// table.
			if (!GetValue("Button00", false))
			{
				var layers = Rhino.RhinoDoc.ActiveDoc.Layers;
				var nams = layers.Where(layer => layer.IsDeleted != true).Select(layer=>layer.FullPath).ToList();
				DA.SetDataList(0, nams);
			}
			else
			{
				// In file mode a missing or empty path ends the solve before any output or
				// rescheduling, so a true refresh input does not keep looping.
				if (!DA.GetData(1, ref _Input01))
				{
					return;
				}
				if (_Input01 == string.Empty)
				{
					return;
				}

				List<string> paths = LanlalorLayer.TryGetRhino3dModelLayers(_Input01);

				DA.SetDataList(0, paths);
			}

			if (_Input00)
			{
				var doc = OnPingDocument();
				if (doc != null)
				{
					// Each solve with a true input schedules the next one 10 ms later, giving a
					// refresh loop that stops once the input is false.
					doc.ScheduleSolution(10, DoSolution);
				}
			}
        }

		private void DoSolution(GH_Document a)
		{
			// Passes false because the scheduled solution is already about to run.
			ExpireSolution(false);

		}

		#region 可变参数接口
		/// <summary>
		/// Returning false here and in CanRemoveParameter leaves the input count under the menu
		/// toggle's control only.
		/// </summary>
		public bool CanInsertParameter(GH_ParameterSide side, int index)
		{
			var test = false;

			return test;
		}

		public bool CanRemoveParameter(GH_ParameterSide side, int index)
		{
			var test = false;

			return test;
		}

		public IGH_Param CreateParameter(GH_ParameterSide side, int index)
		{

			Param_FilePath param = new Param_FilePath();
			param.Name = RG.Texts["Btn00_01Name"];
			param.NickName = RG.Texts["Btn00_01NickName"];
			param.Description = ActiveTexts[2];
			param.Access = GH_ParamAccess.item;
			return param;

		}

		public bool DestroyParameter(GH_ParameterSide side, int index)
		{
			var test = true;

			return test;
		}

		public void VariableParameterMaintenance()
		{
			var param = Params.Input;

			// Index 1 is added only when the count is not already 2, so repeated calls do not
			// stack inputs.
			if (GetValue("Button00", false) == true)
			{
				if (param.Count != 2)
				{
					Params.RegisterInputParam(CreateParameter(GH_ParameterSide.Input, 1));
				}
			}
			else
			{
				if (param.Count == 2)
				{
					// Wires are cleared before unregistering so no source stays attached to the
					// removed input.
					param[1].Sources.Clear();
					Params.UnregisterInputParameter(param[1]);
				}
			}

		}
		#endregion


		#region 一次性使用的参数接口
		public void UpdateParam(List<string> pa)
		{

			Description = pa[0];
			Params.Input[0].Description = pa[1];
			Params.Output[0].Description = pa[3];
		}

		#endregion
		#region 右键菜单扩展
		protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
		{
			base.AppendAdditionalComponentMenuItems(menu);

			var tool = GH_DocumentObject.Menu_AppendItem(menu, RG.Texts["Ctrl00_00Name"], delegate (object b, EventArgs c)
			{
				if (GetValue("Button00", false))
				{
					// The undo event is recorded before SetValue so undoing restores the previous
					// toggle state.
					RecordUndoEvent(RG.Texts["Ctrl00_00RevertBack"]);
				}
				else
				{
					RecordUndoEvent(RG.Texts["Ctrl00_00Apply"]);
				}
				SetValue("Button00", !GetValue("Button00", false));
				VariableParameterMaintenance();
				Params.OnParametersChanged();
				ExpireSolution(true);

			}, true, GetValue("Button00", false));

			tool.ToolTipText = ActiveTexts[4];
		}
        #endregion


        protected override System.Drawing.Bitmap Icon => Properties.Resources.小灰象_字母;


		public override GH_Exposure Exposure => GH_Exposure.secondary;

		public override Guid ComponentGuid => new Guid("e1056e6e-0bca-44f3-9535-0ad5a5d7ab19");
	}
}

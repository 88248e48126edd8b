/*
 * Grasshopper component that, when its boolean input is true, duplicates Rhino document objects
 * listed by ID in one tree and applies the matching transform from a second tree to each copy,
 * then outputs the new IDs in the same branch layout. SolveInstance loads the active document and
 * its object table into fields that the two helper methods read, so those helpers work only after
 * it has run. A context-menu switch stored under "Bub_Button_ExchangeObject" decides whether each
 * branch's copies become a document group. When the input is false nothing is copied and the IDs
 * from the last run are output again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;

using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;

using Lanlalor.Data;

namespace BriviMex

{
	public partial class Transform_RhinoObject : GH_Component, ILanlalorUpdataInterface
	{
		private static List<string> ParamDescriptions;

		private static List<string> ParamNames;

		/// <summary>
		/// Built per instance after the static constructor has filled both lists; index 0 feeds the
		/// component description, 1 to 4 the port descriptions and 5 the menu tooltip.
		/// </summary>
		private List<string> paramTexts = DataInteractionClass.DisplayChinese(ParamDescriptions, ParamNames);

		// 上次计算输出的物体ID,开关关闭时再次输出
		private GH_Structure<GH_Guid> outputIds = new GH_Structure<GH_Guid>();

		/// <summary>
		/// Refreshed at the start of every solve; DuplicateAndTransform and NameRhinoObject depend
		/// on it being set there first.
		/// </summary>
		private Rhino.DocObjects.Tables.ObjectTable objectTable;

		private RhinoDoc doc;

		public Transform_RhinoObject() : base("Transform_RhinoObject", "Transform_RhinoObject", ParamDescriptions[0], "Lanlalor", "Document")
		{
			// Runs after the base constructor, so the three input ports and one output port
			// registered below already exist for UpdateParam to index.
			UpdateParam(paramTexts);
		}

		static Transform_RhinoObject()
		{
			ParamDescriptions = new List<string>
			{
				ResolveString(25238),
				ResolveString(25270),
				ResolveString(25304),
				ResolveString(25328),
				ResolveString(25342),
				ResolveString(25364)
			};

			ParamNames = new List<string>
			{
				ResolveString(25408),
				ResolveString(25462),
				ResolveString(25524),
				ResolveString(25570),
				ResolveString(25602),
				ResolveString(25642)
			};
		}

		private static string ResolveString(int id)
		{
			return StringTable.Default.p3FUn4AA20(id);
		}

		protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
		{
			// Defaults to false, so with nothing connected no copies are made.
			pManager.AddBooleanParameter(ResolveString(13412), ResolveString(4918), ParamNames[1], GH_ParamAccess.item, false);
			pManager.AddParameter(new Param_Guid(), ResolveString(20654), ResolveString(9790), ParamNames[2], GH_ParamAccess.tree);
			pManager.AddTransformParameter(ResolveString(25122), ResolveString(6178), ParamNames[3], GH_ParamAccess.tree);
		}

		protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
		{
			pManager.AddParameter(new Param_Guid(), ResolveString(20654), ResolveString(9790), ParamNames[4], GH_ParamAccess.tree);
		}

		protected override void SolveInstance(IGH_DataAccess DA)
		{
			doc = RhinoDoc.ActiveDoc;
			objectTable = doc.Objects;

			bool flag_Dup_Obj = false;

			if (!DA.GetData(0, ref flag_Dup_Obj))
			{
				return;
			}
			;


			GH_Structure<GH_Guid> tree_RhinoObjID;

			if (!DA.GetDataTree(1, out tree_RhinoObjID))
			{
				return;
			}
			;

			GH_Structure<GH_Transform> tree_TransFormMatrix;
			if (!DA.GetDataTree(2, out tree_TransFormMatrix))
			{
				return;
			}
			;

			// A tree that TreeAllData reports as empty ends the solve before the output is set, so
			// the stored IDs are not re-sent in that case either.
			if (Lanlalor_GH_Structure.TreeAllData(tree_RhinoObjID, true) == 0)
			{
				return;
			}
			;

			if (Lanlalor_GH_Structure.TreeAllData(tree_TransFormMatrix, true) == 0)
			{
				return;
			}
			;

			if (flag_Dup_Obj)
			{
				bool originalObj_Active = GetValue("Bub_Button_ExchangeObject", true);

				// The loop below reads both results with the same branch i and item j, so these
				// two calls are what line the ID and transform trees up.
				tree_RhinoObjID = Lanlalor_GH_Structure.MatchDataTree2<GH_Transform, GH_Guid>(tree_TransFormMatrix, tree_RhinoObjID);
				GH_Structure<GH_Transform> tree_MatchDataTrans = Lanlalor_GH_Structure.MatchDataTree2<GH_Guid, GH_Transform>(tree_RhinoObjID, tree_TransFormMatrix);

				// Cleared only when copying, so a false input leaves the previous run's IDs in
				// place.
				outputIds = new GH_Structure<GH_Guid>();

				int count_Tree = tree_RhinoObjID.PathCount;

				IList<List<GH_Guid>> mal_ReferId = tree_RhinoObjID.Branches;
				IList<List<GH_Transform>> mal_TransFormMatrix = tree_MatchDataTrans.Branches;

				for (int i = 0; i < count_Tree; i++)
				{
					List<Guid> list_NewId = new List<Guid>();
					List<string> list_Name = new List<string>();

					List<GH_Guid> list_ReferId = mal_ReferId[i];
					List<GH_Transform> list_MalTransM = mal_TransFormMatrix[i];


					int count = mal_ReferId[i].Count;


					for (int j = 0; j < count; j++)
					{
						// The original object, not the copy, is renamed, and before it is
						// duplicated; every item in branch i gets the same name, e.g. all three
						// IDs in branch 1 become Transform_Object_1.
						string name_ReferObj = NameRhinoObject(list_ReferId[j].Value, i);
						list_Name.Add(name_ReferObj);

						Guid guid_0 = DuplicateAndTransform(list_ReferId[j].Value, list_MalTransM[j].Value);
						// An empty Guid from the duplicate step is kept out of the group and the
						// output, so a branch can output fewer IDs than it received.
						if (guid_0 != Guid.Empty)
						{
							list_NewId.Add(guid_0);
						}
						;
					}
					;

					if (originalObj_Active && list_Name.Count != 0)
					{
						// Only runs when the menu switch is on, so with it off the copies are
						// still made, named and output but not grouped. An empty branch makes no
						// copy and no group.
						int index_Group = doc.Groups.Add(list_Name[0] + ResolveString(18940) + DateTime.Now.ToString());
						doc.Groups.AddToGroup(index_Group, list_NewId);
					}
					;
					// Copies go to the path of branch i in the matched ID tree; three copies from
					// path {0;1} come out as three IDs at {0;1}.
					outputIds.AppendRange(list_NewId.Select(id => new GH_Guid(id)), tree_RhinoObjID.Paths[i]);
				}
			}
			;

			// Also reached when the input is false, which re-sends the stored IDs; an empty store
			// leaves the output unset.
			if (Lanlalor_GH_Structure.TreeAllData(outputIds, true) > 0)
			{
				DA.SetDataTree(0, outputIds);
			}
			;
		}

		private Guid DuplicateAndTransform(Guid guid, Transform TransformMatrix)
		{
			Guid guid_temp = objectTable.Duplicate(guid);

			// The Guid returned by Transform is discarded; the ID returned is the one Duplicate
			// gave.
			objectTable.Transform(guid_temp, TransformMatrix, true);

			return guid_temp;
		}

		private string NameRhinoObject(Guid guid_0, int i)
		{
			// The name depends only on the branch index and is returned even when the ID is empty
			// or not found.
			string text = string.Format("Transform_Object_{0}", i);
			bool hasId = guid_0 != Guid.Empty;
			if (hasId)
			{
				RhinoObject rhinoObject = objectTable.FindId(guid_0);
				if (rhinoObject != null)
				{
					ObjectAttributes objectAttributes = rhinoObject.Attributes;
					objectAttributes.Name = text;
					objectTable.ModifyAttributes(rhinoObject, objectAttributes, true);
				}
				;
			}
			;

			return text;
		}

		#region ILanlalorUpdataInterface 成员

		/// <summary>
		/// 该函数用来实现,运行Update命令时,添加到Ghcomponent中需要更改的参数,函数在ILanlalorUpdataInterface接口类中定义，主要用来在修改代码时，更改ghcomponent端口的名称和字符.
		/// </summary>
		/// <param name="pa">更新函数需要改变的参数的列表，列表的顺序按照组建设计的修改顺序来进行添加.</param>
		public void UpdateParam(List<string> pa)
		{
			//修改组建的名称和描述
			this.Description = pa[0];

			//修改组建的输入参数端口的描述
			this.Params.Input[0].Description = pa[1];
			this.Params.Input[1].Description = pa[2];
			this.Params.Input[2].Description = pa[3];

			//修改组建输出参数端口的描述
			this.Params.Output[0].Description = pa[4];
		}

		#endregion

		protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
		{
			base.AppendAdditionalComponentMenuItems(menu);
			// The check mark shows the stored switch, which counts as on while no value has been
			// saved.
			ToolStripMenuItem toolStripMenuItem_Araignee = Menu_AppendItem(menu, "Lanlalor_Duplicate_Originalobject", new EventHandler(this.Bub_Active_Custom), true, GetValue("Bub_Button_ExchangeObject", true));
			toolStripMenuItem_Araignee.ToolTipText = paramTexts[5];
		}

		private void Bub_Active_Custom(object sender, EventArgs e)
		{
			// The undo label is chosen from the state before the flip.
			bool originalObj_Active = GetValue("Bub_Button_ExchangeObject", false);
			if (originalObj_Active)
			{
				RecordUndoEvent("Custom_Bub_Button_Hide_Original Object");
			}
			else
			{
				RecordUndoEvent("Custom_Bub_Button_Show_Original Object");
			}
			;

			// Flips the stored switch, then ExpireSolution recomputes so grouping follows the new
			// state.
			SetValue("Bub_Button_ExchangeObject", !GetValue("Bub_Button_ExchangeObject", true));

			ExpireSolution(true);
		}

		/// <summary>
		/// ValuesChanged是一个grasshopper Component的内置函数,用于记录grasshopper一些跟组件一些参数的变化情况,具体可看grasshopper SDK文档
		/// </summary>
		protected override void ValuesChanged()
		{
			// Shows the key text as the component message while grouping is on and clears it when
			// off.
			bool originalObj_Active = GetValue("Bub_Button_ExchangeObject", true);
			if (originalObj_Active)
			{
				this.Message = "Bub_Button_ExchangeObject";
			}
			else
			{
				this.Message = "";
			}
			;
		}

		protected override Bitmap Icon
		{
			get
			{
				return Properties.Resources.S4P5bcVSVF;
			}
		}

		public override GH_Exposure Exposure
		{
			get
			{
				return GH_Exposure.quarternary;
			}
		}

		public override Guid ComponentGuid
		{
			get
			{
				// Must stay fixed, since Grasshopper finds saved instances of the component by
				// this ID.
				return new Guid("16648f97-8a1a-4ce7-aab4-73995b12ef09");
			}
		}
	}
}

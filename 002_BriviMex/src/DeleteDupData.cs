/*
 * Removes or groups repeated values in one input list of Grasshopper data, where every item must
 * be a number, text, point or vector. SolveInstance finds which of these four types all items
 * share and converts the list to plain values. It then calls either a LanlalorTools delete helper,
 * which gives one list and one index list, or a group helper, which gives several groups and one
 * index list per group. The _Async variants are used when the component's task option is on. The
 * persisted "DeleteDup" value, default true, picks the mode; the context menu toggles it and
 * ValuesChanged shows it in the component message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lanlalor.Tools;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using BriviMex.Properties;

namespace BriviMex
{
   public partial class DeleteDupData : GH_TaskCapableComponent<object>, ILanlalorUpdataInterface
   {
      /// <summary>
      /// Texts are read by position in both lists: 0 description, 1 to 3 parameter descriptions, 4
      /// menu tooltip, 5 help suffix, 6 type error.
      /// </summary>
      private static List<string> ChineseTexts;
      private static List<string> EnglishTexts;
      /// <summary>
      /// The static constructor runs before this instance initializer, so both lists are already
      /// filled when DisplayChinese reads them.
      /// </summary>
      private List<string> LocalTexts = DataInteractionClass.DisplayChinese(EnglishTexts, ChineseTexts);

      /// <summary>
      /// The base constructor registers the parameters, so UpdateParam can then overwrite the
      /// English description and parameter descriptions with LocalTexts.
      /// </summary>
      public DeleteDupData() : base("DeleteDupData", "DeleteDupData", EnglishTexts[0], "Lanlalor", "List")
      {
         UpdateParam(LocalTexts);
      }

      static DeleteDupData()
      {
         EnglishTexts = new List<string>
         {
            "Removes duplicate items from a list",
            "List of objects",
            "List of objects without duplicates",
            "Dynamic index",
            "Checked: remove duplicates; unchecked: group duplicates",
            "\nThis component supports multi-threading",
            "Data type not supported; only numbers, text, points and vectors are allowed"
         };
         ChineseTexts = new List<string>
         {
            "移除清單中的重複項目",
            "物件清單",
            "移除重複項目後的物件清單",
            "動態索引",
            "勾選時移除重複項目，取消時將重複項目分組",
            "\n此元件支援多線程運算",
            "資料型態錯誤，僅支援數值、文字、點與向量"
         };
      }

      protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
      {
         // The description set here is replaced by UpdateParam in the constructor.
         pManager.AddGenericParameter("Data", "Data", ChineseTexts[1], GH_ParamAccess.list);
      }

      protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
      {
         // Both outputs use tree access because one input list can become several branches in
         // group mode.
         pManager.AddGenericParameter("Data", "Data", ChineseTexts[2], GH_ParamAccess.tree);
         pManager.AddIntegerParameter("Index", "Index", ChineseTexts[3], GH_ParamAccess.tree);
      }

      protected override void SolveInstance(IGH_DataAccess DA)
      {
         // With tasks enabled Grasshopper first calls SolveInstance in a pre-solve pass; returning
         // here starts no tasks, so all work runs in the normal pass and threading comes only from
         // the _Async helpers.
         if (InPreSolve) return;

         //建立資料
         List<IGH_Goo> d = new List<IGH_Goo>();

         //取得資料
         if (!DA.GetDataList(0, d))return;
         if (d == null) return;
         // An empty list returns before any output is set, so no data or index is written for this
         // iteration.
         if (d.Count == 0) return;

         bool deleteDup = GetValue("DeleteDup", true);
         bool useMultiThread = UseTasks;
         // idx is filled only in delete mode; index is filled by the group helper, or receives idx
         // as its single entry.
         List<int> idx = new List<int>();
         List<List<int>> index = new List<List<int>>();

         // Only the first branch whose TrueForAll test succeeds runs; a list of numbers mixed with
         // text passes no test and reaches the error branch.
         try
         {
            //DataTree 相關資料
            var path = (GH_Path)DA.ParameterTargetPath(0);

            //判斷資料形態
            if (d.TrueForAll(input => input is GH_Number))
            {
               //轉換資料
               IEnumerable<double> data = LanlalorConvert.Lanlalor_ToNumber(d, useMultiThread, 6);

               //刪除重複項目
               List<IEnumerable<double>> data2;
               // Delete mode wraps the single result in data2 so that both modes feed the same
               // output code.
               if (deleteDup)
               {
                  data2 = new List<IEnumerable<double>>();
                  IEnumerable<double> single;
                  if (useMultiThread)
                     single = LanlalorTools.DeleteDup_Async(data, ref idx);
                  else
                     single = LanlalorTools.DeleteDup(data, ref idx);
                  data2.Add(single);
                  index.Add(idx);
               }
               else
               {
                  List<List<double>> groups;
                  if (useMultiThread)
                     groups = LanlalorTools.DupGroup_Async(data, ref index);
                  else
                     groups = LanlalorTools.DupGroup(data, ref index);
                  // The new list is needed because a List<List<double>> cannot be assigned to a
                  // List<IEnumerable<double>>; the constructor copies the inner lists through the
                  // covariant IEnumerable.
                  data2 = new List<IEnumerable<double>>(groups);
               }

               //設置輸出端
               var group = from item in data2
                           select
                              from subitem in item
                              select new GH_Number(subitem);


               //整理 Index
               var gIndex = from item in index
                            select from subitem in item
                                   select new GH_Number(subitem);

               // Both trees are built from the same target path, so the data and index outputs
               // share their base path.
               DA.SetDataTree(0, Split_Curves.ListToTree_Components(group, path));
               DA.SetDataTree(1, Split_Curves.ListToTree_Components(gIndex, path));



            }
            else if (d.TrueForAll(input => input is GH_String))
            {
               //轉換資料
               IEnumerable<string> data = LanlalorConvert.Lanlalor_ToString(d, useMultiThread);

               //刪除重複項目
               List<IEnumerable<string>> data2;
               // Same delete/group split as the number branch, with values compared as strings.
               if (deleteDup)
               {
                  data2 = new List<IEnumerable<string>>();
                  IEnumerable<string> single;
                  if (useMultiThread)
                     single = LanlalorTools.DeleteDup_Async(data, ref idx);
                  else
                     single = LanlalorTools.DeleteDup(data, ref idx);
                  data2.Add(single);
                  index.Add(idx);
               }
               else
               {
                  List<List<string>> groups;
                  if (useMultiThread)
                     groups = LanlalorTools.DupGroup_Async(data, ref index);
                  else
                     groups = LanlalorTools.DupGroup(data, ref index);
                  data2 = new List<IEnumerable<string>>(groups);
               }

               //設置輸出端
               var group = from item in data2
                           select
                              from subitem in item
                              select new GH_String(subitem);

               //整理 Index
               var gIndex = from item in index
                            select from subitem in item
                                   select new GH_Number(subitem);

               // The index values are wrapped as GH_Number here, as in the other three branches.
               DA.SetDataTree(0, Split_Curves.ListToTree_Components(group, path));
               DA.SetDataTree(1, Split_Curves.ListToTree_Components(gIndex, path));

            }
            else if (d.TrueForAll(input => input is GH_Point))
            {
               //轉換資料
               IEnumerable<Point3d> data = LanlalorConvert.Lanlalor_ToPoint3d(d, useMultiThread, 6);

               //刪除重複項目
               List<IEnumerable<Point3d>> data2;
               // Points take the same path as numbers, with the same extra argument 6 passed to
               // the conversion.
               if (deleteDup)
               {
                  data2 = new List<IEnumerable<Point3d>>();
                  IEnumerable<Point3d> single;
                  if (useMultiThread)
                     single = LanlalorTools.DeleteDup_Async(data, ref idx);
                  else
                     single = LanlalorTools.DeleteDup(data, ref idx);
                  data2.Add(single);
                  index.Add(idx);
               }
               else
               {
                  List<List<Point3d>> groups;
                  if (useMultiThread)
                     groups = LanlalorTools.DupGroup_Async(data, ref index);
                  else
                     groups = LanlalorTools.DupGroup(data, ref index);
                  data2 = new List<IEnumerable<Point3d>>(groups);
               }

               //設置輸出端
               var group = from item in data2
                           select
                              from subitem in item
                              select new GH_Point(subitem);
               //整理 Index
               var gIndex = from item in index
                            select from subitem in item
                                   select new GH_Number(subitem);

               DA.SetDataTree(0, Split_Curves.ListToTree_Components(group, path));
               DA.SetDataTree(1, Split_Curves.ListToTree_Components(gIndex, path));

            }
            else if (d.TrueForAll(input => input is GH_Vector))
            {
               //轉換資料
               IEnumerable<Vector3d> data = LanlalorConvert.Lanlalor_ToVector3d(d, useMultiThread, 6);

               //刪除重複項目
               List<IEnumerable<Vector3d>> data2;
               // Vectors follow the point branch unchanged apart from the element type.
               if (deleteDup)
               {
                  data2 = new List<IEnumerable<Vector3d>>();
                  IEnumerable<Vector3d> single;
                  if (useMultiThread)
                     single = LanlalorTools.DeleteDup_Async(data, ref idx);
                  else
                     single = LanlalorTools.DeleteDup(data, ref idx);
                  data2.Add(single);
                  index.Add(idx);
               }
               else
               {
                  List<List<Vector3d>> groups;
                  if (useMultiThread)
                     groups = LanlalorTools.DupGroup_Async(data, ref index);
                  else
                     groups = LanlalorTools.DupGroup(data, ref index);
                  data2 = new List<IEnumerable<Vector3d>>(groups);
               }

               //設置輸出端
               var group = from item in data2
                           select
                              from subitem in item
                              select new GH_Vector(subitem);

               //整理 Index
               var gIndex = from item in index
                            select from subitem in item
                                   select new GH_Number(subitem);

               DA.SetDataTree(0, Split_Curves.ListToTree_Components(group, path));
               DA.SetDataTree(1, Split_Curves.ListToTree_Components(gIndex, path));



            }
            else
            {
               // The error branch writes no outputs, so nothing is sent downstream for this list.
               AddRuntimeMessage(GH_RuntimeMessageLevel.Error, LocalTexts[6]);
            }


         }
         catch (Exception ex)
         {
            throw new Exception(ex.Message);
         }

      }

      protected override void AppendAdditionalComponentMenuItems(System.Windows.Forms.ToolStripDropDown menu)
      {
         base.AppendAdditionalComponentMenuItems(menu);
         // The item's check mark shows the current stored mode, read with the same default of
         // true.
         System.Windows.Forms.ToolStripMenuItem item = Menu_AppendItem(menu, "Delete Duplicates", OnDeleteDupClick, true, GetValue("DeleteDup", true));
         item.ToolTipText = LocalTexts[4];
      }

      private void OnDeleteDupClick(object sender, EventArgs e)
      {
         // The undo label names the mode switched to, read with the same default of true as
         // elsewhere.
         if (!GetValue("DeleteDup", true))
            RecordUndoEvent("Delete Duplicates");
         else
            RecordUndoEvent("Group Duplicates");
         // The value is toggled only after the undo event has been recorded, so undo restores the
         // earlier mode.
         SetValue("DeleteDup", !GetValue("DeleteDup", true));
         // Expiring with a recompute reruns SolveInstance in the new mode.
         ExpireSolution(true);
      }

      /// <summary>
      /// Keeps the component's message label in step with the stored flag: "DeleteDup" for removal,
      /// "DupGroup" for grouping.
      /// </summary>
      protected override void ValuesChanged()
      {
         //是否只移除重複項目
         if (GetValue("DeleteDup", true))
         {
            Message = "DeleteDup";
         }
         else
         {
            Message = "DupGroup";
         }

      }

      /// <summary>
      /// Only entries 0 to 3 of pa are used here; index 1 describes the input, and 2 and 3 describe
      /// the two outputs in registration order.
      /// </summary>
      public void UpdateParam(List<string> pa)
      {
         Description = pa[0];
         Params.Input[0].Description = pa[1];
         Params.Output[0].Description = pa[2];
         Params.Output[1].Description = pa[3];
      }

      public override GH_Exposure Exposure => GH_Exposure.tertiary;

      protected override string HelpDescription
      {
         get
         {
            // Entry 5 begins with a newline, so the multithreading note appears on its own line
            // under the description.
            return this.Description + LocalTexts[5];
         }
      }
      protected override System.Drawing.Bitmap Icon => Resources._222_DeleteDup;

      /// <summary>
      /// This GUID identifies the component in saved definitions; changing it stops existing files
      /// from finding this component.
      /// </summary>
      public override Guid ComponentGuid => new Guid("{aeaf3a59-51cf-4484-9ed4-15010351580c}");
   }
}

/*
 * Keeps named sets of Rhino object IDs inside a Grasshopper component and outputs the sets the
 * user selects for output. Each solve gathers the flattened input IDs into InGuides, and SaveGuids
 * opens a modal window in which the user can store that input under a name in GuidStore, choose
 * stored sets for output in SavedGuids, or remove sets. When an input ID is a control point
 * (grip), the stored set holds the grip's owner object ID instead. GripPositionStore and
 * GripIndexStore record the list position and grip number under the same name, so choosing the set
 * later can swap in the owner's current grip ID. Write and Read keep all four dictionaries as
 * numbered chunks in the Grasshopper file, and SolveInstance outputs SavedGuids as a tree. The
 * nested SaveDialog, WindowHolder and ObjectPicker classes hold the window controls and pass the
 * component into the event handlers.
 */
using Lanlalor.Data;
using BriviMex.Properties;
using GH_IO.Serialization;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace BriviMex
{
    /// <summary>
    /// Save guid on GH document and retrieve it
    /// </summary>
    public partial class SaveGuid : GH_Component,ILanlalorUpdataInterface
    {
        /// <summary>
        /// Two parallel lists of twelve UI texts, filled by the static constructor and passed to
        /// DataInteractionClass.DisplayChinese, whose result becomes UpdataParam.
        /// </summary>
        private static List<string> DefaultParam;
        private static List<string> DefaultParamAlt;

        /// <summary>
        /// The static constructor has run before any instance field initializer, so both lists are
        /// set here. The code reads entries 0 to 5 and 7 to 10 of the result, so it must hold at
        /// least eleven entries.
        /// </summary>
        private List<string> UpdataParam = DataInteractionClass.DisplayChinese(DefaultParam, DefaultParamAlt);
        // 直前の計算で入力されたGuid
        private List<GH_Guid> InGuides = new List<GH_Guid>();
        // 名前ごとに登録したGuidのセット
        private Dictionary<string, GH_Structure<GH_Guid>> GuidStore = new Dictionary<string, GH_Structure<GH_Guid>>();
        // 出力用に選択されたセット
        private Dictionary<string, GH_Structure<GH_Guid>> SavedGuids = new Dictionary<string, GH_Structure<GH_Guid>>();
        // 制御点の番号と入力リスト内の位置
        private Dictionary<string, GH_Structure<GH_Integer>> GripIndexStore = new Dictionary<string, GH_Structure<GH_Integer>>();
        /// <summary>
        /// For each set name, GripPositionStore holds the input-list positions that held grips, and
        /// GripIndexStore holds the grip numbers in the same order. Example: input [A, grip 3 of
        /// curve C, B] is stored in GuidStore as [A, C, B], with positions [1] and indices [3].
        /// </summary>
        private Dictionary<string, GH_Structure<GH_Integer>> GripPositionStore = new Dictionary<string, GH_Structure<GH_Integer>>();
        // 登録中のセット名
        private string EntryName = string.Empty;

        /// <summary>
        /// DefaultParam[0] is readable here because C# runs the static constructor before the first
        /// instance is created.
        /// </summary>
        public SaveGuid() : base("SaveGuid", "SaveGuid", DefaultParam[0], "Lanlalor", "Document")
        {
            // Copies the chosen texts onto the component and its one input and one output
            // parameter. Index 0 on both sides must already exist at this point.
            UpdateParam(UpdataParam);
        }

        /// <summary>
        /// The ids are keys into StringTable and are used as they stand. Reordering either list
        /// changes which text each UpdataParam index shows.
        /// </summary>
        static SaveGuid()
        {
            DefaultParamAlt = new List<string>
            {
                LookupString(42994),
                LookupString(43070),
                LookupString(43090),
                LookupString(43114),
                LookupString(43280),
                LookupString(43308),
                LookupString(43320),
                LookupString(43332),
                LookupString(43356),
                LookupString(43384),
                LookupString(43396),
                LookupString(43432)
            };
            DefaultParam = new List<string>
            {
                LookupString(43456),
                LookupString(41032),
                LookupString(43644),
                LookupString(43686),
                LookupString(44192),
                LookupString(44252),
                LookupString(44292),
                LookupString(44320),
                LookupString(44384),
                LookupString(44494),
                LookupString(44540),
                LookupString(44650)
            };
        }

        /// <summary>
        /// The setter only swaps the list. The visible descriptions change only when UpdateParam is
        /// called with the new list.
        /// </summary>
        public List<string> GetParam
        {
            get
            {
                return UpdataParam;
            }
            set
            {
                UpdataParam = value;
            }
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // The input is optional, so the component solves with nothing connected. Flatten
            // mapping merges all input branches into one list, which is the list the stored grip
            // positions index into.
            pManager.AddParameter(new Param_Guid(), "Guides", "Gs", DefaultParam[1], GH_ParamAccess.list);
            pManager[0].Optional = true;
            pManager[0].DataMapping = GH_DataMapping.Flatten;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // Tree access lets several stored sets leave through the one output at the same time.
            pManager.AddParameter(new Param_Guid(), "Guides", "Gs", DefaultParam[2], GH_ParamAccess.tree);
        }

        /// <summary>
        /// The input is only recorded for the dialog to use. The output comes from SavedGuids, so
        /// connecting new IDs does not change the output until a set is saved and chosen.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            try
            {
                // GetDataList appends to InGuides, which BeforeSolveInstance has emptied, so the
                // list holds only this solve's input.
                bool success = DA.GetDataList(0, InGuides);
                if (InGuides == null && !success)
                {
                    throw new Exception(UpdataParam[10]);
                }
            }
            catch (Exception ex)
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, ex.Message);
            }
            finally
            {
                // Runs in finally so the output is set even when an error message was added above.
                // When no set is chosen, an empty tree replaces any earlier output.
                if (SavedGuids != null && SavedGuids.Count != 0)
                {
                    // 保存済みデータをツリー状に格納
                    DA.SetDataTree(0, LanlalorDataTree.ListToTree<GH_Guid>(SavedGuids.Values));
                }
                else
                {
                    // 保存データがなかった場合は空のツリー
                    DA.SetDataTree(0, new GH_Structure<GH_Guid>());
                }
            }
        }

        /// <summary>
        /// Builds the set manager window in code and shows it modally. Its handlers in SaveDialog
        /// and WindowHolder change the component's dictionaries and close the window, after which
        /// it is disposed.
        /// </summary>
        public void SaveGuids()
        {
            WindowHolder holder = new WindowHolder();
            holder.Owner = this;
            holder.Window = new Form();
            try
            {
                SaveDialog dialog = new SaveDialog();
                dialog.Holder = holder;
                Label nameIconLabel = new Label();
                Label nameLabel = new Label();
                dialog.tBox = new TextBox();
                dialog.bBut1 = new Button();
                Button closeButton = new Button();
                dialog.listView1 = new ListView();

                // Each control is placed at an offset from the window's Location, measured before
                // the window is shown.
                holder.Window.Size = new Size(530, 560);
                Point location = holder.Window.Location;

                nameIconLabel.Location = new Point(location.X + 20, location.Y + 14);
                nameIconLabel.Size = new Size(16, 16);
                nameIconLabel.Image = Resources.RHs51L9nJ5();
                nameIconLabel.ImageAlign = ContentAlignment.MiddleCenter;
                holder.Window.Controls.Add(nameIconLabel);

                nameLabel.Location = new Point(location.X + 36, location.Y + 10);
                nameLabel.Size = new Size(150, 25);
                nameLabel.Font = new Font(LookupString(42430), 10f, FontStyle.Regular);
                nameLabel.Text = LookupString(42464);
                holder.Window.Controls.Add(nameLabel);

                dialog.tBox.Location = new Point(location.X + 20, location.Y + 40);
                dialog.tBox.Size = new Size(470, 40);
                // Each change of the name text re-checks whether the pick button may be enabled.
                dialog.tBox.TextChanged += new EventHandler(dialog.OnNameTextChanged);
                holder.Window.Controls.Add(dialog.tBox);

                dialog.bBut1.Location = new Point(location.X + 305, location.Y + 70);
                dialog.bBut1.Size = new Size(90, 30);
                dialog.bBut1.Font = new Font(LookupString(42430), 10f, FontStyle.Regular);
                dialog.bBut1.Text = LookupString(33152);
                // Starts disabled and stays so until the name box holds text other than null
                // characters, as checked in OnNameTextChanged.
                dialog.bBut1.Enabled = false;
                dialog.bBut1.Click += new EventHandler(dialog.OnPickObjectsClick);
                holder.Window.Controls.Add(dialog.bBut1);

                closeButton.Location = new Point(location.X + 400, location.Y + 70);
                closeButton.Size = new Size(90, 30);
                closeButton.Font = new Font(LookupString(42430), 10f, FontStyle.Regular);
                closeButton.Text = LookupString(42498);
                closeButton.Click += new EventHandler(holder.OnCloseClick);
                holder.Window.Controls.Add(closeButton);

                Label listIconLabel = new Label();
                listIconLabel.Location = new Point(location.X + 20, location.Y + 129);
                listIconLabel.Size = new Size(16, 16);
                listIconLabel.Image = Resources.MpkH2nsn4k();
                listIconLabel.ImageAlign = ContentAlignment.MiddleCenter;
                holder.Window.Controls.Add(listIconLabel);

                Label listLabel = new Label();
                listLabel.Location = new Point(location.X + 36, location.Y + 125);
                listLabel.Size = new Size(150, 25);
                listLabel.Font = new Font(LookupString(42430), 10f, FontStyle.Regular);
                listLabel.Text = LookupString(42514);
                holder.Window.Controls.Add(listLabel);

                dialog.listView1.View = View.Details;
                dialog.listView1.Location = new Point(location.X + 20, location.Y + 155);
                dialog.listView1.Size = new Size(470, 300);
                dialog.listView1.GridLines = true;
                dialog.listView1.FullRowSelect = true;
                // The three columns are row number, set name and item count. Save and remove read
                // the set name back from SubItems[1], so the name column must stay second.
                dialog.listView1.Columns.Add(LookupString(9796), 60, HorizontalAlignment.Center);
                dialog.listView1.Columns.Add(LookupString(18814), 250, HorizontalAlignment.Center);
                dialog.listView1.Columns.Add(LookupString(42554), 160, HorizontalAlignment.Center);
                // The same array is refilled for each row. Each ListViewItem builds its subitems
                // from the strings when it is constructed.
                string[] rowTexts = new string[3];
                int rowNumber = 0;
                foreach (string key in GuidStore.Keys)
                {
                    rowTexts[0] = rowNumber.ToString();
                    rowTexts[1] = key;
                    // Count() enumerates the stored tree, so the third column shows how many IDs
                    // the set holds.
                    rowTexts[2] = GuidStore[key].Count().ToString();
                    ListViewItem value = new ListViewItem(rowTexts);
                    dialog.listView1.Items.Add(value);
                    rowNumber++;
                }

                holder.Window.Controls.Add(dialog.listView1);

                Button saveButton = new Button();
                saveButton.Location = new Point(location.X + 305, location.Y + 460);
                saveButton.Size = new Size(90, 30);
                saveButton.Font = new Font(LookupString(42430), 10f, FontStyle.Regular);
                saveButton.Text = LookupString(29464);
                holder.Window.Controls.Add(saveButton);
                saveButton.Click += new EventHandler(dialog.OnSaveClick);

                Button removeButton = new Button();
                removeButton.Location = new Point(location.X + 400, location.Y + 460);
                removeButton.Size = new Size(90, 30);
                removeButton.Font = new Font(LookupString(42430), 10f, FontStyle.Regular);
                removeButton.Text = LookupString(9816);
                holder.Window.Controls.Add(removeButton);
                removeButton.Click += new EventHandler(dialog.OnRemoveClick);

                holder.Window.Text = LookupString(33164);
                holder.Window.Icon = System.Drawing.Icon.FromHandle(Resources.HvgwjvfJjg().GetHicon());
                holder.Window.MinimizeBox = false;
                holder.Window.MaximizeBox = false;
                holder.Window.FormBorderStyle = FormBorderStyle.FixedSingle;
                holder.Window.StartPosition = FormStartPosition.CenterScreen;
                // Blocks until a handler or the title bar closes the window. The dictionaries have
                // already been changed by the handlers when this returns.
                holder.Window.ShowDialog();
                holder.Window.FormClosed += new FormClosedEventHandler(OnSaveFormClosed);
            }
            finally
            {
                // Disposes the window and its controls whether ShowDialog returned normally or
                // threw.
                if (holder.Window != null)
                {
                    holder.Window.Dispose();
                }
            }
        }

        /// <summary>
        /// Attached to the overwrite confirmation form, so the pending name is cleared whether the
        /// user applied or cancelled.
        /// </summary>
        private void OnPickerFormClosed(object sender, FormClosedEventArgs e)
        {
            EntryName = string.Empty;
        }

        private void OnSaveFormClosed(object sender, FormClosedEventArgs e)
        {
            EntryName = string.Empty;
        }

        /// <summary>
        /// 登録済みデータをListViewに表示する
        /// </summary>
        /// <param name="tree">保存したGuidのDictionary</param>
        /// <param name="listView1">登録済みデータリスト</param>
        private void RefreshList(ListView listView1, Dictionary<string, GH_Structure<GH_Guid>> tree)
        {
            listView1.Clear();
            string[] intempre21 = new string[3];
            var num = 0;
            // キーを回して、ListViewのItemを作成
            foreach (var key in tree.Keys)
            {
                intempre21[0] = num.ToString();
                intempre21[1] = key;
                intempre21[2] = tree[key].Count().ToString();

                System.Windows.Forms.ListViewItem col = new ListViewItem(intempre21);
                listView1.Items.Add(col);
                num += 1;
            }
        }

        /// <summary>
        /// Empties InGuides before GetDataList appends to it, so IDs do not pile up across solves.
        /// Also drops any pending set name.
        /// </summary>
        protected override void BeforeSolveInstance()
        {
            InGuides.Clear();
            EntryName = string.Empty;
        }

        /// <summary>
        /// Each dictionary entry goes into its own chunk, named by a shared chunk id and numbered
        /// 0, 1, 2 and so on. The entry's key is stored as a string and its tree in a sub-chunk.
        /// Read depends on these numbers having no gaps.
        /// </summary>
        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            int guidIndex = 0;
            foreach (KeyValuePair<string, GH_Structure<GH_Guid>> current in GuidStore)
            {
                GH_IWriter chunk = writer.CreateChunk(LookupString(42578), guidIndex);
                guidIndex++;
                chunk.SetString(LookupString(42598), current.Key);
                GH_IWriter dataChunk = chunk.CreateChunk(LookupString(42610));
                // GH_Structure writes its own paths and items into the sub-chunk, and Read
                // restores the tree from it.
                current.Value.Write(dataChunk);
            }

            int savedIndex = 0;
            foreach (KeyValuePair<string, GH_Structure<GH_Guid>> current in SavedGuids)
            {
                GH_IWriter chunk = writer.CreateChunk(LookupString(42624), savedIndex);
                savedIndex++;
                chunk.SetString(LookupString(42648), current.Key);
                GH_IWriter dataChunk = chunk.CreateChunk(LookupString(42660));
                current.Value.Write(dataChunk);
            }

            int gripIndex = 0;
            foreach (KeyValuePair<string, GH_Structure<GH_Integer>> current in GripIndexStore)
            {
                GH_IWriter chunk = writer.CreateChunk(LookupString(42692), gripIndex);
                gripIndex++;
                chunk.SetString(LookupString(42724), current.Key);
                GH_IWriter dataChunk = chunk.CreateChunk(LookupString(42736));
                current.Value.Write(dataChunk);
            }

            int positionIndex = 0;
            foreach (KeyValuePair<string, GH_Structure<GH_Integer>> current in GripPositionStore)
            {
                GH_IWriter chunk = writer.CreateChunk(LookupString(42776), positionIndex);
                positionIndex++;
                chunk.SetString(LookupString(42812), current.Key);
                GH_IWriter dataChunk = chunk.CreateChunk(LookupString(42824));
                current.Value.Write(dataChunk);
            }

            // The component's own data is written after the four stores.
            return base.Write(writer);
        }

        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            // Each store is cleared before loading, so reading replaces the contents rather than
            // merging them. Keys come from a dictionary at write time, so Add sees no duplicates.
            GuidStore.Clear();
            // Stops at the first missing chunk number. The int.MaxValue bound only limits the
            // loop.
            for (int i = 0; i < int.MaxValue; i++)
            {
                // The chunk name must use the same string id as Write, or nothing is found and the
                // store stays empty.
                GH_IReader chunk = reader.FindChunk(LookupString(42578), i);
                if (chunk == null)
                {
                    break;
                }

                string key = chunk.GetString(LookupString(42598));
                GH_IReader dataChunk = chunk.FindChunk(LookupString(42610));
                GH_Structure<GH_Guid> structure = new GH_Structure<GH_Guid>();
                structure.Read(dataChunk);
                GuidStore.Add(key, structure);
            }

            SavedGuids.Clear();
            for (int i = 0; i < int.MaxValue; i++)
            {
                GH_IReader chunk = reader.FindChunk(LookupString(42624), i);
                if (chunk == null)
                {
                    break;
                }

                string key = chunk.GetString(LookupString(42648));
                GH_IReader dataChunk = chunk.FindChunk(LookupString(42660));
                GH_Structure<GH_Guid> structure = new GH_Structure<GH_Guid>();
                structure.Read(dataChunk);
                SavedGuids.Add(key, structure);
            }

            GripIndexStore.Clear();
            for (int i = 0; i < int.MaxValue; i++)
            {
                GH_IReader chunk = reader.FindChunk(LookupString(42692), i);
                if (chunk == null)
                {
                    break;
                }

                string key = chunk.GetString(LookupString(42724));
                GH_IReader dataChunk = chunk.FindChunk(LookupString(42736));
                GH_Structure<GH_Integer> structure = new GH_Structure<GH_Integer>();
                structure.Read(dataChunk);
                GripIndexStore.Add(key, structure);
            }

            GripPositionStore.Clear();
            for (int i = 0; i < int.MaxValue; i++)
            {
                GH_IReader chunk = reader.FindChunk(LookupString(42776), i);
                if (chunk == null)
                {
                    break;
                }

                string key = chunk.GetString(LookupString(42812));
                GH_IReader dataChunk = chunk.FindChunk(LookupString(42824));
                GH_Structure<GH_Integer> structure = new GH_Structure<GH_Integer>();
                structure.Read(dataChunk);
                GripPositionStore.Add(key, structure);
            }

            return base.Read(reader);
        }

        /// <summary>
        /// 右クリックメニューの追加
        /// </summary>
        /// <param name="menu"></param>
        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            base.AppendAdditionalComponentMenuItems(menu);

            // Adds a checked item for a boolean kept in the component's value table, with a
            // default of true. While it is on, the save handlers show a confirmation message after
            // storing a set.
            ToolStripMenuItem item = Menu_AppendItem(menu, LookupString(42862), new EventHandler(OnToggleMenuClick), true, this.GetValue(LookupString(42862), true));
            item.ToolTipText = UpdataParam[7];
        }

        private void OnToggleMenuClick(object sender, EventArgs e)
        {
            // Records an undo step named after the current state before the value is flipped, so
            // undo restores the previous state.
            bool enabled = this.GetValue(LookupString(42862), false);
            if (!enabled)
            {
                RecordUndoEvent(LookupString(42898));
            }
            else
            {
                RecordUndoEvent(LookupString(42862));
            }

            this.SetValue(LookupString(42862), !this.GetValue(LookupString(42862), true));
            // Re-solves so the canvas and menu pick up the new value.
            ExpireSolution(true);
        }

        /// <summary>
        /// HelpデータをUIに反映する
        /// </summary>
        /// <param name="pa">Component用のText</param>
        public void UpdateParam(List<string> pa)
        {
            // Uses entry 0 for the component description, 1 for the input and 2 for the output.
            // The list must hold at least three entries.
            base.Description = pa[0];
            base.Params.Input[0].Description = pa[1];
            base.Params.Output[0].Description = pa[2];
        }

        public override void CreateAttributes()
        {
            // The component is drawn with the plugin's own attributes class instead of the default
            // one.
            m_attributes = new ComponentCanvasRendering.CustomComponentAttributes(this);
        }

        protected override string HelpDescription
        {
            get
            {
                // The help text is the component description followed by UpdataParam[3].
                return base.Description + UpdataParam[3];
            }
        }
        protected override Bitmap Icon
        {
            get
            {
                return Resources.sL45gGf6sQ();
            }
        }
        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.primary;
            }
        }
        public override Guid ComponentGuid
        {
            get
            {
                // Grasshopper identifies the component type in saved files by this ID, so the
                // looked-up string must stay the same.
                return new Guid(LookupString(42918));
            }
        }

        /// <summary>
        /// All UI texts, chunk names, value-table keys and the component ID are resolved here from
        /// integer ids in the plugin's string table.
        /// </summary>
        internal static string LookupString(int id)
        {
            return StringTable.Default.p3FUn4AA20(id);
        }

        /// <summary>
        /// Holds the controls that the handlers need. Through Holder it reaches both the window to
        /// close and the component whose stores it edits.
        /// </summary>
        private sealed class SaveDialog
        {
            internal WindowHolder Holder;
            internal TextBox tBox;
            internal Button bBut1;
            internal ListView listView1;

            internal void OnNameTextChanged(object sender, EventArgs e)
            {
                // Null characters are removed before the length test, so a name made only of them
                // counts as empty.
                bool empty = LanlalorString.DeleteNullChar(tBox.Text).Length == 0;
                if (!empty)
                {
                    bBut1.Enabled = true;
                }
                else
                {
                    bBut1.Enabled = false;
                }
            }

            /// <summary>
            /// Stores the last solve's input under the typed name. With no input it shows
            /// UpdataParam[4] and closes. With an empty name it does nothing. With a taken name it
            /// asks for confirmation through ObjectPicker and then closes. Otherwise it adds a new
            /// set along with its grip positions.
            /// </summary>
            internal void OnPickObjectsClick(object sender, EventArgs e)
            {
                SaveGuid owner = Holder.Owner;
                if (owner.InGuides == null || owner.InGuides.Count == 0)
                {
                    MessageBox.Show(owner.UpdataParam[4]);
                    Holder.Window.Close();
                    return;
                }

                // The cleaned name stays in EntryName, so that ObjectPicker.OnApplyClick can read
                // it if confirmation is needed.
                owner.EntryName = LanlalorString.DeleteNullChar(tBox.Text);
                if (owner.EntryName == string.Empty || LanlalorString.DeleteNullChar(owner.EntryName).Length == 0)
                {
                    return;
                }

                if (owner.GuidStore.ContainsKey(owner.EntryName))
                {
                    // 同名データがある場合は上書き確認
                    ObjectPicker picker = new ObjectPicker();
                    picker.Dialog = this;
                    picker.PickerForm = new Form();
                    try
                    {
                        picker.PickerForm.Size = new Size(400, 160);
                        Point location = picker.PickerForm.Location;

                        Label message = new Label();
                        message.Location = new Point(location.X + 20, location.Y + 10);
                        message.Size = new Size(340, 50);
                        message.Font = new Font(LookupString(42430), 10f, FontStyle.Regular);
                        message.AutoSize = false;
                        message.Text = owner.UpdataParam[8];
                        picker.PickerForm.Controls.Add(message);

                        Button applyButton = new Button();
                        applyButton.Location = new Point(location.X + 175, location.Y + 70);
                        applyButton.Size = new Size(90, 30);
                        applyButton.Font = new Font(LookupString(42430), 10f, FontStyle.Regular);
                        applyButton.Text = LookupString(55262);
                        applyButton.Click += new EventHandler(picker.OnApplyClick);
                        picker.PickerForm.Controls.Add(applyButton);

                        Button closeButton = new Button();
                        closeButton.Location = new Point(location.X + 270, location.Y + 70);
                        closeButton.Size = new Size(90, 30);
                        closeButton.Font = new Font(LookupString(42430), 10f, FontStyle.Regular);
                        closeButton.Text = LookupString(55272);
                        closeButton.Click += new EventHandler(picker.OnPickerClosed);
                        picker.PickerForm.Controls.Add(closeButton);

                        picker.PickerForm.Text = LookupString(33164);
                        picker.PickerForm.Icon = System.Drawing.Icon.FromHandle(Resources.HvgwjvfJjg().GetHicon());
                        picker.PickerForm.MinimizeBox = false;
                        picker.PickerForm.MaximizeBox = false;
                        picker.PickerForm.FormBorderStyle = FormBorderStyle.FixedSingle;
                        picker.PickerForm.StartPosition = FormStartPosition.CenterScreen;
                        // Whether the user applies or cancels, closing this form clears EntryName
                        // on the component.
                        picker.PickerForm.FormClosed += new FormClosedEventHandler(owner.OnPickerFormClosed);
                        picker.PickerForm.ShowDialog();
                    }
                    finally
                    {
                        if (picker.PickerForm != null)
                        {
                            picker.PickerForm.Dispose();
                        }
                    }

                    // After the confirmation closes, either way, the manager window closes too.
                    Holder.Window.Close();
                    return;
                }

                GH_Structure<GH_Guid> guids = new GH_Structure<GH_Guid>();
                GH_Structure<GH_Integer> gripIndices = new GH_Structure<GH_Integer>();
                GH_Structure<GH_Integer> gripPositions = new GH_Structure<GH_Integer>();
                List<GH_Integer> indexList = new List<GH_Integer>();
                List<GH_Integer> positionList = new List<GH_Integer>();
                // A copy of the input is edited, so InGuides keeps the grip IDs for a further save
                // before the next solve.
                List<GH_Guid> inGuides = new List<GH_Guid>(owner.InGuides);
                int count = owner.InGuides.Count;
                for (int i = 0; i < count; i++)
                {
                    // Each ID is looked up in the active Rhino document. IDs that are not found,
                    // or are not grips, are kept as they are.
                    Rhino.DocObjects.RhinoObject obj = Rhino.RhinoDoc.ActiveDoc.Objects.FindId(owner.InGuides[i].Value);
                    if (obj is Rhino.DocObjects.GripObject)
                    {
                        // 制御点の場合は親オブジェクトのGuidと制御点番号を保存
                        Rhino.DocObjects.GripObject grip = obj as Rhino.DocObjects.GripObject;
                        Guid ownerId = grip.OwnerId;
                        // The owner ID replaces the grip ID in a copy of the input list, so
                        // InGuides keeps the grip for a further save before the next solve.
                        inGuides[i] = new GH_Guid(ownerId);
                        // Position i and grip number are appended in step, so entry k of both
                        // lists describes the same grip. Example: InGuides [A, g, B] with g as
                        // grip 3 of curve C gives [A, C, B], positions [1] and indices [3].
                        positionList.Add(new GH_Integer(i));
                        indexList.Add(new GH_Integer(grip.Index));
                    }
                }

                guids.AppendRange(inGuides);
                // Add cannot collide here because a taken name was sent to the confirmation path
                // above.
                owner.GuidStore.Add(owner.EntryName, guids);
                gripPositions.AppendRange(positionList);
                gripIndices.AppendRange(indexList);

                // When the new set holds no grips, the grip stores are left as they were; the name
                // is new to GuidStore, and removing or replacing a set clears its grip entries.
                if (!gripPositions.IsEmpty)
                {
                    if (owner.GripPositionStore.ContainsKey(owner.EntryName))
                    {
                        owner.GripPositionStore[owner.EntryName] = gripPositions;
                    }
                    else
                    {
                        owner.GripPositionStore.Add(owner.EntryName, gripPositions);
                    }
                }

                if (!gripIndices.IsEmpty)
                {
                    if (owner.GripIndexStore.ContainsKey(owner.EntryName))
                    {
                        owner.GripIndexStore[owner.EntryName] = gripIndices;
                    }
                    else
                    {
                        owner.GripIndexStore.Add(owner.EntryName, gripIndices);
                    }
                }

                owner.EntryName = string.Empty;
                // The confirmation message appears only while the menu toggle is on, which is its
                // default.
                if (owner.GetValue(LookupString(42862), true))
                {
                    MessageBox.Show(owner.UpdataParam[5]);
                }

                Holder.Window.Close();
            }

            internal void OnSaveClick(object sender, EventArgs e)
            {
                // Replaces the output selection with the sets selected in the list and puts
                // current grip IDs back where grips were stored. In finally it re-solves, so the
                // output updates even after an error or an empty selection, which leaves no
                // output.
                SaveGuid owner = Holder.Owner;
                try
                {
                    try
                    {
                        // Cleared before the selection is checked, so pressing save with nothing
                        // selected empties the output.
                        owner.SavedGuids.Clear();
                        ListView.SelectedListViewItemCollection selected = listView1.SelectedItems;
                        if (selected.Count == 0)
                        {
                            Holder.Window.Close();
                            return;
                        }

                        foreach (ListViewItem item in selected)
                        {
                            string key = item.SubItems[1].Text;
                            // A set lacking any of the three entries is output as it is stored,
                            // with owner IDs left in place of grips.
                            if (!owner.GuidStore.ContainsKey(key) || !owner.GripIndexStore.ContainsKey(key) || !owner.GripPositionStore.ContainsKey(key))
                            {
                                owner.SavedGuids.Add(key, owner.GuidStore[key]);
                                continue;
                            }

                            GH_Structure<GH_Guid> guidTree = owner.GuidStore[key];
                            GH_Structure<GH_Integer> indexTree = owner.GripIndexStore[key];
                            GH_Structure<GH_Integer> positionTree = owner.GripPositionStore[key];
                            // The three trees are turned into lists. Position i in positionList
                            // pairs with grip number i in indexList, and its value indexes into
                            // guidList.
                            List<GH_Integer> indexList = LanlalorDataTree.ListToList<GH_Integer>(indexTree.Branches);
                            List<GH_Guid> guidList = LanlalorDataTree.ListToList<GH_Guid>(guidTree.Branches);
                            List<GH_Integer> positionList = LanlalorDataTree.ListToList<GH_Integer>(positionTree.Branches);
                            int count = positionList.Count;
                            for (int i = 0; i < count; i++)
                            {
                                // 親オブジェクトから制御点のGuidを取り出す
                                int position = positionList[i].Value;
                                GH_Guid ownerGuid = guidList[position];
                                Rhino.DocObjects.RhinoObject obj = Rhino.RhinoDoc.ActiveDoc.Objects.FindId(ownerGuid.Value);
                                // FindId returns null when the owner object was deleted from the
                                // document, and GetGrips returns null when grips are not turned
                                // on; both cases are skipped here and keep the stored owner ID.
                                Rhino.DocObjects.GripObject[] grips = obj?.GetGrips();
                                if (grips == null)
                                {
                                    continue;
                                }

                                int gripIndex = indexList[i].Value;
                                // A stored grip number past the end of the object's current grips
                                // falls back to the last grip. Example: stored number 5 with four
                                // grips now present gives grips[3].
                                Rhino.DocObjects.GripObject grip = gripIndex < grips.Length ? grips[gripIndex] : grips.Last();
                                // Puts the current grip ID at the position where the owner ID was
                                // stored.
                                guidList[position] = new GH_Guid(grip.Id);
                            }

                            // The restored IDs are output as a new tree under the same set name.
                            GH_Structure<GH_Guid> restored = new GH_Structure<GH_Guid>();
                            restored.AppendRange(guidList);
                            owner.SavedGuids.Add(key, restored);
                        }

                        Holder.Window.Close();
                    }
                    catch (Exception ex)
                    {
                        // The error appears on the component, and the window still closes.
                        owner.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, ex.Message);
                        Holder.Window.Close();
                    }
                }
                finally
                {
                    owner.ExpireSolution(true);
                }
            }

            /// <summary>
            /// Deletes each selected set from the list and from all four stores, then closes the
            /// window and re-solves so the output drops it. With nothing selected it only closes.
            /// </summary>
            internal void OnRemoveClick(object sender, EventArgs e)
            {
                SaveGuid owner = Holder.Owner;
                ListView.SelectedListViewItemCollection selected = listView1.SelectedItems;
                if (selected.Count == 0)
                {
                    Holder.Window.Close();
                    return;
                }

                foreach (ListViewItem item in selected)
                {
                    string key = item.SubItems[1].Text;
                    listView1.Items.Remove(item);
                    // The grip stores are cleared for the key too, so a set saved later under the
                    // same name is not paired with this set's control points.
                    if (owner.GuidStore.ContainsKey(key))
                    {
                        owner.GuidStore.Remove(key);
                    }

                    if (owner.SavedGuids.ContainsKey(key))
                    {
                        owner.SavedGuids.Remove(key);
                    }

                    owner.GripIndexStore.Remove(key);
                    owner.GripPositionStore.Remove(key);
                }

                Holder.Window.Close();
                owner.ExpireSolution(true);
            }
        }

        /// <summary>
        /// Links the modal window to the component. The close button clears any pending name before
        /// closing.
        /// </summary>
        private sealed class WindowHolder
        {
            internal Form Window;
            internal SaveGuid Owner;

            internal void OnCloseClick(object sender, EventArgs e)
            {
                Owner.EntryName = string.Empty;
                Window.Close();
            }
        }

        /// <summary>
        /// Backs the overwrite confirmation. It depends on OnPickObjectsClick having set EntryName
        /// to the taken name before showing PickerForm.
        /// </summary>
        private sealed class ObjectPicker
        {
            internal SaveDialog Dialog;
            internal Form PickerForm;

            /// <summary>
            /// Rebuilds the set from InGuides the same way a new save does, then replaces the set
            /// stored under EntryName.
            /// </summary>
            internal void OnApplyClick(object obj, EventArgs args)
            {
                SaveGuid owner = Dialog.Holder.Owner;
                GH_Structure<GH_Guid> guids = new GH_Structure<GH_Guid>();
                GH_Structure<GH_Integer> gripIndices = new GH_Structure<GH_Integer>();
                GH_Structure<GH_Integer> gripPositions = new GH_Structure<GH_Integer>();
                List<GH_Integer> indexList = new List<GH_Integer>();
                List<GH_Integer> positionList = new List<GH_Integer>();
                List<GH_Guid> inGuides = new List<GH_Guid>(owner.InGuides);
                int count = owner.InGuides.Count;
                for (int i = 0; i < count; i++)
                {
                    Rhino.DocObjects.RhinoObject rhinoObject = Rhino.RhinoDoc.ActiveDoc.Objects.FindId(owner.InGuides[i].Value);
                    if (rhinoObject is Rhino.DocObjects.GripObject)
                    {
                        Rhino.DocObjects.GripObject grip = rhinoObject as Rhino.DocObjects.GripObject;
                        Guid ownerId = grip.OwnerId;
                        inGuides[i] = new GH_Guid(ownerId);
                        positionList.Add(new GH_Integer(i));
                        indexList.Add(new GH_Integer(grip.Index));
                    }
                }

                gripPositions.AppendRange(positionList);
                gripIndices.AppendRange(indexList);
                guids.AppendRange(inGuides);
                // The indexer replaces the existing set under this name.
                owner.GuidStore[owner.EntryName] = guids;

                if (!gripPositions.IsEmpty)
                {
                    if (owner.GripPositionStore.ContainsKey(owner.EntryName))
                    {
                        owner.GripPositionStore[owner.EntryName] = gripPositions;
                    }
                    else
                    {
                        owner.GripPositionStore.Add(owner.EntryName, gripPositions);
                    }
                }
                else
                {
                    // A replacing set with no control points drops the grips of the set it
                    // replaces.
                    owner.GripPositionStore.Remove(owner.EntryName);
                }

                if (!gripIndices.IsEmpty)
                {
                    if (owner.GripIndexStore.ContainsKey(owner.EntryName))
                    {
                        owner.GripIndexStore[owner.EntryName] = gripIndices;
                    }
                    else
                    {
                        owner.GripIndexStore.Add(owner.EntryName, gripIndices);
                    }
                }
                else
                {
                    // As with positions, a replacing set with no grips drops the old grip numbers,
                    // so the two grip stores stay paired.
                    owner.GripIndexStore.Remove(owner.EntryName);
                }

                PickerForm.Close();
                // The pending name is cleared after the stores have been updated. The closing
                // handler clears it as well.
                owner.EntryName = string.Empty;
                if (owner.GetValue(LookupString(42862), true))
                {
                    // Uses UpdataParam[9], so the message for a replaced set differs from the one
                    // for a new set.
                    MessageBox.Show(owner.UpdataParam[9]);
                }
            }

            /// <summary>
            /// Cancels the overwrite and leaves every store unchanged. OnPickObjectsClick then
            /// closes the manager window.
            /// </summary>
            internal void OnPickerClosed(object obj, EventArgs args)
            {
                Dialog.Holder.Owner.EntryName = string.Empty;
                PickerForm.Close();
            }
        }
    }
}

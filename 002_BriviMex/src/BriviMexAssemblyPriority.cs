/*
 * Grasshopper loads this priority class before the components. It registers a category icon and
 * three one-shot canvas-created handlers that run in order: the first finds the plugin folder, the
 * second loads or creates a language setting there, and the third adds a top-level menu whose five
 * items are also appended to the canvas shortcut menu. ChinFlag is the shared state: it picks the
 * tooltips, the template archive and the dialog texts and fonts, and every change is written back
 * to the settings file and passed to the DisChin callback. The menu items save the active document
 * along with the library files its objects come from, open a built-in template, compare the
 * installed version with one read from a web page, and show an about window. All displayed text,
 * keys and names come from LookupString by numeric id.
 */
using System;
using System.Linq;
using System.Drawing;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using System.Windows.Forms;
using GH_IO.Serialization;
using System.Reflection;
using System.Threading.Tasks;
using Lanlalor.Tools;
using System.Collections.Generic;
using System.IO;

namespace BriviMex
{
    /// <summary>
    /// Fields below hold state that lasts as long as the plugin: the language flag, the plugin
    /// folder prefix, and menu items that are created once and shared by the main menu and the
    /// shortcut menu.
    /// </summary>
    public class BriviMexAssemblyPriority : GH_AssemblyPriority
    {
        /// <summary>
        /// Called with the new flag after every load or toggle of the language; set in the
        /// constructor to DataInteractionClass.DisChin.
        /// </summary>
        Action<bool> action;
        /// <summary>
        /// True when the Chinese texts are active. It stays false until the settings handler runs,
        /// so anything built before the first canvas exists gets the non-Chinese choice.
        /// </summary>
        bool ChinFlag = false;
        /// <summary>
        /// Prefix for the settings file path. It is null until the first canvas is created, and
        /// stays null if the library location is empty.
        /// </summary>
        string AssemblyPath = null;

        #region 打包时不复制的程序集名称
        /// <summary>
        /// File names, without extension, of assemblies that packaging never copies. List.Contains
        /// compares them with Path.GetFileNameWithoutExtension of the library location, so a match
        /// must be exact and case-sensitive.
        /// </summary>
        readonly List<string> gilistmat = new List<string>() {
            LookupString(26426),
            LookupString(26460),
            LookupString(26494),
            LookupString(26516),
            LookupString(26558),
            LookupString(26578),
            LookupString(26606),
            LookupString(26646),
            LookupString(26678),
            LookupString(26710),
            LookupString(26746),
            LookupString(26784),
            LookupString(26834),
            LookupString(26870),
            LookupString(26904),
        };
        #endregion

        private ProgressBar progressBar;
        private WebBrowser webBrowser;
        private Label labelStatus;

        public BriviMexAssemblyPriority()
        {
            progressBar = new ProgressBar();
            webBrowser = new WebBrowser();
            labelStatus = new Label();
            this.action = new Action<bool>(DataInteractionClass.DisChin);
        }

        /// <summary>
        /// Returning Proceed lets loading continue. The three handlers are added in this order, and
        /// the event calls them in subscription order. That way the plugin folder is known before
        /// the settings path is built, and ChinFlag is set before the menu picks its tooltips.
        /// </summary>
        public override GH_LoadingInstruction PriorityLoad()
        {
            // The category icon is registered under the same string id that later becomes the main
            // menu entry's text.
            Instances.ComponentServer.AddCategoryIcon(LookupString(48), BriviMex.Properties.Resources.HvgwjvfJjg());
            Instances.CanvasCreated += OnCanvasCreatedLoadAssemblyPath;
            Instances.CanvasCreated += OnCanvasCreatedLoadSettings;
            Instances.CanvasCreated += OnCanvasCreatedAddMenu;
            return GH_LoadingInstruction.Proceed;
        }

        /// <summary>
        /// 读取插件所在目录
        /// </summary>
        private void OnCanvasCreatedLoadAssemblyPath(GH_Canvas canvas)
        {
            // Each handler first unsubscribes itself, so it runs for the first canvas only.
            // Removing itself during the event does not stop the later handlers, because the
            // invocation list was taken before the call.
            Instances.CanvasCreated -= OnCanvasCreatedLoadAssemblyPath;
            // Finds this plugin's own library by its GUID; the update check uses the same GUID to
            // read the installed version.
            GH_AssemblyInfo assemblyInfo = Instances.ComponentServer.FindAssembly(new Guid(LookupString(46742)));
            string location = assemblyInfo.Location;
            if (location != string.Empty)
            {
                // Keeps everything but the last 17 characters of the library path.
                // OnCanvasCreatedLoadSettings and OnLanguageClick append the settings file name to
                // this prefix.
                this.AssemblyPath = location.Substring(0, location.Length - 17);
            }
        }

        /// <summary>
        /// 读取或创建语言设置
        /// </summary>
        private void OnCanvasCreatedLoadSettings(GH_Canvas canvas)
        {
            Instances.CanvasCreated -= OnCanvasCreatedLoadSettings;
            // If AssemblyPath is still null, string concatenation treats it as empty, and the path
            // becomes the bare file name.
            string path = this.AssemblyPath + LookupString(46818);
            bool exists = File.Exists(path);
            // Any exception here is swallowed, including one from values[0] when the read returns
            // nothing. ChinFlag then keeps whatever value it had reached, which is false if the
            // read itself failed.
            try
            {
                if (exists)
                {
                    // Reads the stored value for the one requested key under the given root and
                    // node. The first returned value decides the language.
                    List<string> values = XmlReadAndWrite.XmlRead(path,
                        LookupString(46860),
                        LookupString(46884),
                        new List<string>() { LookupString(46910) });
                    // Only an exact match with the Chinese marker sets the flag; any other stored
                    // value selects the non-Chinese texts.
                    this.ChinFlag = values[0] == LookupString(6216);
                    action.Invoke(ChinFlag);
                }
                else
                {
                    // On first run the flag follows Rhino's interface language. The flag is set
                    // and passed on before the file is created, so the current session gets the
                    // language even if creation fails. Later starts read the stored marker back.
                    LanguageType language = RhinoLanguage.GetLanguage();
                    string m1 = language == LanguageType.Chinese ? LookupString(6216) : LookupString(6662);
                    this.ChinFlag = language == LanguageType.Chinese;
                    action.Invoke(ChinFlag);
                    XmlReadAndWrite.XmlCreate(path,
                        LookupString(46860),
                        LookupString(46884),
                        new List<string>() { LookupString(46910) },
                        new List<string>() { m1 });
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 增加插件菜单
        /// </summary>
        private void OnCanvasCreatedAddMenu(GH_Canvas canvas)
        {
            // The menu is added only when the document editor already exists. Because the handler
            // has already unsubscribed, no later attempt is made.
            Instances.CanvasCreated -= OnCanvasCreatedAddMenu;
            GH_DocumentEditor documentEditor = Instances.DocumentEditor;
            if (documentEditor != null)
            {
                AddMainMenu(documentEditor);
            }
        }

        /// <summary>
        /// Adds one top-level entry to the editor's main menu and fills it with the items from
        /// CreateMenuItems.
        /// </summary>
        private void AddMainMenu(GH_DocumentEditor documentEditor)
        {
            ToolStripMenuItem menu_lanlalorGH = new ToolStripMenuItem();
            // Layout is suspended while the entry and its children are added, then done once at
            // the end.
            documentEditor.MainMenuStrip.SuspendLayout();
            documentEditor.MainMenuStrip.Items.AddRange(new ToolStripItem[] { menu_lanlalorGH });
            menu_lanlalorGH.DropDownItems.AddRange(CreateMenuItems().ToArray());
            menu_lanlalorGH.Name = LookupString(45918);
            menu_lanlalorGH.Size = new Size(125, 29);
            menu_lanlalorGH.Text = LookupString(48);
            documentEditor.MainMenuStrip.ResumeLayout(false);
            documentEditor.MainMenuStrip.PerformLayout();
            // The shortcut menu is given the same item objects each time it is gathered, so both
            // menus share one check state and one set of tooltips.
            GH_DocumentEditor.AggregateShortcutMenuItems += OnAggregateShortcutMenuItems;
        }

        #region 菜单元素
        /// <summary>
        /// Kept as fields because OnLanguageClick rewrites their tooltips and
        /// OnAggregateShortcutMenuItems appends them.
        /// </summary>
        private ToolStripMenuItem menu_Console;
        private ToolStripMenuItem buttonPackageDocument;
        private ToolStripMenuItem buttonTemplateDocument;
        private ToolStripMenuItem buttonCheckUpdate;
        private ToolStripMenuItem buttonAbout;

        /// <summary>
        /// Builds the five items in display order: language, package, template, update check,
        /// about. Each picks its tooltip from ChinFlag at build time, which is why this must run
        /// after the settings handler.
        /// </summary>
        private List<ToolStripMenuItem> CreateMenuItems()
        {
            var menu_PluginOption = new List<ToolStripMenuItem>();
            #region 菜单选项

            #region 语言切换
            this.menu_Console = new ToolStripMenuItem()
            {
                Name = LookupString(45952),
                Size = new Size(265, 30),
                Text = LookupString(45986),
                Image = BriviMex.Properties.Resources.DolHUsxe3F(),
            };
            if (this.ChinFlag)
            {
                this.menu_Console.ToolTipText = LookupString(46020);
                // The check mark on the language item shows the Chinese state; OnLanguageClick
                // keeps it in step.
                this.menu_Console.CheckState = CheckState.Checked;
            }
            else
            {
                this.menu_Console.ToolTipText = LookupString(46038);
            }
            menu_PluginOption.Add(this.menu_Console);
            this.menu_Console.Click += OnLanguageClick;
            #endregion
            #region 打包gh及所需程序集
            // The package item also shows its shortcut, Ctrl+Shift+Alt+S.
            this.buttonPackageDocument = new ToolStripMenuItem()
            {
                Name = LookupString(46122),
                Size = new Size(265, 30),
                Text = LookupString(46170),
                ShortcutKeys = ((Keys)(((Keys.Control | Keys.Shift)
                            | Keys.S)
                            | Keys.Alt)),
                ShowShortcutKeys = true,
                Image = BriviMex.Properties.Resources.EJL5BppHnN(),
            };
            if (this.ChinFlag)
            {
                this.buttonPackageDocument.ToolTipText = LookupString(46224);
            }
            else
            {
                this.buttonPackageDocument.ToolTipText = LookupString(46258);
            }
            menu_PluginOption.Add(this.buttonPackageDocument);
            this.buttonPackageDocument.Click += OnPackageDocumentClick;
            #endregion
            #region 打开模板gh
            this.buttonTemplateDocument = new ToolStripMenuItem()
            {
                Name = LookupString(46402),
                Size = new Size(265, 30),
                Text = LookupString(46430),
                Image = BriviMex.Properties.Resources.Lp656kiJ6M(),
            };
            if (this.ChinFlag)
            {
                this.buttonTemplateDocument.ToolTipText = LookupString(46458);
            }
            else
            {
                this.buttonTemplateDocument.ToolTipText = LookupString(46474);
            }
            menu_PluginOption.Add(this.buttonTemplateDocument);
            this.buttonTemplateDocument.Click += OnTemplateDocumentClick;
            #endregion
            #region 检查更新
            this.buttonCheckUpdate = new ToolStripMenuItem()
            {
                Name = LookupString(46512),
                Size = new Size(265, 30),
                Text = LookupString(46540),
                Image = BriviMex.Properties.Resources.lFUwTLYwCQ(),
            };
            if (this.ChinFlag)
            {
                this.buttonCheckUpdate.ToolTipText = LookupString(46584);
            }
            else
            {
                this.buttonCheckUpdate.ToolTipText = LookupString(46596);
            }
            menu_PluginOption.Add(this.buttonCheckUpdate);
            this.buttonCheckUpdate.Click += OnCheckUpdateClick;
            #endregion
            #region 关于
            this.buttonAbout = new ToolStripMenuItem()
            {
                Name = LookupString(46634),
                Size = new Size(265, 30),
                Text = LookupString(46662),
                Image = BriviMex.Properties.Resources.hHdwgvgvtf(),
            };
            if (this.ChinFlag)
            {
                this.buttonAbout.ToolTipText = LookupString(46704);
            }
            else
            {
                // In the non-Chinese case the about tooltip reuses the item's own text id.
                this.buttonAbout.ToolTipText = LookupString(46662);
            }
            menu_PluginOption.Add(this.buttonAbout);
            this.buttonAbout.Click += OnAboutClick;
            #endregion

            #endregion
            return menu_PluginOption;
        }
        #endregion

        #region 方法-鼠标左键

        /// <summary>
        /// 切换语言并写入设置
        /// </summary>
        private void OnLanguageClick(object sender, EventArgs e)
        {
            // Flips ChinFlag, updates the check mark, passes the flag to the callback, writes the
            // new marker to the settings file, and swaps all five tooltips. Item texts are left
            // unchanged.
            string path = this.AssemblyPath + LookupString(46818);
            string root = LookupString(46860);
            string node = LookupString(46884);
            // Example: with ChinFlag true, one click unchecks the item, stores the non-Chinese
            // marker and sets the non-Chinese tooltips; a second click restores the Chinese ones.
            if (ChinFlag)
            {
                this.menu_Console.CheckState = CheckState.Unchecked;
                ChinFlag = false;
                action.Invoke(ChinFlag);
                XmlReadAndWrite.XmlWrite(path, root, node,
                    new List<string>() { LookupString(46910) },
                    new List<string>() { LookupString(6662) });
                this.menu_Console.ToolTipText = LookupString(46038);
                this.buttonPackageDocument.ToolTipText = LookupString(46258);
                this.buttonTemplateDocument.ToolTipText = LookupString(46474);
                this.buttonCheckUpdate.ToolTipText = LookupString(46596);
                this.buttonAbout.ToolTipText = LookupString(46662);
            }
            else
            {
                this.menu_Console.CheckState = CheckState.Checked;
                ChinFlag = true;
                action.Invoke(ChinFlag);
                XmlReadAndWrite.XmlWrite(path, root, node,
                    new List<string>() { LookupString(46910) },
                    new List<string>() { LookupString(6216) });
                this.menu_Console.ToolTipText = LookupString(46020);
                this.buttonPackageDocument.ToolTipText = LookupString(46224);
                this.buttonTemplateDocument.ToolTipText = LookupString(46458);
                this.buttonCheckUpdate.ToolTipText = LookupString(46584);
                this.buttonAbout.ToolTipText = LookupString(46704);
            }
        }

        /// <summary>
        /// 保存gh文件，并把所需的程序集复制到同名文件夹
        /// </summary>
        private async void OnPackageDocumentClick(object o, EventArgs e)
        {
            // Saves the active document inside a new folder named after the chosen file, then
            // copies the library files of the components it holds into a subfolder. Any exception
            // raised here, including one from the save, ends in a message box.
            try
            {
                var document = Instances.ActiveCanvas.Document;
                if (document == null) return;
                // The object list and the library list are read before the dialog opens. Only
                // libraries with a loaded assembly are kept, because their assembly full name is
                // compared below; the query is lazy and is run again for each object.
                var objs_vnow = document.Objects;
                var Assembiles_vnow = Instances.ComponentServer.Libraries.Where(r => r.Assembly != null);
                // An empty document returns without asking for a path.
                if (objs_vnow.Count == 0) return;

                string savePath = this.SelectSavePath();
                if (string.IsNullOrEmpty(savePath)) return;

                // Example: choosing C:\work\a.gh gives P = a and T = C:\work, so the folder is
                // C:\work\a and the document is saved as C:\work\a\a.gh.
                string P = Path.GetFileNameWithoutExtension(savePath);
                string T = Path.GetDirectoryName(savePath);
                string ghPath = Path.Combine(T, P);
                if (!Directory.Exists(ghPath))
                {
                    Directory.CreateDirectory(ghPath);
                }

                // The save runs as a task and is awaited, so the library scan starts only after
                // the file is written. The task runs on this (the editor's) thread, since the save
                // drives the document editor.
                await Task.Factory.StartNew(() =>
                {
                    Instances.DocumentEditor.ScriptAccess_SaveDocumentAs(Path.Combine(ghPath, Path.GetFileName(savePath)));
                }, System.Threading.CancellationToken.None, TaskCreationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());

                // Simple names of the assemblies loaded in this domain. Only references whose
                // simple name appears here are passed to Assembly.Load below.
                var loadAssembliesNames = AppDomain.CurrentDomain.GetAssemblies()
                    .Where(q => q != null)
                    .Select(q => q.GetName().Name)
                    .ToList();

                List<string> copyPaths = new List<string>();
                // For each object, the library whose assembly full name equals that of the
                // object's type is found. Objects from no listed library, from an excluded file,
                // or from a library already queued add nothing.
                foreach (var item in objs_vnow)
                {
                    Type type = item.GetType();
                    if (type.Assembly == null) continue;
                    string path = Assembiles_vnow
                        .Where(i => i.Assembly.FullName == type.Assembly.FullName)
                        .Select(i => i.Location)
                        .FirstOrDefault();
                    if (string.IsNullOrEmpty(path)) continue;
                    string fileName = Path.GetFileNameWithoutExtension(path);
                    if (gilistmat.Contains(fileName) || copyPaths.Contains(path)) continue;

                    copyPaths.Add(path);
                    // Also queues the library's referenced assemblies that are loaded, have a
                    // location and sit in the same folder as the library file, as full paths.
                    // These are not checked against copyPaths, so a shared reference can appear
                    // more than once; CopyFiles then simply copies that file again over itself.
                    var copyPaths_v = type.Assembly.GetReferencedAssemblies()
                        .Where(n => loadAssembliesNames.Contains(n.Name))
                        .Select(Assembly.Load)
                        .Select(a => a.Location)
                        .Where(t => !string.IsNullOrEmpty(t))
                        .Where(t => Path.GetDirectoryName(t) == Path.GetDirectoryName(path))
                        .Select(t => Path.GetFullPath(t))
                        .ToList();
                    if (copyPaths_v != null)
                    {
                        copyPaths.AddRange(copyPaths_v);
                    }
                }

                // With nothing to copy, only the saved document is left in its folder.
                if (copyPaths == null || copyPaths.Count == 0) return;

                // Libraries go into a subfolder with a fixed name inside the document folder.
                var ghaPath = Path.Combine(T, P, LookupString(55364));
                if (!Directory.Exists(ghaPath))
                {
                    Directory.CreateDirectory(ghaPath);
                }
                // CopyFiles catches its own errors and reports them through its return value, so a
                // failed copy does not reach the catch below.
                await Task.Factory.StartNew(() =>
                {
                    this.CopyFiles(copyPaths, ghaPath);
                });
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// 从内置存档新建模板gh文件
        /// </summary>
        private void OnTemplateDocumentClick(object sender, EventArgs e)
        {
            // Creates a new document and fills it from an embedded binary archive chosen by
            // ChinFlag. The object stored under a fixed key is extracted into the document, which
            // then becomes the canvas document, and the editor gets a fixed title.
            GH_Document document = Instances.DocumentServer.AddNewDocument();
            GH_Archive archive = new GH_Archive();
            if (this.ChinFlag)
            {
                archive.Deserialize_Binary(BriviMex.Properties.Resources.EkKU66rYe9());
            }
            else
            {
                archive.Deserialize_Binary(BriviMex.Properties.Resources.yH2Hp3vWym());
            }
            archive.ExtractObject(document, LookupString(47192));
            Instances.ActiveCanvas.Document = document;
            Instances.DocumentEditor.Text = LookupString(47216);
        }

        /// <summary>
        /// 在线检查新版本
        /// </summary>
        private async void OnCheckUpdateClick(object sender, EventArgs e)
        {
            try
            {
                // The installed version comes from this plugin's library info. new Version throws
                // on a malformed string, and the catch below reports that.
                GH_AssemblyInfo assemblyInfo = Instances.ComponentServer.FindAssembly(new Guid(LookupString(46742)));
                Version ga_1 = new Version(assemblyInfo.Version);
                // The page is fetched on a pool thread and awaited; the version is then pulled
                // from it with a pattern.
                string htmlString = await Task.Run(() => LanlalorCheckUpdate.GetHtmlData(LookupString(55280)));
                string versPatt = LookupString(55382);
                Task<string> versionTask = Task.Run(() => LanlalorCheckUpdate.GetVersion(htmlString, versPatt));
                // The extraction task is waited on synchronously, so this thread blocks until it
                // finishes.
                versionTask.Wait();
                string version = versionTask.Result;
                Version ga_2 = new Version(version);
                // CompareTo is zero or positive when the installed version is the same or newer,
                // which shows the up-to-date label; a negative result shows the new version and
                // the page address. Example: installed 1.2.0 against 1.3.0 gives -1, so the second
                // layout is used. Version treats a missing component as lower, so 1.2 against
                // 1.2.0 also gives -1.
                int i = ga_1.CompareTo(ga_2);

                var form = new Form();
                var point1 = form.Location;
                Label label_version = new Label();
                // The Chinese and non-Chinese layouts differ only in sizes, font id and texts.
                if (this.ChinFlag)
                {
                    if (i >= 0)
                    {
                        form.Size = new Size(365, 130);
                        label_version.Location = new Point(point1.X + 20, point1.Y + 30);
                        label_version.Size = new Size(345, 120);
                        label_version.Font = new Font(LookupString(47250), 10F);
                        label_version.Text = LookupString(55426);
                        form.Controls.Add(label_version);
                    }
                    else
                    {
                        form.Size = new Size(530, 185);
                        label_version.Location = new Point(point1.X + 20, point1.Y + 20);
                        label_version.Size = new Size(250, 40);
                        label_version.Font = new Font(LookupString(47250), 10F);
                        label_version.Text = LookupString(55474) + version;
                        form.Controls.Add(label_version);
                        Label label_link = new Label();
                        label_link.Location = new Point(point1.X + 20, point1.Y + 70);
                        label_link.Size = new Size(80, 40);
                        label_link.Font = new Font(LookupString(47250), 10F);
                        label_link.Text = LookupString(55500);
                        form.Controls.Add(label_link);
                        TextBox textBox_link = new TextBox();
                        textBox_link.Location = new Point(point1.X + 120, point1.Y + 70);
                        textBox_link.Size = new Size(365, 40);
                        // The address sits in a read-only text box, so it can be selected and
                        // copied but not edited.
                        textBox_link.Text = LookupString(55280);
                        textBox_link.ReadOnly = true;
                        form.Controls.Add(textBox_link);
                    }
                }
                else
                {
                    if (i >= 0)
                    {
                        form.Size = new Size(450, 130);
                        label_version.Location = new Point(point1.X + 20, point1.Y + 30);
                        label_version.Size = new Size(385, 120);
                        label_version.Font = new Font(LookupString(24532), 10F);
                        label_version.Text = LookupString(55514);
                        form.Controls.Add(label_version);
                    }
                    else
                    {
                        form.Size = new Size(570, 185);
                        label_version.Location = new Point(point1.X + 20, point1.Y + 20);
                        label_version.Size = new Size(250, 40);
                        label_version.Font = new Font(LookupString(24532), 10F);
                        label_version.Text = LookupString(55608) + version;
                        form.Controls.Add(label_version);
                        Label label_link = new Label();
                        label_link.Location = new Point(point1.X + 20, point1.Y + 70);
                        label_link.Size = new Size(120, 40);
                        label_link.Font = new Font(LookupString(24532), 10F);
                        label_link.Text = LookupString(55664);
                        form.Controls.Add(label_link);
                        TextBox textBox_link = new TextBox();
                        textBox_link.Location = new Point(point1.X + 150, point1.Y + 70);
                        textBox_link.Size = new Size(365, 40);
                        textBox_link.Text = LookupString(55280);
                        textBox_link.ReadOnly = true;
                        form.Controls.Add(textBox_link);
                    }
                }
                // The title is a fixed string followed by the installed version text.
                form.Text = LookupString(46860) + assemblyInfo.Version;
                form.Icon = Icon.FromHandle(BriviMex.Properties.Resources.HvgwjvfJjg().GetHicon());
                form.MinimizeBox = false;
                form.MaximizeBox = false;
                form.FormBorderStyle = FormBorderStyle.FixedSingle;
                form.StartPosition = FormStartPosition.CenterScreen;
                // ShowDialog is modal and returns only when the window is closed.
                form.ShowDialog();
            }
            catch (Exception ex)
            {
                // Failures from the fetch, the pattern match or version parsing are shown with a
                // prefix in the active language.
                if (this.ChinFlag)
                {
                    MessageBox.Show(LookupString(55696) + ex.Message);
                }
                else
                {
                    MessageBox.Show(LookupString(55764) + ex.Message);
                }
            }
        }

        /// <summary>
        /// 关于窗口
        /// </summary>
        private void OnAboutClick(object o, EventArgs e)
        {
            // Builds a fixed-size modal about window. The Chinese layout holds an embedded picture
            // and two labels; the other layout holds a single label.
            var form = new Form();
            var point1 = form.Location;
            if (this.ChinFlag)
            {
                form.Size = new Size(1000, 500);
                #region picture_image
                PictureBox picture_image = new PictureBox();
                picture_image.Location = new Point(point1.X + 550, point1.Y + 23);
                picture_image.Size = new Size(350, 350);
                picture_image.Image = BriviMex.Properties.Resources.syLUsvbns8();
                form.Controls.Add(picture_image);
                #endregion
                #region label_
                Label label_ = new Label();
                label_.Location = new Point(point1.X + 600, point1.Y + 395);
                label_.Size = new Size(250, 60);
                label_.Font = new Font(LookupString(47250), 10F, FontStyle.Bold);
                label_.Text = LookupString(47262);
                form.Controls.Add(label_);
                #endregion
                #region label_logo
                Label label_logo = new Label();
                label_logo.Location = new Point(point1.X + 23, point1.Y + 23);
                label_logo.Size = new Size(490, 490);
                label_logo.Font = new Font(LookupString(47250), 10F);
                label_logo.Text = LookupString(47298);
                form.Controls.Add(label_logo);
                #endregion
            }
            else
            {
                form.Size = new Size(823, 400);
                #region label_verrsion
                Label label_verrsion = new Label();
                label_verrsion.Location = new Point(point1.X + 23, point1.Y + 23);
                label_verrsion.Size = new Size(795, 370);
                label_verrsion.Font = new Font(LookupString(24532), 10F);
                label_verrsion.Text = LookupString(47770);
                form.Controls.Add(label_verrsion);
                #endregion
            }
            #region form_about
            form.Text = LookupString(48772);
            // The window icon is made from the same embedded bitmap that was registered as the
            // category icon.
            form.Icon = Icon.FromHandle(BriviMex.Properties.Resources.HvgwjvfJjg().GetHicon());
            form.MinimizeBox = false;
            form.MaximizeBox = false;
            form.FormBorderStyle = FormBorderStyle.FixedSingle;
            form.StartPosition = FormStartPosition.CenterScreen;
            #endregion
            form.ShowDialog();
        }
        #endregion

        /// <summary>
        /// 方法-右键菜单创建
        /// </summary>
        private void OnAggregateShortcutMenuItems(object sender, GH_MenuShortcutEventArgs e)
        {
            // Appends the item instances created in CreateMenuItems. AddMainMenu subscribes this
            // handler only after they exist, so none of them is null here.
            e.AppendItem(this.menu_Console);
            e.AppendItem(this.buttonPackageDocument);
            e.AppendItem(this.buttonTemplateDocument);
            e.AppendItem(this.buttonCheckUpdate);
            e.AppendItem(this.buttonAbout);
        }

        #region 方法-复制可执行文件gha

        /// <summary>
        /// 把运行 GH 文件所需的程序集复制到目标路径，
        /// 从而可以将 GH 文件连同运行必须文件一起打包停放在其他的位置里。
        /// </summary>
        private bool CopyFiles(IEnumerable<string> sourceFilePaths, string TargetPath)
        {
            #region 复制
            try
            {
                // The sequence is read into an array once. Each file is copied into TargetPath
                // under its own file name, overwriting any file already there, so two sources with
                // the same name leave the one copied last.
                var paths = sourceFilePaths.ToArray();
                if (paths.Length != 0)
                {
                    for (int i = 0; i < paths.Length; i++)
                    {
                        var fileName = Path.GetFileName(paths[i]);
                        File.Copy(paths[i], Path.Combine(TargetPath, fileName), true);
                    }
                }
                return true;
            }
            catch (Exception)
            {
                // The first failing copy stops the loop and returns false; files copied before it
                // stay in place.
                return false;
            }
            #endregion
        }

        /// <summary>
        /// 选择保存路径
        /// </summary>
        protected virtual string SelectSavePath()
        {
            // Returns an empty string when the dialog is cancelled. Callers treat that as "do
            // nothing". Virtual, so a caller that already has the path (a test) can answer this
            // step in place of the dialog.
            var dialog = new SaveFileDialog();
            // FilterIndex is one-based, so 1 selects the first filter. RestoreDirectory puts the
            // process's current directory back after the dialog closes.
            dialog.Filter = LookupString(46930);
            dialog.FilterIndex = 1;
            dialog.RestoreDirectory = true;

            string fileName;

            if (dialog.ShowDialog() == DialogResult.OK)
            {
                fileName = dialog.FileName.ToString();
            }
            else
            {
                fileName = string.Empty;
            }

            return fileName;
        }

        #endregion

        /// <summary>
        /// Every text, key and name in this class is fetched by numeric id from the default string
        /// table.
        /// </summary>
        private static string LookupString(int id)
        {
            return StringTable.Default.p3FUn4AA20(id);
        }
    }
}

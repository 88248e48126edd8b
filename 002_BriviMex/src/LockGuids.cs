/*
 * Grasshopper component that gathers a list of Guids in each solution and can lock or unlock the
 * matching objects in the active Rhino document. BeforeSolveInstance empties lockedGuids and
 * SolveInstance refills it from input 0. LockGuids and UnLockGuids therefore act on the Guids of
 * the latest solution, or on none if reading that input failed. Texts come from static lists built
 * in the static constructor, and paramTexts supplies the input name, the descriptions and the help
 * text.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Rhino;
using Lanlalor;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
using Rhino.Collections;
using Rhino.Geometry;
using Rhino.UI;
using LayoutAttributes;

namespace BriviMex
{
    /// <summary>
    /// 锁定元素Guid组件
    /// </summary>
    public partial class LockGuid : GH_Component, ILanlalorUpdataInterface
    {
        /// <summary>
        /// 组件文本参数
        /// </summary>
        public List<string> GetParam { get => paramTexts; set => paramTexts = value; }

        /// <summary>
        /// 配置输入
        /// </summary>
        /// <param name="pManager"></param>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Name and nickname come from paramTexts[0] and the description from inputNames[1];
            // list access delivers every Guid in one call.
            pManager.AddParameter(new Param_Guid(), paramTexts[0], paramTexts[0], inputNames[1], GH_ParamAccess.list);//输入列表
        }

        /// <summary>
        /// 配置输出
        /// </summary>
        /// <param name="pManager"></param>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
        }

        /// <summary>
        /// 组件属性
        /// </summary>
        public override void CreateAttributes()
        {
            m_attributes = new CustomComponentAttributes(this);
        }

        /// <summary>
        /// 暂时不做计算
        /// </summary>
        /// <param name="DA"></param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // GetDataList appends into lockedGuids; if it fails the method returns and the list
            // stays empty from BeforeSolveInstance. No outputs are set.
            if (!DA.GetDataList(0, lockedGuids)) { return; };
        }

        /// <summary>
        /// Clearing before each solution stops Guids from earlier solutions piling up, because
        /// GetDataList adds to the existing list.
        /// </summary>
        protected override void BeforeSolveInstance()
        {
            lockedGuids.Clear();
        }
        /// <summary>
        /// 帮助文件
        /// </summary>
        protected override string HelpDescription
        {
            // Joins the description set by UpdateParam with the long text at paramTexts[2].
            get { return Description + paramTexts[2]; }
        }

        /// <summary>
        /// 锁定元素
        /// </summary>
        public void LockGuids()
        {
            if (lockedGuids == null) { return; }
            //获取文件
            var doc = RhinoDoc.ActiveDoc;
            //获取构件对象
            var ot = doc.Objects;
            //判断输入个数
            if (lockedGuids.Count < 2000)
            {
                // Below 2000 Guids each one is locked directly, while 2000 or more take the else
                // branch; Lock's result is not checked, so a Guid with no object is passed over.
                foreach ( var i in lockedGuids)
                {
                    ot.Lock(i, false);
                }
            }
            else
            {
                //获取对象属性面板是否展开
                var canpanel = Panels.IsPanelVisible(PanelIds.ObjectProperties);
                // The Object Properties panel is closed only while the loop runs and reopened only
                // if it was visible before, so the user's panel state comes back unchanged.
                if(canpanel)
                {
                    Panels.ClosePanel(PanelIds.ObjectProperties);
                }
                foreach (var i in lockedGuids)
                {
                    ot.Lock(i, false);
                }
                if(canpanel)
                {
                    Panels.OpenPanel(PanelIds.ObjectProperties);
                }
            }
            // A single redraw after all changes rather than one per object.
            doc.Views.Redraw();
        }

        /// <summary>
        /// Same steps as LockGuids but calls Unlock, with the same 2000 threshold and panel
        /// handling on the same lockedGuids list.
        /// </summary>
        public void UnLockGuids()
        {
            if (lockedGuids == null) { return; }
            //文档
            var doc = RhinoDoc.ActiveDoc;
            var ot = doc.Objects;
            //判断传入元素数量
            if (lockedGuids.Count < 2000)
            {
                foreach (var i in lockedGuids)
                {
                    ot.Unlock(i, false);
                }
            }
            else
            {
                //获取对象属性面板是否展开
                var canpanel = Panels.IsPanelVisible(PanelIds.ObjectProperties);
                if(canpanel)
                {
                    Panels.ClosePanel(PanelIds.ObjectProperties);
                }
                foreach (var i in lockedGuids)
                {
                    ot.Unlock(i, false);
                }
                if(canpanel)
                {
                    Panels.OpenPanel(PanelIds.ObjectProperties);
                }
            }
            doc.Views.Redraw();
        }

        /// <summary>
        /// 界面交互方法的实现
        /// </summary>
        /// <param name="pa"></param>
        public void UpdateParam(List<string> pa)
        {
            // pa[0] becomes the component description and pa[1] the first input's description, so
            // pa needs at least two entries and the input must already be registered.
            Description = pa[0];
            Params.Input[0].Description = pa[1];
        }

        /// <summary>
        /// 按钮数据初始化
        /// </summary>
        static LockGuid()
        {
            // Entry 0 is the name and description, entry 1 the input description and entry 2 the
            // help text appended in HelpDescription.
            var jp = new List<string>();
            jp.Add("锁定元素");
            jp.Add("传入元素的Guid值");
            jp.Add("本组件可传入Guid列表并锁定元素\n［设置为激活状态后不接受输入，单击GH画板时锁定］注意修改后的树形结构以及次数");
            jp.Add("锁定");
            jp.Add("解锁");
            componentTexts = jp;

            // Of this list only inputNames[1] is read here, as the input description in
            // RegisterInputParams.
            var jp1 = new List<string>();
            jp1.Add("Un锁定元素");
            jp1.Add("传入元素的Guid值");
            jp1.Add("本组件可传入Guid列表并解除锁定元素\n［设置为激活状态后不接受输入，单击GH画板时解除锁定］注意修改后的树形结构以及次数");
            jp1.Add("unLocked.bmp");
            jp1.Add("Locked.bmp");
            inputNames = jp1;
        }

        /// <summary>
        /// 静态字段，设置按钮参数
        /// </summary>
        public static List<string> componentTexts;

        /// <summary>
        /// 静态字段，设置按钮参数
        /// </summary>
        public static List<string> inputNames;

        /// <summary>
        /// 当前使用的组件文本（注册输入时读取）
        /// </summary>
        private List<string> paramTexts = componentTexts;

        /// <summary>
        /// 最近一次计算传入的Guid
        /// </summary>
        private List<Guid> lockedGuids = new List<Guid>();

        /// <summary>
        /// The static constructor has run before any instance exists and field initializers run
        /// before the base constructor, so paramTexts already refers to componentTexts here;
        /// UpdateParam then copies its first two entries into the descriptions.
        /// </summary>
        public LockGuid() : base("LockGuid", "LockGuid", componentTexts[0], "Lanlalor", "Document")
        {
            UpdateParam(paramTexts);
        }

        /// <summary>
        /// 组件图标
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get { return Properties.Resources.unLocked; }
        }

        /// <summary>
        /// 组件条目存放的按钮
        /// </summary>
        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.primary;
            }
        }

        /// <summary>
        /// 这是组件的guid
        /// </summary>
        public override Guid ComponentGuid
        {
            // Fixed identifier Grasshopper uses to match this component in saved definitions;
            // changing it stops existing files from finding it.
            get { return new Guid("{ED0FBC5B-8447-41AC-99EB-D8B8AFC322BA}"); }
        }
    }
}

using System.Collections.Generic;
using System.Windows.Forms;
using PririRo.Inner.Export;
using PririRo.View;

namespace PririRo.Inner
{
    /// <summary>
    /// 主窗口管理类：打开工作区、新建工作区、模板选择
    /// </summary>
    internal class MindNetMgr
    {
        private static MindNetMgr mgr = null;
        private static string defSpaceName = "我的导图";
        private List<MMWorkSpaceModel> _spaceModels = new List<MMWorkSpaceModel>();
        /// <summary>
        /// 最近一次创建的主窗口
        /// </summary>
        private MindNet _mindNet;

        internal static MindNetMgr shareManager()
        {
            if (mgr == null)
            {
                mgr = new MindNetMgr();
            }
            return mgr;
        }

        internal void LoadSpaceModels(List<MMWorkSpaceModel> spaceModels)
        {
            _spaceModels = spaceModels ?? new List<MMWorkSpaceModel>();
        }

        /// <summary>
        /// 新建一个只有根导图（默认布局）的工作区并打开
        /// </summary>
        internal MindNet CreateNewMindNet()
        {
            return CreateNewMindNet(createSpaceModel(PageLayoutType.VertiLayout, MMLineType.Normal));
        }

        /// <summary>
        /// 导入 .mindnet 文件并打开，文件不存在或格式不对时抛出异常
        /// </summary>
        internal MindNet CreateNewMindNet(string filePath)
        {
            MMWorkSpaceModel spaceModel = MindNetFileHelper.ImportFile(filePath);
            if (!_spaceModels.Contains(spaceModel)) _spaceModels.Add(spaceModel);
            return CreateNewMindNet(spaceModel);
        }

        /// <summary>
        /// 在主窗口中打开工作区，不能打开时返回null
        /// </summary>
        internal MindNet CreateNewMindNet(MMWorkSpaceModel spaceModel)
        {
            if (spaceModel == null) return null;
            _mindNet = new MindNet(spaceModel);
            return _mindNet;
        }

        /// <summary>
        /// 模板选择窗口。启动时（isStartup 为 true）新建的工作区窗口一直运行到关闭；
        /// 不选模板关闭窗口则什么都不打开
        /// </summary>
        internal void ShowModelForm(bool isStartup)
        {
            PageLayoutType layoutType;
            MMLineType lineType;
            using (ModelSelectForm form = new ModelSelectForm())
            {
                if (form.ShowDialog() != DialogResult.OK) return;
                layoutType = form.LayoutType;
                lineType = form.LineType;
            }
            MindNet mindNet = ApplyModel(layoutType, lineType);
            if (mindNet == null) return;
            if (isStartup)
            {
                MMZGIOMgr.Track(MMZGIOMgr.Event_RunApp_Successed_ShowMainForm);
                Application.Run(mindNet);
            }
            else mindNet.Show();
        }

        /// <summary>
        /// 用选中的模板创建根导图：已打开但没有根导图的工作区得到这个根导图（返回null，由调用者显示它的窗口），
        /// 否则新建工作区并返回它的窗口
        /// </summary>
        internal MindNet ApplyModel(PageLayoutType layoutType, MMLineType lineType)
        {
            if (_mindNet != null && !_mindNet.IsDisposed && _mindNet.SpaceModel.rootFileModle == null)
            {
                MMWorkSpaceModel spaceModel = _mindNet.SpaceModel;
                setRootMap(spaceModel, layoutType, lineType);
                _mindNet.LoadSpaceModel(spaceModel);
                return null;
            }
            return CreateNewMindNet(createSpaceModel(layoutType, lineType));
        }

        private MMWorkSpaceModel createSpaceModel(PageLayoutType layoutType, MMLineType lineType)
        {
            MMWorkSpaceModel spaceModel = MMWorkSpaceModel.CreateNew(defSpaceName);
            setRootMap(spaceModel, layoutType, lineType);
            _spaceModels.Add(spaceModel);
            return spaceModel;
        }

        private void setRootMap(MMWorkSpaceModel spaceModel, PageLayoutType layoutType, MMLineType lineType)
        {
            MMMapModel map = MMMapModel.CreateNewMap(spaceModel, null, MMMapType.Item, null, layoutType, lineType);
            spaceModel.rootFileModle = map;
            spaceModel.rootFileIdentifier = map.identifier;
            spaceModel.lastOpenFileID = map.identifier;
            spaceModel.SaveToDataBase();
        }
    }
}

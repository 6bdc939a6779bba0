/*
 * A map or folder in a workspace, with its node tree rooted at rootNodeModel. SaveAll writes the
 * map row, then walks the tree through MMBaseNodeModel.SaveData. RemoveData deletes the tree
 * first, then the row, then detaches the map from the node it belongs to. The row constructor
 * restores only plain fields; links such as spaceModel, parentFileModle, rootNodeModel and
 * sourceNodeModel are set afterwards, as MMSqliteDataManager.buildSpaceModel does.
 */
using System;

namespace PririRo.Inner
{
    /// <summary>
    /// 导图（文件）：所在工作空间、节点树及其保存、拷贝、删除
    /// </summary>
    internal class MMMapModel : PririRo.Inner.MMBaseMapModel
    {
        // 节点树的根
        internal MMNodeModel rootNodeModel;
        // 所属工作空间
        internal MMWorkSpaceModel spaceModel;

        internal MMMapModel()
        {
            // Only this constructor generates an identifier; the row constructor takes the stored
            // one.
            identifier = Guid.NewGuid().ToString();
        }

        // 从数据库中读取（不含关联）
        internal MMMapModel(MapTable row)
        {
            identifier = row.identifier;
            name = row.name;
            // Enum casts are not checked, so an out-of-range stored integer becomes an undefined
            // enum value rather than an error.
            type = (MMMapType)row.type;
            spaceIdentifier = row.spaceIdentifier;
            parentIdentifier = row.parentIdentifier;
            layoutType = (PageLayoutType)row.layoutType;
            lineType = (MMLineType)row.lineType;
            skinIndex = row.skinIndex;
            sourceNodeIdentifier = row.sourceNodeIdentifier;
        }

        internal void FillMapTable(MapTable row)
        {
            row.identifier = identifier;
            row.name = name;
            row.type = (int)type;
            row.spaceIdentifier = spaceIdentifier;
            row.parentIdentifier = parentIdentifier;
            row.layoutType = (int)layoutType;
            row.lineType = (int)lineType;
            row.skinIndex = skinIndex;
            row.sourceNodeIdentifier = sourceNodeIdentifier;
        }

        /// <summary>
        /// 新建导图并加入工作空间、保存。导图（Item）带一个根节点，其文字和字体按布局初始化；
        /// name 为 null 时导图名取根节点的文字
        /// </summary>
        internal static MMMapModel CreateNewMap(MMWorkSpaceModel space, MMMapModel parent, MMMapType type, string name,
            PageLayoutType layoutType, MMLineType lineType)
        {
            MMMapModel map = new MMMapModel();
            map.type = type;
            map.layoutType = layoutType;
            map.lineType = lineType;
            map.spaceModel = space;
            map.spaceIdentifier = space.identifier;
            map.parentFileModle = parent;
            map.parentIdentifier = parent == null ? null : parent.identifier;
            map.name = name;
            // Folders (Group) get no root node.
            if (type == MMMapType.Item)
            {
                MMNodeModel root = new MMNodeModel();
                root.nodeType = MMNodeType.Root;
                root.mapIdentifier = map.identifier;
                root.mapModel = map;
                root.InitTitleAndFont(GetLayoutHelper(layoutType));
                map.rootNodeModel = root;
                if (name == null) map.name = root.nodeString;
            }
            space.mapModels.Add(map);
            map.SaveAll();
            return map;
        }

        // 布局对应的 LayoutHelper
        internal static LayoutHelper GetLayoutHelper(PageLayoutType layoutType)
        {
            // Any layout other than HoriLayout or Classical gets the vertical layout, and each
            // call creates a new helper.
            switch (layoutType)
            {
                case PageLayoutType.HoriLayout:
                    return new HorizentalLayoutHelper();
                case PageLayoutType.Classical:
                    return new ClassicalLayoutHelper();
                default:
                    return new VerticalLayoutHelper();
            }
        }

        // 拷贝导图及其节点树，新 identifier 为 copyPrefix 加新的 GUID
        internal static MMMapModel CopyMapModel(MMMapModel mapModel, string copyPrefix, bool saveToDatabase)
        {
            MMMapModel newMapModel = new MMMapModel();
            newMapModel.identifier = copyPrefix + newMapModel.identifier;
            // sourceNodeIdentifier and sourceNodeModel are not copied, so the copy does not belong
            // to any node.
            newMapModel.name = mapModel.name;
            newMapModel.type = mapModel.type;
            newMapModel.spaceModel = mapModel.spaceModel;
            newMapModel.spaceIdentifier = mapModel.spaceIdentifier;
            newMapModel.parentFileModle = mapModel.parentFileModle;
            newMapModel.parentIdentifier = mapModel.parentIdentifier;
            newMapModel.layoutType = mapModel.layoutType;
            newMapModel.lineType = mapModel.lineType;
            newMapModel.skinIndex = mapModel.skinIndex;
            if (mapModel.rootNodeModel != null)
            {
                newMapModel.rootNodeModel = MMNodeModel.CopyNodeModel(mapModel.rootNodeModel, copyPrefix, false);
                // Set here as well as in SaveAll, so a copy that is not saved still points at its
                // new map.
                newMapModel.rootNodeModel.mapIdentifier = newMapModel.identifier;
                newMapModel.rootNodeModel.mapModel = newMapModel;
            }
            if (saveToDatabase)
            {
                // Only a saved copy is added to the workspace's mapModels list.
                if (newMapModel.spaceModel != null) newMapModel.spaceModel.mapModels.Add(newMapModel);
                newMapModel.SaveAll();
            }
            return newMapModel;
        }

        // 保存（插入或替换）导图的一行
        internal void SaveToDataBase()
        {
            MapTable row = new MapTable();
            FillMapTable(row);
            lock (MMSqliteDataManager.dbLock)
            {
                MMSqliteDataManager.ShareManager().DataBase.InsertOrReplace(row);
            }
        }

        // 保存导图及其所有节点
        internal void SaveAll()
        {
            SaveToDataBase();
            if (rootNodeModel != null)
            {
                // Set again before saving so the tree is written under this map's identifier, even
                // after a copy or move.
                rootNodeModel.mapIdentifier = identifier;
                rootNodeModel.mapModel = this;
                rootNodeModel.SaveData();
            }
        }

        /// <summary>
        /// 删除导图及其节点的数据；是某节点的子导图时，从该节点移除并保存该节点
        /// </summary>
        internal void RemoveData()
        {
            if (rootNodeModel != null)
            {
                // Nodes and their child maps are removed first, then the map row.
                rootNodeModel.RemoveData();
            }
            lock (MMSqliteDataManager.dbLock)
            {
                MMSqliteDataManager.ShareManager().DataBase.Delete<MapTable>(identifier);
            }
            MMNodeModel node = sourceNodeModel as MMNodeModel;
            // The source node is saved after RemoveContentMapModel so its stored row reflects the
            // change.
            if (node != null && node.contentMapModels.Contains(this))
            {
                node.RemoveContentMapModel(this);
                node.SaveToDataBase();
            }
        }
    }
}

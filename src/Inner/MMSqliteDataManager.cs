/*
 * Owns the SQLite connection to mindnet.db in user app data and turns its three tables into linked
 * workspace models. ShareManager creates the shared instance on first use, and its constructor
 * creates any missing tables. InitData and LoadWorkSpaceModel read rows under dbLock, then build
 * the models outside the lock in buildSpaceModel, which makes maps, node trees and the links
 * between them. Identifiers that point to missing rows are dropped from the rebuilt lists.
 * Dictionaries are stored as JSON text through DictionaryToString and StringToDictionary.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Newtonsoft.Json;
using SQLite;

namespace PririRo.Inner
{
    /// <summary>
    /// SQLite 数据管理：数据库连接、建表、读出所有工作空间（导图及节点树）
    /// </summary>
    internal class MMSqliteDataManager
    {
        /// <summary>
        /// Set on the first ShareManager call and reused after that.
        /// </summary>
        private static MMSqliteDataManager manager = null;
        /// <summary>
        /// 数据库读写锁（界面线程与后台保存线程共用一个连接）
        /// </summary>
        internal static readonly object dbLock = new object();

        internal SQLiteConnection DataBase { get; set; }
        /// <summary>
        /// Replaced as a whole by InitData; it starts empty, not null.
        /// </summary>
        internal List<MMWorkSpaceModel> spaceModels = new List<MMWorkSpaceModel>();

        internal bool HasSpaceModel
        {
            get { return spaceModels != null && spaceModels.Count > 0; }
        }

        internal static MMSqliteDataManager ShareManager()
        {
            lock (dbLock)
            {
                // Checked inside dbLock so two threads cannot both create a connection.
                if (manager == null)
                {
                    manager = new MMSqliteDataManager(Path.Combine(Application.UserAppDataPath, "mindnet.db"));
                }
                return manager;
            }
        }

        internal MMSqliteDataManager(string dbPath)
        {
            DataBase = new SQLiteConnection(dbPath);
            lock (dbLock)
            {
                // Creates each table if it is missing and keeps existing rows.
                DataBase.CreateTable<WorkSpaceTable>();
                DataBase.CreateTable<MapTable>();
                DataBase.CreateTable<NodeTable>();
            }
        }

        #region 读取
        // 读出所有工作空间
        internal void InitData()
        {
            List<WorkSpaceTable> spaces;
            List<MapTable> maps;
            Dictionary<string, NodeTable> nodes;
            lock (dbLock)
            {
                spaces = DataBase.Table<WorkSpaceTable>().ToList();
                maps = DataBase.Table<MapTable>().ToList();
                // All nodes are keyed by identifier so the trees can be built without more
                // queries.
                nodes = DataBase.Table<NodeTable>().ToDictionary(n => n.identifier);
            }
            // Any earlier spaceModels list is replaced, so models held elsewhere no longer match
            // this list.
            spaceModels = spaces.Select(s => buildSpaceModel(s, maps, nodes)).ToList();
        }

        // 已读出的工作空间，没有时返回 null
        internal MMWorkSpaceModel GetWorkSpaceModel(string identifier)
        {
            return spaceModels.Find(s => s.identifier == identifier);
        }

        /// <summary>
        /// 从数据库重新读出一个工作空间（如导入之后），替换或加入 spaceModels；没有时返回 null
        /// </summary>
        internal MMWorkSpaceModel LoadWorkSpaceModel(string identifier)
        {
            WorkSpaceTable space;
            List<MapTable> maps;
            Dictionary<string, NodeTable> nodes;
            lock (dbLock)
            {
                space = DataBase.Find<WorkSpaceTable>(identifier);
                if (space == null) return null;
                maps = DataBase.Table<MapTable>().Where(m => m.spaceIdentifier == identifier).ToList();
                // All node rows are read, not just this workspace's, because they are filtered per
                // map while building.
                nodes = DataBase.Table<NodeTable>().ToDictionary(n => n.identifier);
            }
            MMWorkSpaceModel spaceModel = buildSpaceModel(space, maps, nodes);
            int index = spaceModels.FindIndex(s => s.identifier == identifier);
            // A workspace that is already loaded keeps its place in the list.
            if (index >= 0) spaceModels[index] = spaceModel;
            else spaceModels.Add(spaceModel);
            return spaceModel;
        }

        private static MMWorkSpaceModel buildSpaceModel(WorkSpaceTable row, List<MapTable> mapRows, Dictionary<string, NodeTable> nodeRows)
        {
            MMWorkSpaceModel spaceModel = new MMWorkSpaceModel(row);
            var mapTable = new Dictionary<string, MMMapModel>();
            foreach (MapTable mapRow in mapRows)
            {
                // InitData passes every map row, so rows from other workspaces are skipped here.
                if (mapRow.spaceIdentifier != row.identifier) continue;
                MMMapModel map = new MMMapModel(mapRow);
                map.spaceModel = spaceModel;
                spaceModel.mapModels.Add(map);
                mapTable[map.identifier] = map;
            }
            var nodeTable = new Dictionary<string, MMNodeModel>();
            foreach (MMMapModel map in spaceModel.mapModels)
            {
                MMMapModel parent;
                // A parent id naming a missing map or one outside this workspace leaves
                // parentFileModle null, which means top level.
                if (map.parentIdentifier != null && mapTable.TryGetValue(map.parentIdentifier, out parent))
                {
                    map.parentFileModle = parent;
                }
                // 根节点：属于该导图且没有父节点的节点（有多个时优先 Root 类型）
                NodeTable root = nodeRows.Values
                    .Where(n => n.mapIdentifier == map.identifier && string.IsNullOrEmpty(n.parentIdentifier))
                    .OrderBy(n => n.nodeType == (int)MMNodeType.Root ? 0 : 1)
                    .FirstOrDefault();
                // For example, if a map has two parentless rows, a Main (1) and a Root (0), the
                // Root is chosen; with no parentless row the map gets no root node.
                if (root != null)
                {
                    // Only nodes reachable from the chosen root are loaded; other rows for this
                    // map are ignored.
                    map.rootNodeModel = buildNodeTree(root, map, nodeRows, nodeTable);
                }
            }
            // 子导图与它所在的节点互相关联
            foreach (MMNodeModel node in nodeTable.Values)
            {
                // Keeps only ids of maps in this workspace, so the node's list is rebuilt without
                // dangling entries.
                var ids = new List<string>();
                foreach (string id in node.contentMapIdentifiers)
                {
                    MMMapModel map;
                    if (mapTable.TryGetValue(id, out map))
                    {
                        ids.Add(id);
                        node.contentMapModels.Add(map);
                        map.sourceNodeModel = node;
                    }
                }
                node.contentMapIdentifiers = ids;
            }
            foreach (MMMapModel map in spaceModel.mapModels)
            {
                MMNodeModel source;
                // Fallback for maps that no node lists: the map's own sourceNodeIdentifier is used
                // if that node was loaded.
                if (map.sourceNodeModel == null && map.sourceNodeIdentifier != null && nodeTable.TryGetValue(map.sourceNodeIdentifier, out source))
                {
                    map.sourceNodeModel = source;
                }
            }
            MMMapModel rootFile;
            // A missing or unknown root file id leaves rootFileModle null.
            if (spaceModel.rootFileIdentifier != null && mapTable.TryGetValue(spaceModel.rootFileIdentifier, out rootFile))
            {
                spaceModel.rootFileModle = rootFile;
            }
            return spaceModel;
        }

        // 由表中的行建立节点树，子节点按 subNodeIdentifiers 的顺序，左右两侧按 leftNodeIDs / rightNodeIDs
        private static MMNodeModel buildNodeTree(NodeTable row, MMMapModel map, Dictionary<string, NodeTable> nodeRows, Dictionary<string, MMNodeModel> nodeTable)
        {
            MMNodeModel node = new MMNodeModel(row);
            // Registered before recursing, so an id already built, through a cycle or a node
            // listed under two parents, is skipped rather than built twice.
            nodeTable[node.identifier] = node;
            // The node's map fields are set to the map being built, whatever the row says.
            node.mapIdentifier = map.identifier;
            node.mapModel = map;
            var subIds = new List<string>();
            foreach (string id in node.subNodeIdentifiers)
            {
                NodeTable subRow;
                // Ids with no row are dropped as well.
                if (!nodeTable.ContainsKey(id) && nodeRows.TryGetValue(id, out subRow))
                {
                    MMNodeModel sub = buildNodeTree(subRow, map, nodeRows, nodeTable);
                    sub.parentIdentifier = node.identifier;
                    sub.parentNodeModel = node;
                    node.subNodeModels.Add(sub);
                    subIds.Add(id);
                }
            }
            node.subNodeIdentifiers = subIds;
            // Left and right keep only ids that became children here: children [a,b] with
            // leftNodeIDs [a,x] give left [a].
            node.leftNodeIDs = node.leftNodeIDs.Where(id => subIds.Contains(id)).ToList();
            node.rightNodeIDs = node.rightNodeIDs.Where(id => subIds.Contains(id)).ToList();
            // Every remaining id was added to nodeTable by the recursion above, so the lookups
            // find it.
            node.leftNodeModels = node.leftNodeIDs.Select(id => (MMBaseNodeModel)nodeTable[id]).ToList();
            node.rightNodeModels = node.rightNodeIDs.Select(id => (MMBaseNodeModel)nodeTable[id]).ToList();
            return node;
        }
        #endregion

        #region 文本与字典
        // DictionaryToString 所写文本的逆运算，空文本返回 null
        internal static Dictionary<string, string> StringToDictionary(string str)
        {
            // Null or empty text gives null, matching the empty text DictionaryToString writes for
            // a null dictionary.
            if (string.IsNullOrEmpty(str)) return null;
            return JsonConvert.DeserializeObject<Dictionary<string, string>>(str);
        }

        // 字典存为文本（JSON，值按固定区域格式写出），null 存为空文本
        internal static string DictionaryToString<T>(Dictionary<string, T> dict)
        {
            if (dict == null) return "";
            // Every value becomes a string in the invariant culture, so {"a":120} is stored as
            // {"a":"120"} and reads back as strings.
            return JsonConvert.SerializeObject(dict.ToDictionary(k => k.Key, k => Convert.ToString(k.Value, CultureInfo.InvariantCulture)));
        }
        #endregion
    }
}

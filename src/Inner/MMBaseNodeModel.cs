/*
 * Data for one mind-map node: its fields, its children as both identifier lists and model lists,
 * and the code that writes the node and its subtree to SQLite or deletes them. FillNodeTable
 * flattens the node into a NodeTable row: lists become comma-joined ids, colors become HTML
 * strings, and font and custom widths become JSON text. SaveData and RemoveData walk the tree
 * recursively and also save or remove the child maps attached to nodes. A single static background
 * thread runs queued actions in order, and WaitBackgroundActions lets other threads block until
 * the queue is done.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Threading;

namespace PririRo.Inner
{
    /// <summary>
    /// 节点数据基类：节点的字段、子节点列表及其在数据库中的保存与删除
    /// </summary>
    internal class MMBaseNodeModel
    {
        #region 字段
        internal string identifier;
        internal string sourceIdentifier;
        internal string parentIdentifier;
        internal string mapIdentifier;
        internal MMNodeType nodeType;
        internal bool hideSubNode;
        internal string nodeString;
        internal Font font;
        internal Color textColor;
        internal Color borderColor;
        internal Color contentColor;
        internal Size imageSize;
        internal MMTextAlignment alignment;
        internal Image contentImage;
        // 各布局下自定义的内容宽度，键为布局名
        internal Dictionary<string, int> customContentWidth;
        /// <summary>
        /// Holds the child order as ids. The left and right lists hold subsets of these ids, and
        /// the model lists below are the matching objects.
        /// </summary>
        internal List<string> subNodeIdentifiers;
        internal List<string> leftNodeIDs;
        internal List<string> rightNodeIDs;
        internal List<string> contentMapIdentifiers;
        internal List<MMBaseNodeModel> subNodeModels;
        internal List<MMBaseNodeModel> leftNodeModels;
        internal List<MMBaseNodeModel> rightNodeModels;
        internal List<MMBaseMapModel> contentMapModels;
        internal MMBaseNodeModel parentNodeModel;
        // 所属导图
        internal MMBaseMapModel mapModel;
        #endregion

        /// <summary>
        /// Every list starts empty rather than null; font, contentImage and customContentWidth stay
        /// null until set.
        /// </summary>
        internal MMBaseNodeModel()
        {
            subNodeIdentifiers = new List<string>();
            leftNodeIDs = new List<string>();
            rightNodeIDs = new List<string>();
            contentMapIdentifiers = new List<string>();
            subNodeModels = new List<MMBaseNodeModel>();
            leftNodeModels = new List<MMBaseNodeModel>();
            rightNodeModels = new List<MMBaseNodeModel>();
            contentMapModels = new List<MMBaseMapModel>();
        }

        internal void AddCustomContentWidth(string layoutName, int width)
        {
            // 拷贝出的节点与原节点可能共用一个字典，所以换成新的字典
            var widths = customContentWidth == null ? new Dictionary<string, int>() : new Dictionary<string, int>(customContentWidth);
            // For example, an existing {"a":120} plus ("b", 80) gives a new dictionary
            // {"a":120,"b":80}, and the old dictionary object is not changed.
            widths[layoutName] = width;
            customContentWidth = widths;
        }

        #region 数据库
        // 节点对应的表行
        internal NodeTable GetNodeTable()
        {
            NodeTable row = new NodeTable();
            FillNodeTable(row);
            return row;
        }

        internal void FillNodeTable(NodeTable row)
        {
            row.identifier = identifier;
            row.sourceIdentifier = sourceIdentifier;
            row.parentIdentifier = parentIdentifier;
            row.mapIdentifier = mapIdentifier;
            row.nodeType = (int)nodeType;
            row.hideSubNode = hideSubNode;
            row.nodeString = nodeString;
            // Children ["x","y"] are stored as "x,y"; an empty list is stored as an empty string.
            row.subNodeIdentifiers = string.Join(",", subNodeIdentifiers);
            row.leftNodeIDs = string.Join(",", leftNodeIDs);
            row.rightNodeIDs = string.Join(",", rightNodeIDs);
            row.contentMapIdentifiers = string.Join(",", contentMapIdentifiers);
            // An empty string means the node has no font.
            row.font = "";
            if (font != null)
            {
                // The size is written with the invariant culture so its decimal point does not
                // depend on the machine; the style is the FontStyle flags as an integer.
                row.font = MMSqliteDataManager.DictionaryToString(new Dictionary<string, string> {
                    { "name", font.Name },
                    { "size", font.Size.ToString(CultureInfo.InvariantCulture) },
                    { "style", ((int)font.Style).ToString() } });
            }
            // ToHtml gives a color name for known colors and #RRGGBB otherwise, so alpha is not
            // stored.
            row.textColor = ColorTranslator.ToHtml(textColor);
            row.borderColor = ColorTranslator.ToHtml(borderColor);
            row.contentColor = ColorTranslator.ToHtml(contentColor);
            // Size.ToString gives text such as {Width=40, Height=30}.
            row.imageSize = imageSize.ToString();
            row.alignment = (int)alignment;
            // A null dictionary is stored as an empty string.
            row.customContentWidth = MMSqliteDataManager.DictionaryToString(customContentWidth);
        }

        // 保存（插入或替换）本节点的一行；图片节点的图片还没有文件时存为文件
        internal void SaveToDataBase()
        {
            MMSqliteDataManager manager = MMSqliteDataManager.ShareManager();
            NodeTable row = GetNodeTable();
            // Only the row write is inside the lock; the picture file below is written outside it.
            lock (MMSqliteDataManager.dbLock)
            {
                manager.DataBase.InsertOrReplace(row);
            }
            // A picture is written only when no resource file exists yet, so a later change to
            // contentImage does not replace an existing file here.
            if (nodeType == MMNodeType.Image && contentImage != null && string.IsNullOrEmpty(Util.GetImageNodeResFile(identifier)))
            {
                contentImage.Save(Util.CreateImageResPath(identifier), ImageFormat.Png);
            }
        }

        // 保存本节点、整个子树以及子树中的子导图
        internal void SaveData()
        {
            SaveToDataBase();
            foreach (MMBaseNodeModel sub in subNodeModels)
            {
                // Children take this node's map fields before saving, so a subtree moved or copied
                // into another map is written under this map's identifier.
                sub.mapIdentifier = mapIdentifier;
                sub.mapModel = mapModel;
                sub.SaveData();
            }
            foreach (MMMapModel map in contentMapModels)
            {
                // 拷贝出的子导图加入所在工作空间，放在本节点所在导图之下
                map.sourceNodeModel = this;
                map.sourceNodeIdentifier = identifier;
                // The Contains check keeps a map from being added to the workspace twice when the
                // subtree is saved again.
                if (map.spaceModel != null && !map.spaceModel.mapModels.Contains(map))
                {
                    map.parentFileModle = mapModel;
                    map.parentIdentifier = mapIdentifier;
                    map.spaceModel.mapModels.Add(map);
                }
                map.SaveAll();
            }
        }

        // 删除本节点、整个子树的数据以及其中的子导图
        internal void RemoveData()
        {
            foreach (MMBaseNodeModel sub in subNodeModels.ToArray())
            {
                sub.RemoveData();
            }
            // Loops over a copy, because removing a map whose sourceNodeModel is this node calls
            // back into RemoveContentMapModel and changes contentMapModels.
            foreach (MMMapModel map in contentMapModels.ToArray())
            {
                // A map in a workspace is removed through spaceModel.RemoveMap; a map with no
                // workspace removes only its own data.
                if (map.spaceModel != null)
                {
                    map.spaceModel.RemoveMap(map);
                }
                else
                {
                    map.RemoveData();
                }
            }
            // The node's own row is deleted last, after its children and maps.
            lock (MMSqliteDataManager.dbLock)
            {
                MMSqliteDataManager.ShareManager().DataBase.Delete<NodeTable>(identifier);
            }
        }
        #endregion

        #region 后台线程
        /// <summary>
        /// Shared by every node. The queue object is also the monitor that guards all three
        /// background fields.
        /// </summary>
        private static readonly Queue<Action> backgroundActions = new Queue<Action>();
        /// <summary>
        /// Created on the first enqueue and then reused. As a background thread, it does not keep
        /// the process alive.
        /// </summary>
        private static Thread backgroundThread;
        /// <summary>
        /// True while an action runs outside the lock, so an empty queue alone does not mean the
        /// work is finished.
        /// </summary>
        private static bool backgroundBusy;

        // 在唯一的后台线程中按顺序执行
        internal void RunActionInBackgroundThread(Action action)
        {
            lock (backgroundActions)
            {
                backgroundActions.Enqueue(action);
                if (backgroundThread == null)
                {
                    backgroundThread = new Thread(runBackgroundActions);
                    backgroundThread.IsBackground = true;
                    backgroundThread.Start();
                }
                // Wakes the worker if it is waiting on an empty queue. Waiters in
                // WaitBackgroundActions also wake and check their condition again.
                Monitor.PulseAll(backgroundActions);
            }
        }

        // 等到后台线程的动作全部执行完
        internal static void WaitBackgroundActions()
        {
            // On the worker thread itself, waiting would never end, because the running action
            // could not finish, so it returns at once.
            if (Thread.CurrentThread == backgroundThread) return;
            lock (backgroundActions)
            {
                // Loops because Monitor.Wait also returns on pulses that do not mean the work is
                // finished, such as the one from a new enqueue.
                while (backgroundActions.Count > 0 || backgroundBusy)
                {
                    Monitor.Wait(backgroundActions);
                }
            }
        }

        private static void runBackgroundActions()
        {
            while (true)
            {
                Action action;
                lock (backgroundActions)
                {
                    while (backgroundActions.Count == 0)
                    {
                        // Clearing the flag and pulsing before the wait is what wakes
                        // WaitBackgroundActions once the queue is empty.
                        backgroundBusy = false;
                        Monitor.PulseAll(backgroundActions);
                        Monitor.Wait(backgroundActions);
                    }
                    action = backgroundActions.Dequeue();
                    backgroundBusy = true;
                }
                try
                {
                    // Runs outside the lock so new actions can be queued meanwhile. An exception
                    // is recorded, and the loop moves on to the next action.
                    action();
                }
                catch (Exception ex)
                {
                    CountlySDK.Countly.RecordException(ex.Message, ex.StackTrace);
                }
            }
        }
        #endregion
    }
}

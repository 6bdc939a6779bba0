/*
 * A mind-map node model. A node is either created fresh with a new GUID or rebuilt from a
 * NodeTable row, whose comma-joined ID lists and its font, color and size strings are parsed back
 * into fields. Every tree edit (add, move, remove, delete, copy) keeps three list pairs in step:
 * subNodeModels with subNodeIdentifiers, leftNodeModels with leftNodeIDs, and rightNodeModels with
 * rightNodeIDs, each model list matching its ID list in order. Changes are persisted through
 * SaveToDataBase, some at once and some through RunActionInBackgroundThread. Most failures are
 * reported to Countly and then rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Imaging;
using PririRo.View;

namespace PririRo.Inner
{
    // 节点Model
    class MMNodeModel : MMBaseNodeModel
    {
        // 关联的视图
        public MMBaseNode NodeControl { get; set; }

        /// <summary>
        /// A new node gets a fresh GUID string as its identifier and centered text; every other
        /// field keeps what the base constructor set.
        /// </summary>
        public MMNodeModel()
            : base()
        {
            identifier = Guid.NewGuid().ToString();
            alignment = MMTextAlignment.Center;
        }

        // 从数据库中读取
        internal MMNodeModel(NodeTable nodeTable)
            : base()
        {
            // A failure while reading the fields is recorded and passed on, so no half-read node
            // is used or saved back.
            try {
                identifier = nodeTable.identifier;
                sourceIdentifier = nodeTable.sourceIdentifier;
                parentIdentifier = nodeTable.parentIdentifier;
                mapIdentifier = nodeTable.mapIdentifier;
                // The type is stored as an integer and cast back without a range check, so an
                // unknown number becomes an unnamed enum value rather than an error.
                nodeType = (MMNodeType)nodeTable.nodeType;
                hideSubNode = nodeTable.hideSubNode;
                nodeString = nodeTable.nodeString;
                if (nodeTable.subNodeIdentifiers != null && nodeTable.subNodeIdentifiers.Length > 0)
                {
                    // ID lists are stored comma-joined, so "a,b,c" becomes ["a","b","c"]; a null
                    // or empty column leaves the list the base constructor set.
                    subNodeIdentifiers = nodeTable.subNodeIdentifiers.Split(',').ToList<string>();
                }
                if (nodeTable.leftNodeIDs != null && nodeTable.leftNodeIDs.Length > 0)
                {
                    leftNodeIDs = nodeTable.leftNodeIDs.Split(',').ToList<string>();
                }
                if (nodeTable.rightNodeIDs != null && nodeTable.rightNodeIDs.Length > 0)
                {
                    rightNodeIDs = nodeTable.rightNodeIDs.Split(',').ToList<string>();
                }
                if (nodeTable.contentMapIdentifiers != null && nodeTable.contentMapIdentifiers.Length > 0)
                {
                    contentMapIdentifiers = nodeTable.contentMapIdentifiers.Split(',').ToList<string>();
                }
                if (nodeTable.font != null && nodeTable.font.Length > 0)
                {
                    // The font column is a key/value string; "name", "size" and "style" must all
                    // be present, otherwise the dictionary indexer throws and the catch below
                    // reports and rethrows it.
                    var dic = MMSqliteDataManager.StringToDictionary(nodeTable.font);
                    string name = dic["name"];
                    string size = dic["size"];
                    // Style is the integer of the FontStyle flags, for example 3 for Bold plus
                    // Italic.
                    FontStyle style = (FontStyle)Convert.ToInt32(dic["style"]);
                    // The size is stored as the Font gives it, in the invariant culture, e.g. "10.5".
                    font = new Font(name, Convert.ToSingle(size, System.Globalization.CultureInfo.InvariantCulture),style);
                }
                if (nodeTable.textColor.Length > 0)
                {
                    // Colors are stored in HTML form, such as "#FF0000" or a color name, and read
                    // back with ColorTranslator; an empty column keeps the default color.
                    textColor = System.Drawing.ColorTranslator.FromHtml(nodeTable.textColor);
                }

                if (nodeTable.borderColor.Length > 0)
                {
                    borderColor = System.Drawing.ColorTranslator.FromHtml(nodeTable.borderColor);
                }
                if (nodeTable.contentColor.Length > 0)
                {
                    contentColor = System.Drawing.ColorTranslator.FromHtml(nodeTable.contentColor);
                }
                if (nodeTable.imageSize.Length > 0)
                {
                    // The size is stored as Size.ToString gives it, e.g. "{Width=120, Height=80}";
                    // stripping the first and last character leaves "Width=120, Height=80".
                    var sizeText = nodeTable.imageSize.Substring(1, nodeTable.imageSize.Length - 2);
                    //Size
                    int width = 0, height = 0;
                    string[] sizeParts = sizeText.Split(new char[] { ',' },
                        StringSplitOptions.RemoveEmptyEntries);
                    foreach (string sizePart in sizeParts)
                    {
                        // Each part, such as " Height=80", is trimmed and split on '=' into a key
                        // and a number; parts without exactly two pieces are skipped.
                        string[] keyValue = sizePart.Trim().Split(new char[] { '=' },
                            StringSplitOptions.RemoveEmptyEntries);
                        if (keyValue.Length == 2)
                        {
                            if (keyValue[0].Trim().Equals("Width"))
                            {
                                width = Convert.ToInt32(keyValue[1].Trim());
                            }
                            else if (keyValue[0].Trim().Equals("Height"))
                            {
                                height = Convert.ToInt32(keyValue[1].Trim());
                            }
                        }
                    }
                    // A key that never appears leaves its side at 0, so "{Width=120}" gives a size
                    // of 120 by 0.
                    imageSize = new Size(width, height);
                }
                alignment = (MMTextAlignment)nodeTable.alignment;
                // Only image nodes load a bitmap, from the resource file named by the node's
                // identifier; if no path is found, contentImage stays unset.
                if (nodeType == MMNodeType.Image)
                {
                    string imagePath = Util.GetImageNodeResFile(identifier);
                    if (!string.IsNullOrEmpty(imagePath))
                    {
                        contentImage = new Bitmap(imagePath);
                    }
                }

                // Per-key content widths are stored as a dictionary string whose values must parse
                // as integers; a null result leaves the field as it was.
                var widthDict = MMSqliteDataManager.StringToDictionary(nodeTable.customContentWidth);
                if (widthDict != null)
                {
                    customContentWidth = widthDict.ToDictionary(k => k.Key, k => Convert.ToInt32(k.Value));
                }
            } catch (Exception ex) {
                // The bare throw passes the original exception on with its stack trace after it is
                // reported.
                CountlySDK.Countly.RecordException(ex.Message, ex.StackTrace);
                throw;
            }
        }

        /// <summary>
        /// Looks up one stored node by identifier, with the identifier passed as a query parameter
        /// and the table name taken from the NodeTable type name.
        /// </summary>
        internal static MMNodeModel FindFromDataBase(string identifier) {
            MMSqliteDataManager manager = MMSqliteDataManager.ShareManager();
            string tableName = typeof(NodeTable).Name;
            string sql = "select * from \"" + tableName + "\"" + " where identifier = ?";
            var cmd = manager.DataBase.CreateCommand(sql, identifier);
            // No row gives null; if several rows match, only the first is used.
            var list = cmd.ExecuteQuery<NodeTable>();
            if (list == null || list.Count == 0)
                return null;
            // The constructor fills identifier lists only; no parent, child or map models are
            // linked to the returned node.
            return new MMNodeModel(list[0]);
        }

        // 拷贝节点
        internal static MMNodeModel CopyNodeModel(MMNodeModel nodeModel, string copyPrefix,bool saveToDatabase)
        {
            try
            {
                // The copy starts with its own fresh GUID, so even an empty prefix gives an
                // identifier that differs from the source.
                MMNodeModel newNodeModel = new MMNodeModel();
                // sourceIdentifier points at the first node in a chain of copies: copying a copy
                // keeps the original's identifier rather than the intermediate one.
                if (nodeModel.sourceIdentifier != null && nodeModel.sourceIdentifier.Length > 0)
                {
                    newNodeModel.sourceIdentifier = nodeModel.sourceIdentifier;
                }
                else
                {
                    newNodeModel.sourceIdentifier = nodeModel.identifier;
                }
                // With prefix "copy_" the identifier becomes "copy_" followed by the new GUID.
                newNodeModel.identifier = copyPrefix + newNodeModel.identifier;
                newNodeModel.nodeType = nodeModel.nodeType;
                newNodeModel.nodeString = nodeModel.nodeString;
                // Font, colors, size and the custom width dictionary are assigned, not duplicated,
                // so the copy shares the same Font and dictionary objects as the source.
                newNodeModel.font = nodeModel.font;
                newNodeModel.textColor = nodeModel.textColor;
                newNodeModel.contentColor = nodeModel.contentColor;
                newNodeModel.borderColor = nodeModel.borderColor;
                newNodeModel.imageSize = nodeModel.imageSize;
                newNodeModel.alignment = nodeModel.alignment;
                newNodeModel.hideSubNode = nodeModel.hideSubNode;
                newNodeModel.customContentWidth = nodeModel.customContentWidth;
                if (nodeModel.contentImage != null)
                {
                    // The image, by contrast, is cloned, so each node holds its own bitmap.
                    newNodeModel.contentImage = nodeModel.contentImage.Clone() as Image;
                }
                // Children are copied depth-first with the same prefix and save flag; when saving,
                // each child is stored before its parent, because the parent's save comes at the
                // end of its own call.
                if (nodeModel.subNodeModels.Count > 0)
                {
                    List<MMBaseNodeModel> subNodeModels = new List<MMBaseNodeModel>();
                    List<string> subNodeIdentifiers = new List<string>();
                    foreach (MMNodeModel subNode in nodeModel.subNodeModels)
                    {
                        MMNodeModel newSubNode = CopyNodeModel(subNode, copyPrefix, saveToDatabase);
                        // The parent fields are set here for children only; the top copy's parent
                        // and map identifiers are left for the caller to set.
                        newSubNode.parentIdentifier = newNodeModel.identifier;
                        newSubNode.parentNodeModel = newNodeModel;
                        subNodeModels.Add(newSubNode);
                        subNodeIdentifiers.Add(newSubNode.identifier);
                    }
                    if (nodeModel.leftNodeIDs != null && nodeModel.leftNodeIDs.Count > 0)
                    {
                        List<string> leftNodeIDs = new List<string>();
                        List<MMBaseNodeModel> leftNodeModels = new List<MMBaseNodeModel>();
                        foreach (string leftNodeID in nodeModel.leftNodeIDs)
                        {
                            // Sides are mapped by position: an old child's index in
                            // subNodeIdentifiers is its copy's index in the new list, e.g. old
                            // ["a","b","c"] with left ["b"] gives index 1 and so the second new
                            // identifier.
                            string newID = subNodeIdentifiers[nodeModel.subNodeIdentifiers.IndexOf(leftNodeID)];
                            leftNodeIDs.Add(newID);
                            // The copied model with that new identifier is then found by a linear
                            // scan, so leftNodeModels lines up with leftNodeIDs.
                            foreach (MMNodeModel leftNode in subNodeModels)
                            {
                                if (leftNode.identifier.Equals(newID))
                                {
                                    leftNodeModels.Add(leftNode);
                                    break;
                                }
                            }
                        }
                        newNodeModel.leftNodeIDs = leftNodeIDs;
                        newNodeModel.leftNodeModels = leftNodeModels;
                    }
                    if (nodeModel.rightNodeIDs != null && nodeModel.rightNodeIDs.Count > 0)
                    {
                        List<string> rightNodeIDs = new List<string>();
                        List<MMBaseNodeModel> rightNodeModels = new List<MMBaseNodeModel>();
                        foreach (string rightNodeID in nodeModel.rightNodeIDs)
                        {
                            // Same positional mapping as for the left side.
                            string newID = subNodeIdentifiers[nodeModel.subNodeIdentifiers.IndexOf(rightNodeID)];
                            rightNodeIDs.Add(newID);
                            foreach (MMNodeModel rightNode in subNodeModels)
                            {
                                if (rightNode.identifier.Equals(newID))
                                {
                                    rightNodeModels.Add(rightNode);
                                    break;
                                }
                            }
                        }
                        newNodeModel.rightNodeIDs = rightNodeIDs;
                        newNodeModel.rightNodeModels = rightNodeModels;
                    }
                    // If the original has no children, the copy keeps the lists the base
                    // constructor gave it.
                    newNodeModel.subNodeIdentifiers = subNodeIdentifiers;
                    newNodeModel.subNodeModels = subNodeModels;
                }
                if (nodeModel.contentMapModels != null && nodeModel.contentMapModels.Count > 0)
                {
                    List<MMBaseMapModel> contentMapModels = new List<MMBaseMapModel>();
                    List<string> contentMapIdentifiers = new List<string>();
                    // Content maps are copied with saving turned off, whatever saveToDatabase
                    // says, and each copy is pointed back at the new node.
                    foreach (MMMapModel mapModel in nodeModel.contentMapModels)
                    {
                        MMMapModel newMapModel = MMMapModel.CopyMapModel(mapModel, copyPrefix, false);
                        contentMapModels.Add(newMapModel);
                        contentMapIdentifiers.Add(newMapModel.identifier);
                        newMapModel.sourceNodeModel = newNodeModel;
                    }
                    newNodeModel.contentMapModels = contentMapModels;
                    // Map identifiers are rebuilt from the loaded map models, so identifiers
                    // without loaded models are not carried over.
                    newNodeModel.contentMapIdentifiers = contentMapIdentifiers;
                }
                // This saves only this node; children that needed saving were saved in their own
                // recursive calls.
                if (saveToDatabase)
                {
                    newNodeModel.SaveToDataBase();
                }
                return newNodeModel;
            }
            catch (Exception ex)
            {
                CountlySDK.Countly.RecordException(ex.Message,ex.StackTrace);
                throw;
            }
        }

        /// <summary>
        /// Copies a single node without children or maps. The identifier is the prefix plus the
        /// original identifier, so copying the same node twice with the same prefix gives the same
        /// identifier. sourceIdentifier and hideSubNode are not set, and nothing is saved.
        /// </summary>
        internal static MMNodeModel  CopySelf(MMNodeModel nodeModel, string copyPrefix)
        {
            MMNodeModel newNodeModel = new MMNodeModel();
            newNodeModel.identifier = copyPrefix + nodeModel.identifier;
            newNodeModel.nodeType = nodeModel.nodeType;
            newNodeModel.nodeString = nodeModel.nodeString;
            newNodeModel.font = nodeModel.font;
            newNodeModel.textColor = nodeModel.textColor;
            newNodeModel.contentColor = nodeModel.contentColor;
            newNodeModel.borderColor = nodeModel.borderColor;
            newNodeModel.imageSize = nodeModel.imageSize;
            newNodeModel.alignment = nodeModel.alignment;
            newNodeModel.customContentWidth = nodeModel.customContentWidth;

            if (nodeModel.contentImage != null)
            {
                newNodeModel.contentImage = nodeModel.contentImage.Clone() as Image;
            }
            return newNodeModel;
        }

        // 删除子节点
        internal void DeleteSubModel(MMNodeModel subModel)
        {
            try
            {
                // A child is looked for on the right side first and removed from only one side.
                if (rightNodeModels.Contains(subModel))
                {
                    rightNodeModels.Remove(subModel);
                    Catogory.RemoveStringItem(rightNodeIDs, subModel.identifier);
                }
                else if (leftNodeModels.Contains(subModel))
                {
                    leftNodeModels.Remove(subModel);
                    Catogory.RemoveStringItem(leftNodeIDs, subModel.identifier);
                }
                if (subNodeModels.Contains(subModel))
                {
                    subNodeModels.Remove(subModel);
                    Catogory.RemoveStringItem(subNodeIdentifiers, subModel.identifier);
                }
                // Unlike RemoveSubModel, the child's own data is removed through RemoveData, and
                // then this node is saved with its shortened lists on the calling thread.
                subModel.RemoveData();
                this.SaveToDataBase();
            }
            catch (Exception ex)
            {
                CountlySDK.Countly.RecordException(ex.Message,ex.StackTrace);
                throw;
            }
        }

        // 删除子节点
        internal static void Delete( MMNodeModel parentNodeModel, MMNodeModel preDeleteModel)
        {
            if (parentNodeModel != null)
            {
                // With a parent, the parent's lists are updated and saved as well.
                parentNodeModel.DeleteSubModel(preDeleteModel);
            }
            else
            {
                // A node without a parent, such as a root, only has its own data removed.
                preDeleteModel.RemoveData();
            }
        }

        // 添加子节点
        internal void AddSubModel(MMNodeModel subModel)
        {
            // A null index gives the default placement, which balances the node between the right
            // and left sides.
            AddSubModel(subModel,null);
        }

        // 添加子节点
        internal void AddSubModel(MMNodeModel subModel,MMNodeIndex nodeIndex)
        {
            // Saving is on by default.
            AddSubModel(subModel,nodeIndex,true);
        }



        // 添加子节点
        internal void AddSubModel(MMNodeModel subModel, MMNodeIndex nodeIndex,bool saveData)
        {
            try {
                // A node that already belongs to a parent, even this one, is detached first;
                // RemoveSubModel also schedules background saves of the old parent and the node.
                if (subModel.parentNodeModel != null)
                {
                    if (subModel.parentNodeModel.subNodeModels != null) {
                        if (subModel.parentNodeModel.subNodeModels.Contains(subModel)) {
                            MMNodeModel nodeModel = subModel.parentNodeModel as MMNodeModel;
                            nodeModel.RemoveSubModel(subModel);
                        }
                    }
                }
                // Each side's model and ID lists are created together, so both lists in a pair
                // exist and stay aligned.
                if (leftNodeModels == null)
                {
                    leftNodeModels = new List<MMBaseNodeModel>();
                    leftNodeIDs = new List<string>();
                }
                if (rightNodeModels == null)
                {
                    rightNodeModels = new List<MMBaseNodeModel>();
                    rightNodeIDs = new List<string>();
                }

                // TotalIndex places the node in the child list: an index past the end appends it,
                // and a negative index skips that list entirely.
                if (nodeIndex != null)
                {
                    // For example, a TotalIndex of 5 with 3 children appends the node at position
                    // 3.
                    int totalIndex = nodeIndex.TotalIndex;
                    int leftIndex = nodeIndex.LeftIndex;
                    int rightIndex = nodeIndex.RightIndex;
                    if (totalIndex >= 0)
                    {
                        if (totalIndex < subNodeModels.Count)
                        {
                            subNodeModels.Insert(totalIndex, subModel);
                            subNodeIdentifiers.Insert(totalIndex, subModel.identifier);
                        }
                        else
                        {
                            subNodeModels.Add(subModel);
                            subNodeIdentifiers.Add(subModel.identifier);
                        }
                    }
                    // The left index is checked first; only when it is negative is the right index
                    // used, so the node lands on one side at most.
                    if (leftIndex >= 0)
                    {
                        if (leftNodeModels == null)
                        {
                            leftNodeModels = new List<MMBaseNodeModel>();
                            leftNodeIDs = new List<string>();
                        }
                        // As with the total index, an index past the end appends.
                        if (leftNodeModels.Count > leftIndex)
                        {
                            leftNodeModels.Insert(leftIndex, subModel);
                            leftNodeIDs.Insert(leftIndex, subModel.identifier);
                        }
                        else
                        {
                            leftNodeModels.Add(subModel);
                            leftNodeIDs.Add(subModel.identifier);
                        }
                    }
                    else if (rightIndex >= 0)
                    {
                        if (rightNodeModels == null)
                        {
                            rightNodeModels = new List<MMBaseNodeModel>();
                            rightNodeIDs = new List<string>();
                        }
                        if (rightNodeModels.Count > rightIndex)
                        {
                            rightNodeModels.Insert(rightIndex, subModel);
                            rightNodeIDs.Insert(rightIndex, subModel.identifier);
                        }
                        else
                        {
                            rightNodeModels.Add(subModel);
                            rightNodeIDs.Add(subModel.identifier);
                        }
                    }
                }
                else
                {
                    // Default placement: the first two children go right, and after that a child
                    // goes left while the right side has more. The counts (right, left) run (1,0),
                    // (2,0), (2,1), (2,2), (3,2), (3,3), giving the order R, R, L, L, R, L.
                    this.subNodeModels.Add(subModel);
                    this.subNodeIdentifiers.Add(subModel.identifier);
                    if (rightNodeIDs.Count >=2 && rightNodeIDs.Count > leftNodeIDs.Count)
                    {
                        this.leftNodeIDs.Add(subModel.identifier);
                        this.leftNodeModels.Add(subModel);
                    }
                    else {
                        this.rightNodeIDs.Add(subModel.identifier);
                        this.rightNodeModels.Add(subModel);
                    }
                }

                // Only the added node's own fields take this node's parent and map; its
                // descendants keep their map identifiers and map model.
                subModel.parentIdentifier = this.identifier;
                subModel.mapIdentifier = this.mapIdentifier;
                subModel.parentNodeModel = this;
                subModel.mapModel = this.mapModel;
                if (saveData)
                {
                    // The saves run later on a background thread, child before parent, so the
                    // database may not yet show the change when this method returns.
                    RunActionInBackgroundThread(() => {
                        subModel.SaveData();
                        this.SaveToDataBase();
                    });
                }
            }
            catch (Exception ex)
            {
                CountlySDK.Countly.RecordException(ex.Message,ex.StackTrace);
                throw;
            } 
        }

        // 移除子节点
        internal void RemoveSubModel(MMNodeModel subModel)
        {
            try {
                subNodeModels.Remove(subModel);
                // The model is detached, not deleted: its data stays and is saved again. Its
                // parent fields are not changed here; callers such as AddSubModel and
                // MoveToParentModel set new ones afterwards.
                Catogory.RemoveStringItem(subNodeIdentifiers, subModel.identifier);
                if (rightNodeModels.Contains(subModel))
                {
                    rightNodeModels.Remove(subModel);
                    Catogory.RemoveStringItem(rightNodeIDs,subModel.identifier);
                }
                else if (leftNodeModels.Contains(subModel))
                {
                    leftNodeModels.Remove(subModel);
                    Catogory.RemoveStringItem(leftNodeIDs, subModel.identifier);
                }
                // Both saves are queued to a background thread, so they run after this method
                // returns.
                RunActionInBackgroundThread(() => {
                    subModel.SaveToDataBase();
                    SaveToDataBase();
                });

            }
            catch (Exception ex)
            {
                CountlySDK.Countly.RecordException(ex.Message,ex.StackTrace);
                throw;
            }
        }

        /// <summary>
        /// Moves this node under parentModel at the given position. It also serves to reorder a
        /// node under its current parent.
        /// </summary>
        internal void MoveToParentModel(MMNodeModel parentModel, MMNodeIndex nodeIndex,bool saveData)
        {
            try {
                if (parentNodeModel != parentModel)
                {
                    // Moving to a different parent needs a current parent that is an MMNodeModel;
                    // that parent is detached (which queues background saves) and is also saved at
                    // once here.
                    MMNodeModel oldParentModel = (MMNodeModel)this.parentNodeModel;
                    oldParentModel.RemoveSubModel(this);
                    oldParentModel.SaveToDataBase();
                    // The node takes its new parent's map and parent, as in AddSubModel.
                    parentIdentifier = parentModel.identifier;
                    mapIdentifier = parentModel.mapIdentifier;
                    parentNodeModel = parentModel;
                    mapModel = parentModel.mapModel;
                }
                // The new parent's child lists are created if missing; its left and right lists
                // are not created here and must already exist.
                if (parentModel.subNodeModels == null)
                {
                    parentModel.subNodeModels = new List<MMBaseNodeModel>();
                }
                if (parentModel.subNodeIdentifiers == null)
                {
                    parentModel.subNodeIdentifiers = new List<string>();
                }
                // The node is taken out of the target parent's lists before being put back, so a
                // move within the same parent becomes a reorder rather than a duplicate entry.
                parentModel.subNodeModels.Remove(this);
                Catogory.RemoveStringItem(parentModel.subNodeIdentifiers, this.identifier);
                // The node is removed from each side that lists it, whether left, right or both.
                if ((parentModel.leftNodeIDs != null) && Catogory.ContainsStringItem(parentModel.leftNodeIDs, this.identifier))
                {
                    Catogory.RemoveStringItem(parentModel.leftNodeIDs, this.identifier);
                    parentModel.leftNodeModels.Remove(this);
                }
                if ((parentModel.rightNodeIDs != null) && Catogory.ContainsStringItem(parentModel.rightNodeIDs, this.identifier))
                {
                    Catogory.RemoveStringItem(parentModel.rightNodeIDs, this.identifier);
                    parentModel.rightNodeModels.Remove(this);
                }
                if (nodeIndex != null)
                {
                    if (nodeIndex.TotalIndex >= 0)
                    {
                        if (nodeIndex.TotalIndex < parentModel.subNodeModels.Count)
                        {
                            parentModel.subNodeModels.Insert(nodeIndex.TotalIndex, this);
                            parentModel.subNodeIdentifiers.Insert(nodeIndex.TotalIndex, this.identifier);
                        }
                        else
                        {
                            parentModel.subNodeModels.Add(this);
                            parentModel.subNodeIdentifiers.Add(this.identifier);
                        }
                    }
                    // Unlike AddSubModel, the left and right indexes are applied independently; a
                    // negative value leaves that side without the node.
                    if (nodeIndex.LeftIndex >= 0)
                    {
                        if (nodeIndex.LeftIndex < parentModel.leftNodeModels.Count)
                        {
                            parentModel.leftNodeModels.Insert(nodeIndex.LeftIndex, this);
                            parentModel.leftNodeIDs.Insert(nodeIndex.LeftIndex, this.identifier);
                        }
                        else
                        {
                            parentModel.leftNodeModels.Add(this);
                            parentModel.leftNodeIDs.Add(this.identifier);
                        }
                    }
                    if (nodeIndex.RightIndex >= 0)
                    {
                        if (nodeIndex.RightIndex < parentModel.rightNodeModels.Count)
                        {
                            parentModel.rightNodeModels.Insert(nodeIndex.RightIndex, this);
                            parentModel.rightNodeIDs.Insert(nodeIndex.RightIndex, this.identifier);
                        }
                        else
                        {
                            parentModel.rightNodeModels.Add(this);
                            parentModel.rightNodeIDs.Add(this.identifier);
                        }
                    }
                }
                else
                {

                    parentModel.subNodeModels.Add(this);
                    parentModel.subNodeIdentifiers.Add(this.identifier);
                    // Default placement follows the same balance as AddSubModel, written the other
                    // way round: with (right, left) at (2,0) or (2,1) the node goes left, and at
                    // (2,2) it goes right.
                    if (parentModel.rightNodeModels.Count >= 2)
                    {
                        if (parentModel.rightNodeModels.Count <= parentModel.leftNodeModels.Count)
                        {
                            parentModel.rightNodeModels.Add(this);
                            parentModel.rightNodeIDs.Add(this.identifier);
                        }
                        else
                        {
                            parentModel.leftNodeModels.Add(this);
                            parentModel.leftNodeIDs.Add(this.identifier);
                        }
                    }
                    else
                    {
                        parentModel.rightNodeModels.Add(this);
                        parentModel.rightNodeIDs.Add(this.identifier);
                    }
                }
                if (saveData)
                {
                    // The parent is saved before this node, on a background thread.
                    RunActionInBackgroundThread(() =>
                    {
                        parentModel.SaveToDataBase();
                        this.SaveToDataBase();

                    });
                }
            }
            catch (Exception ex)
            {
                CountlySDK.Countly.RecordException(ex.Message,ex.StackTrace);
                throw;
            }
        }

        // 初始化节点的字体、内容信息 比如 根节点为中心节点
        internal void InitTitleAndFont(LayoutHelper layout)
        {
            // Sets a placeholder title and a font for the node type, using the font sizes from
            // layout.
            string fontName = "微软雅黑";
            switch (this.nodeType)
            {
                case MMNodeType.Root:
                    nodeString = "中心节点";
                    font = new Font(fontName, layout.RootFontSize);
                    break;
                case MMNodeType.Main:
                    nodeString = "子主题";
                    font = new Font(fontName, layout.MainFontSize);
                    break;
                case MMNodeType.Normal:
                    nodeString = "子标题";
                    font = new Font(fontName, layout.NormalFontSize);
                    break;
                case MMNodeType.Label:
                    nodeString = "标注";
                    // Labels use the normal size minus 2, for example 14 becomes 12; types without
                    // a case, such as Image, keep their current text and font.
                    font = new Font(fontName, layout.NormalFontSize - 2, FontStyle.Regular);
                    break;
            }
        }

        internal void AddContentMapModel(MMMapModel contentMapModel)
        {
            // Both map lists are created when the identifier list is null, so they stay paired.
            if (contentMapIdentifiers == null)
            {
                contentMapIdentifiers = new List<string>();
                contentMapModels = new List<MMBaseMapModel>();
            }

            contentMapIdentifiers.Add(contentMapModel.identifier);
            // No duplicate check is made: adding the same map twice lists it twice.
            contentMapModels.Add(contentMapModel);
            // The map is pointed back at this node, and then this node is saved on the calling
            // thread.
            contentMapModel.sourceNodeModel = this;

            SaveToDataBase();
        }

        internal void RemoveContentMapModel(MMMapModel contentMapModel)
        {
            // Membership is decided by identifier; the model is then removed by reference.
            if (Catogory.ContainsStringItem(contentMapIdentifiers, contentMapModel.identifier))
            {
                Catogory.RemoveStringItem(contentMapIdentifiers, contentMapModel.identifier);
                contentMapModels.Remove(contentMapModel);
                // When the last map is removed, a normal-node view is told it no longer holds a
                // child map; this method does not save.
                if (contentMapModels.Count == 0)
                {
                    if (this.NodeControl is MMNormalNode)
                    {
                        (this.NodeControl as MMNormalNode).ContainsChildMap = false;
                    }
                }
            }
        }
        
        /// <summary>
        /// Gathers this node's content maps and then those of every descendant, in depth-first
        /// pre-order. Maps nested inside those maps are not visited.
        /// </summary>
        internal List<MMBaseMapModel> GetAllChildMapModels()
        {
            var list = new List<MMBaseMapModel>();
            if (contentMapModels != null && contentMapModels.Count > 0)
            {
                list.AddRange(contentMapModels);
            }
            // Recursion goes through subNodeModels, which must not be null here.
            foreach(MMNodeModel sub in subNodeModels)
            {
                list.AddRange(sub.GetAllChildMapModels());
            }
            return list;
        }

        // 搜索中使用
        internal List<MMNodeModel> SearchResultForNodeWithKey(string key)
        {
            // Matches are found by case-insensitive substring, this node before its descendants,
            // e.g. key "Plan" matches "project plan".
            var list = new List<MMNodeModel>();
            try {
                if (!string.IsNullOrEmpty(this.nodeString))
                {
                    // An empty key matches every node with non-empty text, because Contains("") is
                    // true; nodes with null or empty text are never returned.
                    if (this.nodeString.ToLower().Contains(key.ToLower()))
                    {
                        list.Add(this);
                    }
                }
                if (this.subNodeModels != null)
                {
                    // Each child's matches are appended in child order, so results follow the
                    // tree's pre-order.
                    foreach (MMNodeModel subNode in this.subNodeModels)
                    {
                        var newList = subNode.SearchResultForNodeWithKey(key);
                        if (newList.Count > 0)
                        {
                            list.AddRange(newList);
                        }
                    }
                }



            } catch (Exception ex) {
                // A failure is reported but not rethrown, so the caller gets the matches found
                // before it.
                CountlySDK.Countly.RecordException(ex.Message, ex.StackTrace);
            }
            return list;
        }

        internal void ClearColor()
        {
            // Nothing is saved when all three colors are already empty.
            if (borderColor == System.Drawing.Color.Empty && contentColor == System.Drawing.Color.Empty && textColor == System.Drawing.Color.Empty)
            {
            }
            else
            {
                // If any color is set, all three are reset to Color.Empty together; e.g. a node
                // with only a text color still has all three reset and is saved once.
                borderColor = System.Drawing.Color.Empty;
                contentColor = System.Drawing.Color.Empty;
                textColor = System.Drawing.Color.Empty;

                SaveToDataBase();
            }

        }
    }
}

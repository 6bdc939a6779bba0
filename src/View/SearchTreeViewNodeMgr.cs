/*
 * Fills a TreeView with search results, with one top-level node per map and a child for each
 * matching node. It also keeps a map-to-nodes table for reverse lookup. Every tree node stores its
 * identifier in Tag, so a selected node's Tag can be passed to either lookup method to recover its
 * map model.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using PririRo.Inner;

namespace PririRo.View
{
  /// <summary>
  /// 用来管理右侧搜索结果的树
  /// </summary>
  internal class SearchTreeViewNodeMgr
  {
    private TreeView _treeView;

    /// <summary>
    /// 节点地图关系表
    /// </summary>
    private Dictionary<MMMapModel, List<MMNodeModel>> _resTable;

    /// <param name="treeView">使用这个类来管理的TreeView</param>
    internal SearchTreeViewNodeMgr(TreeView treeView)
    {
      this._treeView = treeView;
      _resTable = new Dictionary<MMMapModel, List<MMNodeModel>>();
    }

    internal void LoadData(List<MMSearchResult> dataList)
    {
      // The table is replaced on each load, but existing tree nodes are not cleared here, so a
      // second load appends to the tree. Dictionary.Add throws if two results share a map model.
      _resTable = new Dictionary<MMMapModel, List<MMNodeModel>>();
      foreach (var data in dataList)
      {
        _treeView.Nodes.Add(createTreeNode(data));
        _resTable.Add(data.mapModel, data.nodeModels);
      }
      _treeView.ExpandAll();
    }

    private TreeNode createTreeNode(MMSearchResult data)
    {
      var mapModel = data.mapModel;
      var ret = createSingleNode(mapModel.name, mapModel.identifier);
      // Map nodes use image index 1, while the node entries keep the index 0 set by
      // createSingleNode.
      ret.ImageIndex = 1;
      ret.SelectedImageIndex = 1;
      foreach (var model in data.nodeModels)
      {
        ret.Nodes.Add(createSingleNode(model.nodeString, model.identifier));
      }
      return ret;
    }

    private TreeNode createSingleNode(string name, string id)
    {
      var ret = new TreeNode(name);
      ret.Tag = id;
      ret.ImageIndex = 0;
      ret.SelectedImageIndex = 0;
      return ret;
    }

    /// <summary>
    /// 通过MapModelId查询对应的PririRo.Inner.MMMapModel
    /// </summary>
    internal MMMapModel GetMapModelByMapModelId(string mapId)
    {
      // This is a linear scan by identifier that returns null when nothing matches; if identifiers
      // repeat, the first match in key order wins.
      foreach (var item in _resTable.Keys)
      {
        if (item.identifier.Equals(mapId))
          return item;
      }
      return null;
    }

    /// <summary>
    /// 通过节点Id查询其对应的PririRo.Inner.MMMapModel
    /// </summary>
    internal MMMapModel GetMapModelByNodeModelId(string nodeModelId)
    {
      foreach (var mapModel in _resTable.Keys)
      {
        var nodeModels = _resTable[mapModel];
        foreach (var nodeModel in nodeModels)
        {
          if (nodeModel.identifier.Equals(nodeModelId))
          {
            return mapModel;
          }
        }
      }
      return null;
    }
  }
}

using System;
using System.Collections.Generic;

namespace PririRo.Inner
{
    /// <summary>
    /// 工作空间：它的所有导图与文件夹（包括子导图）
    /// </summary>
    internal class MMWorkSpaceModel : PririRo.Inner.MMBaseWorkspaceModel
    {
        internal List<MMMapModel> mapModels = new List<MMMapModel>();

        internal MMWorkSpaceModel() { }

        // 从数据库中读取（不含导图）
        internal MMWorkSpaceModel(WorkSpaceTable row)
        {
            identifier = row.identifier;
            name = row.name;
            rootFileIdentifier = row.rootFileIdentifier;
            lastOpenFileID = row.lastOpenFileID;
        }

        // 新建工作空间（未保存）
        internal static MMWorkSpaceModel CreateNew(string name)
        {
            MMWorkSpaceModel spaceModel = new MMWorkSpaceModel();
            spaceModel.identifier = Guid.NewGuid().ToString();
            spaceModel.name = name;
            return spaceModel;
        }

        // 保存（插入或替换）工作空间的一行
        internal void SaveToDataBase()
        {
            WorkSpaceTable row = new WorkSpaceTable();
            row.identifier = identifier;
            row.name = name;
            row.rootFileIdentifier = rootFileIdentifier;
            row.lastOpenFileID = lastOpenFileID;
            lock (MMSqliteDataManager.dbLock)
            {
                MMSqliteDataManager.ShareManager().DataBase.InsertOrReplace(row);
            }
        }

        // 保存工作空间、所有导图及节点
        internal void SaveAll()
        {
            SaveToDataBase();
            foreach (MMMapModel map in mapModels.ToArray())
            {
                map.SaveAll();
            }
        }

        /// <summary>
        /// 删除导图：从工作空间移除，删除它的数据、节点以及文件树中在它之下的导图
        /// </summary>
        internal void RemoveMap(MMMapModel map)
        {
            mapModels.Remove(map);
            foreach (MMMapModel child in mapModels.FindAll(m => m.parentFileModle == map))
            {
                RemoveMap(child);
            }
            map.RemoveData();
        }
    }
}

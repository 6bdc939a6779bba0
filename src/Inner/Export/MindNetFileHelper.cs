/*
 * Exports a workspace to a .mindnet zip and imports one back into the database. Both directions
 * use one temp folder, ZipPath.tempFilePath, which is wiped on entry. Export writes the JSON and
 * copies each image node's picture into the folder, then zips it. Import unzips into the folder,
 * reads the JSON, saves it through DownloadModel.SaveData and copies pictures back into the image
 * resource folder. Because the folder is shared and cleared on entry, two exports or imports must
 * not run at once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using Newtonsoft.Json;

namespace PririRo.Inner.Export
{
    /// <summary>
    /// .mindnet 文件：zip 包，内含一个 JSON 文档（工作空间、文件、节点，与云端下载同一结构）
    /// 以及每个图片节点的图片 image/&lt;节点identifier&gt;
    /// </summary>
    internal class MindNetFileHelper
    {
        private const string DataFileName = "mindnet.json";

        #region 导出
        internal static void ExportFile(MMWorkSpaceModel space, string path)
        {
            DownloadModel data = new DownloadModel();
            // The workspace is wrapped in its export model so the JSON has the same workspace list
            // as a download.
            data.tworkspaces = new List<MMCodingSpaceModel> { new MMWorkSpaceExportModel(space) };
            data.tfiles = new List<MMCodingMapModel>();
            data.tnodes = new List<MMCodingNodeModel>();
            // Cleared first so files left by an earlier export or import do not end up in this
            // zip.
            ClearTempPath();
            foreach (MMMapModel map in space.mapModels)
            {
                data.tfiles.Add(new MMCodingMapModel(map));
                // Maps without a root node, such as folders made by CreateNewMap, add no nodes.
                if (map.rootNodeModel != null)
                {
                    AddNodes(map.rootNodeModel, data.tnodes);
                }
            }

            // JSON 与图片（temp\image）先放到临时目录，再整个打包
            File.WriteAllText(Path.Combine(ZipPath.tempFilePath, DataFileName), JsonConvert.SerializeObject(data));
            foreach (MMCodingNodeModel node in data.tnodes)
            {
                // A node without a picture file gets an empty result and is skipped.
                string imageFile = Util.GetImageNodeResFile(node.identifier);
                if (!string.IsNullOrEmpty(imageFile))
                {
                    ImageExportUtil.WriteByteToFile(ImageExportUtil.ReadFileToByte(imageFile), ImageExportUtil.CreateExImagePath(node.identifier));
                }
            }
            // Zips the temp folder recursively; the null filter includes every file.
            new FastZip().CreateZip(path, ZipPath.tempFilePath, true, null);
        }

        private static void AddNodes(MMBaseNodeModel node, List<MMCodingNodeModel> nodes)
        {
            // The cast requires every node in the tree to be an MMNodeModel.
            nodes.Add(new MMCodingNodeModel((MMNodeModel)node));
            foreach (MMBaseNodeModel sub in node.subNodeModels)
            {
                AddNodes(sub, nodes);
            }
        }
        #endregion

        #region 导入
        internal static MMWorkSpaceModel ImportFile(string path)
        {
            if (!File.Exists(path))
            {
                throw new Exception("文件不存在：" + path);
            }
            string invalid = "不是有效的 .mindnet 文件：" + path;
            DownloadModel data;
            // Any failure to unzip or parse, including a missing mindnet.json, is reported as an
            // invalid file, with the cause kept as the inner exception.
            try
            {
                ClearTempPath();
                new FastZip().ExtractZip(path, ZipPath.tempFilePath, null);
                data = JsonConvert.DeserializeObject<DownloadModel>(File.ReadAllText(Path.Combine(ZipPath.tempFilePath, DataFileName)));
            }
            catch (Exception e)
            {
                throw new Exception(invalid, e);
            }
            // 工作空间、文件、节点缺一项时 DownloadModel.SaveData 什么也不保存
            if (data == null || data.tworkspaces == null || data.tworkspaces.Count == 0 || data.tfiles == null || data.tfiles.Count == 0
                || data.tnodes == null || data.tnodes.Count == 0)
            {
                throw new Exception(invalid);
            }

            // 已有相同 identifier 的数据被替换
            data.SaveData();
            // Pictures are copied after the rows are saved. A node with no picture in the package
            // gets an empty path and is skipped.
            foreach (MMCodingNodeModel node in data.tnodes)
            {
                string exPath = ImageExportUtil.GetExImagePath(node.identifier);
                if (!string.IsNullOrEmpty(exPath))
                {
                    ImageExportUtil.WriteByteToFile(ImageExportUtil.ReadFileToByte(exPath), Util.CreateImageResPath(node.identifier));
                }
            }
            // Rebuilds the workspace from the database so the returned model has its maps and
            // trees linked, and replaces any loaded copy. Only the first workspace in the package
            // is returned.
            return MMSqliteDataManager.ShareManager().LoadWorkSpaceModel(data.tworkspaces[0].identifier);
        }
        #endregion

        /// <summary>
        /// Deletes the temp folder with all its contents and recreates it empty.
        /// </summary>
        private static void ClearTempPath()
        {
            if (Directory.Exists(ZipPath.tempFilePath))
            {
                Directory.Delete(ZipPath.tempFilePath, true);
            }
            Directory.CreateDirectory(ZipPath.tempFilePath);
        }
    }
}

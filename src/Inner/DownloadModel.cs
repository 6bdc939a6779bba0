/*
 * Holds a downloaded set of workspaces, maps and nodes, writes them to the shared SQLite database,
 * and fetches node images that are missing locally. SaveData runs saveData inside a transaction,
 * opening one only if none is open. saveData converts each downloaded item to its model and saves
 * workspaces first, then maps, then nodes. LoadImage is separate from saving and downloads one
 * image file per qualifying node. ProjectListItem and ImageRecord only carry fields.
 */
using System.Collections.Generic;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.IO;
using SQLite;
using System.Net;

namespace PririRo.Inner
{
    class ProjectListItem
    {
        public string name { get; set; }
        public string identifier { get; set; }

        public ProjectListItem()
        {

        }

        internal ProjectListItem(string name, string identifier)
        {
            this.name = name;
            this.identifier = identifier;
        }
    }

    internal class DownloadModel
    {
        public string state { get; set; }
        public string token { get; set; }
        public List<MMCodingSpaceModel> tworkspaces { get; set; }
        public List<MMCodingMapModel> tfiles { get; set; }
        public List<MMCodingNodeModel> tnodes { get; set; }

        public void SaveData()
        {
            SQLiteConnection db = MMSqliteDataManager.ShareManager().DataBase;
            // Joins a transaction the caller already opened, so the caller's commit or rollback
            // also covers these rows. Otherwise it opens its own; an exception in saveData rolls
            // that transaction back and is passed on.
            if (!db.IsInTransaction)
            {
                db.BeginTransaction();
                try { saveData(); } catch { db.Rollback(); throw; }
                db.Commit();
            }
            else
            {
                saveData();
            }
        }
        /// <summary>
        /// Converts each downloaded workspace to a workspace model without saving anything. Returns
        /// an empty list, never null, when tworkspaces is null or empty.
        /// </summary>
        public List<MMWorkSpaceModel> GetSpaceModel()
        {
            List<MMWorkSpaceModel> ret = new List<MMWorkSpaceModel>();
            if (tworkspaces != null && tworkspaces.Count > 0)
            {
                foreach (var space in tworkspaces)
                {
                    ret.Add(space.GetSpaceModel());
                }
            }
            return ret;
        }
        /// <summary>
        /// Writes only when all three lists hold at least one item. If any list is null or empty,
        /// nothing is saved; for example, two workspaces and three maps with zero nodes saves no
        /// rows at all.
        /// </summary>
        private void saveData()
        {
            if (tworkspaces != null && tworkspaces.Count > 0 && tfiles != null && tfiles.Count > 0 && tnodes != null && tnodes.Count > 0)
            {
          
                foreach (var space in tworkspaces)
                {
                    var model = space.GetSpaceModel();
                    model.SaveToDataBase();
                }

                foreach (var file in tfiles)
                {
                    var model = file.getMapModel();
                    model.SaveToDataBase();
                }

                foreach (var node in tnodes)
                {
                    var model = node.GetNodeModel();
                    model.SaveToDataBase();
                }
            }
        }

        /// <summary>
        /// A node is fetched only when its imageUrl is non-empty and Util.GetImageNodeResFile
        /// returns null or empty for its identifier, so images already on disk are skipped. Does
        /// nothing when tnodes is null. An exception from DownloadImage leaves the loop, so later
        /// nodes are not fetched.
        /// </summary>
        public void LoadImage()
        {
            if (tnodes != null)
            {
                foreach (var node in tnodes)
                {
                    string path = Util.GetImageNodeResFile(node.identifier);
                    if (!string.IsNullOrEmpty(node.imageUrl) && string.IsNullOrEmpty(path))
                    {
                        DownloadImage(node.imageUrl, Util.CreateImageResPath(node.identifier));
                    }
                }
            }
        }

        /// <summary>
        /// Decodes the response body with Image.FromStream and writes the image to path. The
        /// finally block closes the stream and the response even when decoding or saving throws.
        /// </summary>
        private void DownloadImage(string url,string path)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.ServicePoint.Expect100Continue = false;
            request.Method = "GET";
            request.KeepAlive = true;
            request.ContentType = "image/*";
            HttpWebResponse response = (HttpWebResponse)request.GetResponse();
            Stream myResponseStream = null;

            try
            {
                myResponseStream = response.GetResponseStream();
                using (Image image = Image.FromStream(myResponseStream))
                {
                    image.Save(path);
                }
                
            }
            finally
            {
                if (myResponseStream != null)
                    myResponseStream.Close();

                if (response != null)
                    response.Close();
            }
        }
    }
    class ImageRecord
    {
        public string identifier;
        public string imagePath;
    }

}

/*
 * Carries a coding space's four string values (identifier, root file identifier, name, last opened
 * file ID) between workspace model types. One constructor copies them in from an
 * MMBaseWorkspaceModel, and GetSpaceModel copies them out into a new MMWorkSpaceModel.
 * MMWorkSpaceExportModel takes the same values through its base constructor.
 */
using Newtonsoft.Json;

namespace PririRo.Inner
{
    /// <summary>
    /// 本地编码空间模型
    /// </summary>
    class MMCodingSpaceModel
    {
        /**< identifier */
        public string identifier
        {
            get; set;
        }

        /**< rootFileIdentifier */
        public string rootFileIdentifier
        {
            get; set;
        }

        /**< name */
        public string name
        {
            get; set;
        }

        /**< lastOpenFileID */
        public string lastOpenFileID
        {
            get; set;
        }

        //空构造
        public MMCodingSpaceModel()
        {

        }

        //通过基类构建
        public MMCodingSpaceModel(MMBaseWorkspaceModel spaceModel)
        {
            // spaceModel is dereferenced without a check, so a null argument throws
            // NullReferenceException before any field is set.
            this.identifier = spaceModel.identifier;
            this.rootFileIdentifier = spaceModel.rootFileIdentifier;
            this.name = spaceModel.name;
            this.lastOpenFileID = spaceModel.lastOpenFileID;
        }

        /// <summary>
        /// 获取对应模型
        /// </summary>
        /// <returns></returns>
        public MMWorkSpaceModel GetSpaceModel()
        {
            // A new MMWorkSpaceModel is created on each call and filled from this object's current
            // values.
            MMWorkSpaceModel model = new MMWorkSpaceModel();
            model.identifier = this.identifier;
            model.rootFileIdentifier = this.rootFileIdentifier;
            model.name = this.name;
            model.lastOpenFileID = this.lastOpenFileID;
            return model;
        }
    }

    /// <summary>
    /// 编码空间实体导出模型
    /// </summary>
    class MMWorkSpaceExportModel : MMCodingSpaceModel
    {
        /// <summary>
        /// The base constructor runs first and has already copied all four values, or thrown if
        /// spaceModel is null.
        /// </summary>
        public MMWorkSpaceExportModel(MMBaseWorkspaceModel spaceModel) : base(spaceModel)
        {
            this.identifier = spaceModel.identifier;
            this.rootFileIdentifier = spaceModel.rootFileIdentifier;
            this.name = spaceModel.name;
            this.lastOpenFileID = spaceModel.lastOpenFileID;
        }
    }
}

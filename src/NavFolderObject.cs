/*
 * Represents a folder node in the project explorer tree that matches a directory on disk. Its
 * directory name is FolderName when set, otherwise the description of its FolderType. That name
 * becomes a segment of every descendant's path, and when creation is enabled it is also the
 * directory made in OnCreate.
 */
namespace milavan.BIMDesign.UI
{
    using System.IO;
    using KSJ.SDK.PlatformNET.Enum;
    using KSJ.SDK.UI.Explorer;
    using milavan.BIMDesign.Core.EBDEnum;
    using System;

    public class NavFolderObject : NavBaseObject
    {
        #region 构造函数
        public NavFolderObject() : base() { }

        public NavFolderObject(KSJNavObject parent, FolderTypes folderType, bool createFolder = true) : base(parent)
        {
            this.FolderType = folderType;
            this.CreateFlag = createFolder;
        }

        /// <summary>
        /// Without a name or type the folder defaults to the CenterPile type, while a named folder
        /// uses Other.
        /// </summary>
        public NavFolderObject(KSJNavObject parent, bool createFolder = true) : this(parent, FolderTypes.CenterPile, createFolder) { }

        public NavFolderObject(KSJNavObject parent, string folderName, bool createFolder = true) : this(parent, FolderTypes.Other, createFolder)
        {
            this.FolderName = folderName;
        }
        #endregion 构造函数

        #region 属性

        /// <summary>
        /// 文件夹类型
        /// </summary>
        public FolderTypes FolderType { get; set; }

        /// <summary>
        /// 文件夹名称
        /// </summary>
        public string FolderName { get; set; }

        /// <summary>
        /// 文件夹描述
        /// </summary>
        public string Description { get; set; }

        protected bool CreateFlag { get; private set; }

        #endregion 属性

        #region 虚方法重写
        /// <summary>
        /// 获取节点对应图标键值
        /// </summary>
        /// <returns></returns>
        public override string GetIconName()
        {
            return "CSD_FolderTree";
        }

        /// <summary>
        /// 获取节点标题
        /// </summary>
        /// <returns></returns>
        public override string GetName()
        {
            if (!string.IsNullOrEmpty(this.FolderName))
            {
                return this.FolderName;
            }

            // The title prefers FolderName, then the tree node's current text, then the type
            // description. The shown title can therefore differ from DirectoryName, which ignores
            // the tree text.
            if (this.TreeNode != null && !string.IsNullOrEmpty(this.TreeNode.Text))
            {
                return this.TreeNode.Text;
            }

            // Type values below 1 are replaced with Other here, which also changes the stored
            // FolderType.
            if ((int)this.FolderType < 1)
            {
                this.FolderType = FolderTypes.Other;
            }

            return KSJEnum.GetDescrption<FolderTypes>(this.FolderType);
            
        }

        /// <summary>
        /// 获取真实目录名称
        /// </summary>
        /// <returns></returns>
        public override string DirectoryName()
        {
            if (!string.IsNullOrEmpty(this.FolderName))
            {
                return this.FolderName;
            }
            return KSJEnum.GetDescrption<FolderTypes>(this.FolderType);
        }
        #endregion 虚方法重写

        #region 虚方法扩展

        protected override void OnCreate()
        {
            // The directory is made only when the constructor was given createFolder true.
            if (this.CreateFlag)
            {
                CreateDirectory();
            }
        }

        #endregion 虚方法扩展

        #region 私有方法
        private bool IsMicroStationFile(string fileName)
        {
            string extension = Path.GetExtension(fileName);
            extension = extension.ToUpper();
            return extension == ".DGN" || extension == ".DGNLIB" || extension == ".CELL";
        }

        private void CreateDirectory()
        {
            // Resolves to the same path as GetFullPath, and Directory.CreateDirectory also makes
            // any missing intermediate directories.
            var directory = this.GetFileFullPath(this, this.DirectoryName());
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }
        }
        #endregion 私有方法
    }
}

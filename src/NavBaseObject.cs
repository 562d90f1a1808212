/*
 * Provides the shared base for explorer tree nodes that stand for files and folders on disk. A
 * node's path is built by walking up its parents. Each base-object ancestor prefixes its own
 * directory name, and the walk stops at the project node, whose Location becomes the root.
 * Subclasses choose what they add through DirectoryName.
 */
namespace milavan.BIMDesign.UI
{
    using System.IO;
    using KSJ.SDK.UI.Explorer;

    public abstract class NavBaseObject : KSJNavObject
    {
        #region 公共方法
        /// <summary>
        /// 获取文件全路径
        /// </summary>
        /// <returns></returns>
        public virtual string GetFullPath()
        {
            // The node's own directory name is the starting segment, so a folder's path ends in
            // its own directory rather than its parent's.
            return this.GetFileFullPath(this, this.DirectoryName());
        }

        #endregion 公共方法

        #region 虚方法

        /// <summary>
        /// 获取文件对应的真实目录名称
        /// </summary>
        /// <returns></returns>
        public abstract string DirectoryName();
        #endregion 虚方法

        #region 构造函数
        public NavBaseObject() : base() { }

        public NavBaseObject(KSJNavObject parent) : base(parent) { }
        #endregion 构造函数

        #region 属性
        /// <summary>
        /// 编码
        /// </summary>
        public string milavanCode { get; set; }

        /// <summary>
        /// 优先级
        /// </summary>
        public override int Priority
        {
            get
            {
                return this.mPriority;
            }
        }

        /// <summary>
        /// 优先级
        /// </summary>
        public int mPriority { get; set; }

        #endregion 属性

        #region 静态扩展方法

        /// <summary>
        /// 获取文件全路径
        /// </summary>
        /// <param name="child">初始节点</param>
        /// <param name="fileName">递归层文件名</param>
        /// <returns></returns>
        protected string GetFileFullPath(KSJNavObject child, string fileName = "")
        {
            fileName = fileName ?? string.Empty;
            // Example: for file "a.dgn" under a folder whose DirectoryName is "Plans", under a
            // project, the first call makes "Plans\a.dgn". The recursive call then reaches the
            // project and returns Location combined with "Plans\a.dgn".
            var parentNode = child.Parent;
            if (parentNode == null)
            {
                return string.Empty;
            }
            if (parentNode is NavProjectObject)
            {
                return Path.Combine((parentNode as NavProjectObject).Location, fileName);
            }
            else if (parentNode is NavBaseObject)
            {
                NavBaseObject bNode = parentNode as NavBaseObject;
                if (!string.IsNullOrEmpty(bNode.DirectoryName()))
                {
                    // 如果上层节点指定目录名称，被当前点文件包含在该目录下
                    fileName = Path.Combine(bNode.DirectoryName(), fileName);
                }
                return this.GetFileFullPath(bNode, fileName);
            }
            // A parent of any other node type, like a missing parent, ends the walk with an empty
            // path.
            return string.Empty;
        }

        /// <summary>
        /// 根据文件名称获取导航节点文件对象（递归方法）
        /// </summary>
        /// <param name="file">文件名称</param>
        /// <returns></returns>
        public NavFileObject GetNavFileByFileName(string file)
        {
            // Prunes the search: a node whose path is not inside the wanted path cannot hold the
            // file, and an empty node path lets every name pass. Direct file children are matched
            // by exact, case-sensitive full path before folders are searched depth-first.
            if (!file.Contains(this.GetFullPath())) return null;
            var files = this.GetChildrenByType<NavFileObject>();
            foreach (var item in files)
            {
                if (file.Equals(item.GetFullPath()))
                {
                    return item;
                }
            }
            var folders = this.GetChildrenByType<NavFolderObject>();
            foreach (var folder in folders)
            {
                var result = folder.GetNavFileByFileName(file);
                if (result != null)
                {
                    return result;
                }
            }

            return null;
        }

        #endregion 静态扩展方法
    }
}

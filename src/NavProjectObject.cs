/*
 * Root node of a project in the explorer tree, holding the project's name, code, folder and
 * description. Rail points and files are not stored in fields: each query filters the node's
 * children by type through GetChildrenByType. Load reads a saved tree through the SaveProvider of
 * a temporary instance and then sets Location from the file path. AddFile adds a file child under
 * this node, copies the source file to that child's path, and asks ProjectManager to refresh the
 * node. ModifyProjectInfo and DisplayUIProvider route user interaction to the ProjectManager
 * singleton and its main form.
 */
using System.Collections.Generic;
using System.IO;
using KSJ.SDK.UI.Explorer;
using milavan.BIMDesign.Core.EBDEnum;
using milavan.BIMDesign.DB;
using System;
using System.Windows.Forms;

namespace milavan.BIMDesign.UI
{
    public class NavProjectObject : KSJRootNavObject
    {
        public NavProjectObject() : base()
        {
        }

        public NavProjectObject(string fileName) : base(fileName)
        {
        }

        #region 属性

        /// <summary>
        /// 项目名称
        /// </summary>
        public string ProjectName { get; set; }

        /// <summary>
        /// EEB项目编码
        /// </summary>
        public string milavanCode { get; set; }

        /// <summary>
        /// 项目路径
        /// </summary>
        public string Location { get; set; }

        /// <summary>
        /// 项目描述
        /// </summary>
        public string Description { get; set; }
        #endregion

        /// <summary>
        /// 获取工点集合
        /// </summary>
        /// <returns></returns>
        public List<NavRailPointObject> GetRailPointSet()
        {
            List<NavRailPointObject> railPointSet = new List<NavRailPointObject>();
            var items = this.GetChildrenByType<NavRailPointObject>();
            // A non-empty child list is returned as it is; a null or empty result is replaced by a
            // new empty list, so callers never receive null.
            if (items != null && items.Count > 0)
                return items;
            return railPointSet;

        }

        /// <summary>
        /// 获取文件集合
        /// </summary>
        /// <returns></returns>
        public List<NavFileObject> GetProjectRoadFileSet()
        {
            List<NavFileObject> roadFileSet = new List<NavFileObject>();
            var items = this.GetChildrenByType<NavFileObject>();
            // The children are copied into a new list, so adding to or removing from the result
            // does not change the list GetChildrenByType returned.
            roadFileSet.AddRange(items);
            return roadFileSet;
        }

        #region 配置 CSDesignExplorer Action 导航相关函数

        public override string GetIconName()
        {
            return "CSD_Project";
        }

        public override string GetName()
        {
            // A null ProjectName is turned into an empty string, so the tree never receives null
            // as a label.
            if (!string.IsNullOrEmpty(ProjectName))
                return ProjectName;
            return string.Empty;
        }
      
        public override IImageProvider ImageProvider
        {
            // A new NavImageProvider is created on every read of this property.
            get { return new NavImageProvider(); }
        }

        public override IDisplayUIProvider DisplayUIProvider
        {
            get { return ProjectManager.Instance.MainForm; }
        }

        public override IList<KSJNavAction> GetActionList()
        {
            // The project node itself offers no actions.
            var ls = new List<KSJNavAction>();

            return ls;
        }

        /// <summary>
        /// 验证项目是否存在文件
        /// </summary>
        /// <param name="fileName">文件名</param>
        /// <returns>true=存在</returns>
        public bool FileExist(string fileName)
        {
            var files = GetChildrenByType<NavFileObject>();
            if (files != null && files.Count > 0)
            {
                foreach (var file in files)
                {
                    // The comparison uses string ==, which is exact and case-sensitive; the first
                    // match ends the search.
                    if (!string.IsNullOrEmpty(file.FileName) && file.FileName == fileName)
                        return true;
                }
            }
            return false;
        }

        #endregion

        /// <summary>
        /// 修改项目信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="actionProvider"></param>
        public static void ModifyProjectInfo(KSJNavAction sender, KSJNavObject actionProvider)
        {
            // If the provider is not a NavProjectObject, CreateFormNavProject receives null and
            // returns null, and that null is passed on to the form. The active rail point names
            // the project's file and list entry.
            ProjectInfo projInfo = ProjectInfo.CreateFormNavProject(actionProvider as NavProjectObject, ProjectManager.Instance.ActiveRailPoint);
            ProjectManager.Instance.ShowCreateProjectFrom(projInfo);
        }
        /// <summary>
        ///  加载，通过文件名
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static NavProjectObject Load(string fileName)
        {
            // The new instance exists only to reach SaveProvider; the project tree is produced by
            // saveProvider.Load.
            ISaveProvider saveProvider = new NavProjectObject().SaveProvider;
            if (saveProvider == null)
                return null;
            // A missing provider, a null load result or a root of another type all return null, so
            // callers only need to check for null.
            var obj = saveProvider.Load(fileName);
            if (obj == null)
                return null;
            var rootObj = obj as NavProjectObject;
            if (rootObj == null)
                return null;
            // Location is not read from the saved data but comes from the file path: for
            // "proj\a.eebproj" it becomes "proj".
            rootObj.Location = Path.GetDirectoryName(fileName);
            return rootObj;
        }
        /// <summary>
        /// 项目文件
        /// </summary>
        /// <returns></returns>
        public string GetFileName()
        {
            // This is the inherited FileName given to the constructor or set by loading, not the
            // .eebproj name that ProjectInfo.GetFileName builds.
            return this.FileName;
        }

        /// <summary>
        /// 项目属性通过ProjecInfo
        /// </summary>
        /// <param name="projecInfo"></param>
        public void SetPropertyFrom(ProjectInfo projecInfo)
        {
            // The project code is not taken from ProjectInfo; milavanCode keeps its current
            // value.
            this.ProjectName = projecInfo.ProjectName;
            this.Location = projecInfo.Location;
            this.Description = projecInfo.Description;
        }
        /// <summary>
        /// 增加 文件
        /// </summary>
        /// <param name="dgnFilename"></param>
        /// <param name="file"></param>
        /// <param name="copy"></param>
        /// <returns></returns>
        public bool AddFile(string dgnFilename, FileTypes file, bool copy = true)
        {
            try
            {
                if (string.IsNullOrEmpty(dgnFilename))
                    return false;
                if (!File.Exists(dgnFilename))
                    return false;
                // The child is created with this node as its parent and the bare file name, so its
                // full path comes from the project, not from the source path.
                NavFileObject fileObject = new NavFileObject(this, Path.GetFileName(dgnFilename), file);
                string copytoFullPath = fileObject.GetFullPath();
                // Passing copy = false, or a source already at the target path, skips the copy;
                // otherwise an existing target file is overwritten.
                if (copy && copytoFullPath != dgnFilename)
                    File.Copy(dgnFilename, copytoFullPath, true);
                // The refresh runs only after the copy succeeds, so the tree is redrawn with the
                // new file in place.
                ProjectManager.Instance.RefreshNavObject(this, true);
                return true;
            }
            catch (Exception ex)
            {
                // Any failure, such as an I/O error during the copy, is shown in a message box,
                // and false is returned.
                MessageBox.Show(ex.Message);
            }
            return false;
        }

        public NavRailPointObject GetRailPointByName(string itemName)
        {
            // A null or empty name returns null without scanning the children.
            if (string.IsNullOrEmpty(itemName))
                return null;

            var items = GetChildrenByType<NavRailPointObject>();
            if (items != null && items.Count > 0)
            {
                foreach (var item in items)
                {
                    // Matching is exact and case-sensitive, and the first rail point with that
                    // name is returned.
                    if (!string.IsNullOrEmpty(item.RailPointName) && item.RailPointName == itemName)
                        return item;
                }
            }
            return null;
        }
    }

   
}

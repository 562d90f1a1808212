/*
 * Keeps track of which project and rail point are open, the saved project list, and the explorer
 * window. It also provides a property-grid editor that fills a level name from a picked element.
 * ProjectManager is a lazily created singleton. Its constructor loads ProjectList from an ini file
 * under the workspace, and SaveToIniFile keeps that list and the ini sections in step. Opening a
 * project goes through SetActiveProject, which first saves and clears the old project and then
 * picks a rail point through SetActiveRailPoint. Most edits to the navigation tree save the active
 * project and refresh the explorer, but only while the window is open and not disposed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Bentley.MstnPlatformNET;

using KSJ.SDK.UI.Explorer;
using KSJ.SDK.PlatformNET.Extension;
using milavan.BIMDesign.Core;
using milavan.BIMDesign.Core.Tools;
using milavan.BIMDesign.Core.EBDEnum;
using Microsoft.VisualBasic.FileIO;

namespace milavan.BIMDesign.UI
{
    public class ProjectManager
    {

        /// <summary>
        /// Cached workspace folder. It is filled on first read from the design ini file and stays
        /// empty while no value has been stored there.
        /// </summary>
        private string mWorkSpace = string.Empty;

        /// <summary>
        /// Called from SetActiveRailPoint with the newly activated rail point, when a handler has
        /// been assigned.
        /// </summary>
        public AnnotationUpdateEventHandler mAnnotationUpdate;

        /// <summary>
        /// When neither the cache nor the ini value is set, the getter returns the fixed default
        /// folder without caching it, so each read asks the ini file again. The setter ignores
        /// empty values and unchanged values; otherwise it writes the new value back to the same
        /// ini section and key.
        /// </summary>
        public string WorkSpace
        {
            get
            {
                if (string.IsNullOrEmpty(mWorkSpace))
                {
                    mWorkSpace = DesignIniFile.ReadValue("系统配置", "工作空间");
                }
                if(string.IsNullOrEmpty(mWorkSpace))
                {
                    return @"C:\ProgramData\milavan\milavanBIMDesign\workspace\";
                }
                return mWorkSpace;
            }
            set
            {
                if (!string.IsNullOrEmpty(value) && value != mWorkSpace)
                {
                    mWorkSpace = value;
                    mIniFileDesign.WriteValue("系统配置", "工作空间", mWorkSpace);
                }
            }
        }

        #region Singleton
        private static ProjectManager sInstance;

        /// <summary>
        /// Created on first access and reused for every later call. The private constructor reads
        /// the project list at that point.
        /// </summary>
        public static ProjectManager Instance
        {
            get
            {
                if (sInstance == null)
                {
                    sInstance = new ProjectManager();
                }
                return sInstance;
            }
        }

        /// <summary>
        /// The project ini path is resolved here through WorkSpace, so the workspace in effect at
        /// first use decides which project list is loaded.
        /// </summary>
        private ProjectManager()
        {
            InitalizeProjectList();

            InitialOpenProcess = true;
        }

        #endregion

        #region IniFile

        /// <summary>
        /// Extension of project files. OpenProject builds its file dialog filter from it.
        /// </summary>
        public const string MILAVAN_PROJECT_POSTFIX = ".eebproj";

        //项目列表
        private KSJIniFile mIniFileProject = null;
        /// <summary>
        /// Created once from WorkSpace plus "milavanProject.ini" and cached. Changing WorkSpace
        /// later does not move this file.
        /// </summary>
        private KSJIniFile ProjectIniFile
        {
            get
            {
                if (mIniFileProject == null)
                {
                    string fileName = Path.Combine(WorkSpace, "milavanProject.ini");
                    mIniFileProject = new KSJIniFile(fileName);
                }
                return mIniFileProject;
            }
        }

        //设计参数
        private KSJIniFile mIniFileDesign = null;
        /// <summary>
        /// Lives under the application data path rather than the workspace. It holds settings such
        /// as the workspace folder itself.
        /// </summary>
        private KSJIniFile DesignIniFile
        {
            get
            {
                if (mIniFileDesign == null)
                {
                    string fileName = Path.Combine(EBDSystem.Instance.AppDataPath, "milavanBIMDesign.ini");
                    mIniFileDesign = new KSJIniFile(fileName);
                }
                return mIniFileDesign;
            }
        }

        #endregion

        #region Property

        //主资源管理器窗口
        private ProjectExplorerForm mExplorerForm;
        /// <summary>
        /// Null until ToggleExplorer first opens the window. Callers throughout this class also
        /// check IsDisposed before using it.
        /// </summary>
        public ProjectExplorerForm MainForm
        {
            get
            {
                return mExplorerForm;
            }
        }

        /// <summary>
        /// In-memory mirror of the project ini sections. Each entry pairs one project with one rail
        /// point, so the same project can appear once per rail point.
        /// </summary>
        public List<ProjectInfo> ProjectList { get; private set; }
        public NavProjectObject ActiveProject { get; private set; }
        /// <summary>
        /// Returns an empty string when no project is open. LoadProjectFromDB and RemoveProject
        /// compare against this value.
        /// </summary>
        public string ActiveProjectCode
        {
            get
            {
                if (ActiveProject != null)
                {
                    return ActiveProject.milavanCode;
                }
                return string.Empty;
            }
        }

        public NavRailPointObject ActiveRailPoint { get; private set; }
        public string ActiveRailPointCode
        {
            get
            {
                if (ActiveRailPoint != null)
                {
                    return ActiveRailPoint.milavanCode;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Set to true by the constructor; nothing in this class sets it back.
        /// </summary>
        public bool InitialOpenProcess { get; set; }

        #endregion

        /// <summary>
        /// With prompt true (the default), a missing project shows a message box before returning
        /// false.
        /// </summary>
        public bool CheckActiveProject(bool prompt = true)
        {
            if (Instance.ActiveProject == null)
            {
                if (prompt)
                {
                    MessageBox.Show("请先打开项目和工点");
                }
                return false;
            }
            return true;
        }
        /// <summary>
        /// Unlike CheckActiveProject, the prompt argument has no default here.
        /// </summary>
        public bool CheckActiveRailPoint(bool prompt)
        {
            if (Instance.ActiveRailPoint == null)
            {
                if (prompt)
                {
                    MessageBox.Show("当前没有激活的工点");
                }
                return false;
            }
            return true;
        }
        /// <summary>
        /// Acts as a show/hide switch. A live window is closed and the reference dropped; otherwise
        /// a fresh window is created and shown.
        /// </summary>
        public void ToggleExplorer()
        {
            if (mExplorerForm != null && !mExplorerForm.IsDisposed)
            {
                mExplorerForm.CloseForm();
                mExplorerForm = null;
                return;
            }
            mExplorerForm = new ProjectExplorerForm();
            mExplorerForm.ShowForm();
        }
        /// <summary>
        /// Acts only when the stored window exists but is disposed and its FormDisplay call returns
        /// false. In that case it closes the window and shows a new one.
        /// </summary>
        public void RedisplayToggleExplorer()
        {
            if (mExplorerForm != null)
            {
                if (mExplorerForm.IsDisposed)
                {
                    if(!mExplorerForm.FormDisplay())
                    {
                        mExplorerForm.CloseForm();
                        mExplorerForm = new ProjectExplorerForm();
                        mExplorerForm.ShowForm();
                    }
                    
                }
            }
        }

        /// <summary>
        /// Returns null when there is no open project, the id is empty, the lookup finds nothing,
        /// or the found object is not of type TNavObject.
        /// </summary>
        public TNavObject GetNavObjectBySyncId<TNavObject>(string syncId) where TNavObject : class
        {
            if (ActiveProject == null)
            {
                return null;
            }
            if (string.IsNullOrEmpty(syncId))
            {
                return null;
            }
            KSJNavObject curobj = ActiveProject.GetNavObjectBySyncId(syncId);
            if (curobj == null)
            {
                return null;
            }
            return curobj as TNavObject;
        }
        /// <summary>
        /// Saves the active project whether or not the explorer is open. When the window is open,
        /// the save also runs before the tree refresh, so it happens twice on that path.
        /// </summary>
        public void RefreshNavObject(KSJNavObject navObject, bool includeChild)
        {
            if (mExplorerForm != null && !mExplorerForm.IsDisposed)
            {
                if (Instance.ActiveProject != null)
                {
                    Instance.ActiveProject.Save();
                }
                mExplorerForm.Refresh(navObject, includeChild);
            }
            if (ActiveProject != null)
            {
                ActiveProject.Save();
            }
        }
        /// <summary>
        /// Both removal from the tree and the save happen only when the explorer window is open.
        /// </summary>
        public void DeleteNavObject(KSJNavObject navObject)
        {
            if (mExplorerForm != null && !mExplorerForm.IsDisposed)
            {
                mExplorerForm.Delete(navObject);
                ActiveProject.Save();
            }
        }
        /// <summary>
        /// Only one file per FileType stays active among its siblings. Every sibling with the same
        /// type is cleared, then the target is marked active and the parent subtree is refreshed. A
        /// file without a parent refreshes alone. Nothing happens while the explorer window is
        /// closed.
        /// </summary>
        public void ActiveNavFileObject(NavFileObject navObject)
        {
            if (navObject == null)
            {
                return;
            }
            if (mExplorerForm != null && !mExplorerForm.IsDisposed)
            {
                KSJNavObject parent = navObject.Parent;
                if (parent != null)
                {
                    List<NavFileObject> filelist = parent.GetChildrenByType<NavFileObject>();
                    foreach (NavFileObject file in filelist)
                    {
                        if (file.FileType == navObject.FileType)
                        {
                            file.Active = false;
                        }
                    }
                }
                navObject.Active = true;
                if (parent != null)
                {
                    RefreshNavObject(parent, true);
                }
                else
                {
                    RefreshNavObject(navObject, false);
                }
                ActiveProject.Save();
            }
        }
        /// <summary>
        /// Returns null when the parent has no file children. When files exist but none match, it
        /// returns an empty list.
        /// </summary>
        private List<NavFileObject> GetFolderFile(KSJNavObject navParent, FileTypes fileType)
        {
            List<NavFileObject> filelist = navParent.GetChildrenByType<NavFileObject>();
            if (filelist == null || filelist.Count == 0)
            {
                return null;
            }
            return filelist.FindAll(arg => arg.FileType == fileType);
        }

        internal void OnNavFileDbClicked(NavFileObject navFileObject)
        {
        }
        #region  判断文件被是否被项目管理器管理

        /*
        / 2017/12/27 为了解决用户总是对附着在项目管理器下的DGN进行手动关闭，增加以下功能
        */
        public bool FolderIncludeDgn(NavFolderObject folder, string strDgnPath)
        {
            // Depth-first search: files directly in the folder first, then each subfolder
            // recursively. Paths are compared with exact string equality, so case and separator
            // differences make a path not match.
            foreach (NavFileObject fileObj in folder.GetChildrenByType<NavFileObject>())
            {
                var strFilePath = fileObj.GetFullPath();
                if (fileObj.GetFullPath() == strDgnPath)
                {
                    return true;
                }
            }
            foreach (NavFolderObject childFold in folder.GetChildrenByType<NavFolderObject>())
            {
                if (FolderIncludeDgn(childFold, strDgnPath))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Checks the project's top-level files, then each top-level folder through
        /// FolderIncludeDgn. It returns true on the first exact path match.
        /// </summary>
        public bool ProjectIncludeDgn(NavProjectObject project, string strDgnPath)
        {
            foreach (NavFileObject fileObj in project.GetChildrenByType<NavFileObject>())
            {
                if (fileObj.GetFullPath() == strDgnPath)
                {
                    return true;
                }
            }
            foreach (NavFolderObject childFold in project.GetChildrenByType<NavFolderObject>())
            {
                if (FolderIncludeDgn(childFold, strDgnPath))
                {
                    return true;
                }
            }

            return false;
        }
        #endregion
        /// <summary>
        /// Returns false without changes when the project name, rail point name or location is
        /// empty. The order matters: the project is saved, listed in the ini and activated before
        /// NewRailPoint runs, because NewRailPoint does nothing without an active project. Any
        /// exception, including from the web calls, turns into a false result, and steps already
        /// done are not undone.
        /// </summary>
        public bool NewProject(ProjectInfo projecInfo, bool createOnWeb = false)
        {
            try
            {
                if (string.IsNullOrEmpty(projecInfo.ProjectName) || string.IsNullOrEmpty(projecInfo.RPInfo.RailPointName) || string.IsNullOrEmpty(projecInfo.Location))
                {
                    return false;
                }


                if (createOnWeb)
                {
                    // The web project id is obtained first because the rail point creation call
                    // needs it.
                    projecInfo.ProjectID = DBHelper.CreateProject(projecInfo.ProjectName, "");
                    projecInfo.RPInfo.RailPointID = DBHelper.CreateRailPoint(projecInfo.ProjectID, projecInfo.RPInfo.RailPointName, projecInfo.RPInfo.RailPointType);
                }

                //创建工程文件
                if (!Directory.Exists(projecInfo.Location))
                {
                    // CreateDirectory also creates any missing parent folders, so a nested
                    // location works in one call.
                    Directory.CreateDirectory(projecInfo.Location);
                }

                NavProjectObject navProjectObj = new NavProjectObject(projecInfo.GetFileName())
                {
                    ProjectName = projecInfo.ProjectName,
                    Location = projecInfo.Location,
                    Description = projecInfo.Description,
                    milavanCode = projecInfo.ProjectID
                };

                string projectName = projecInfo.ProjectName;
                string projectPath = projecInfo.Location;

                // Writes the project file before the ini entry is added, so the list never points
                // at a file that was not written.
                navProjectObj.Save();

                //创建ini列表
                SaveToIniFile(projecInfo);

                //激活项目
                SetActiveProject(navProjectObj);

                //工点
                RailPointInfo info = projecInfo.RPInfo;
                // Creates the rail point under the project just activated, makes it the active
                // rail point and refreshes the tree.
                NewRailPoint(info);
            }
            catch (Exception e)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Closes the open project first when this entry's rail point id equals the active one, so
        /// its files are not held while deleting. If the folder Location\RailPointName is missing,
        /// it returns false and leaves the project file and ini entry alone. Failures show a
        /// message naming the project and rail point, then return false.
        /// </summary>
        public bool RemoveProject(ProjectInfo projecInfo)
        {
            try
            {
                if (projecInfo.RPInfo.RailPointID == ActiveRailPointCode)
                {
                    CloseProject();
                }

                //删除工程目录及子目录
                DirectoryInfo dir = new DirectoryInfo(Path.Combine(projecInfo.Location, projecInfo.RailPointName));
                if (!dir.Exists)
                {
                    return false;
                }
                dir.Delete(true);

                //删除工程文件
                File.Delete(projecInfo.GetFileName());

                //清除列表
                ProjectList.Remove(projecInfo);
                // The section name comes from InISection, so the same ProjectInfo must produce the
                // same name that SaveToIniFile used.
                ProjectIniFile.RemoveSection(projecInfo.InISection());
                if (mExplorerForm != null && !mExplorerForm.IsDisposed)
                {
                    mExplorerForm.ReLoadProjectList();
                }
                return true;
            }
            catch (Exception e)
            {
                MessageBox.Show(string.Format("删除失败：【{0}_{1}】项目工点下有被占用的文件！？",projecInfo.ProjectName,projecInfo.RailPointName));
                return false;

            }
        }

        /// <summary>
        /// Two modal steps: first pick a web project, then a rail point in it. Cancel at either
        /// dialog ends without changes. An empty project name or code, or no rail point returned,
        /// shows a message instead of loading.
        /// </summary>
        public void OpenWebProject()
        {
            OpenProjectForm projectForm = new OpenProjectForm();
            if (projectForm.ShowDialog() == DialogResult.OK)
            {
                string projectID = projectForm.ProjectCode;
                string projectName = projectForm.ProjectName;
                if (string.IsNullOrEmpty(projectID) || string.IsNullOrEmpty(projectName))
                {
                    MessageBox.Show("项目数据有误,名称或编码为空");
                    return;
                }
                OpenRailPointForm pointForm = new OpenRailPointForm(projectName, projectID);
                if (pointForm.ShowDialog() == DialogResult.OK)
                {
                    RailPointInfo info = pointForm.SelectedRailPointInfo;
                    if (info == null)
                    {
                        MessageBox.Show("当前项目下还没有工点");
                        return;
                    }
                    LoadProjectFromDB(projectName, projectID, info);
                }
            }
        }
        /// <summary>
        /// Reset saves the current project before clearing both active references. The explorer is
        /// then told to close its view.
        /// </summary>
        public void CloseProject()
        {
            Reset();
            if (mExplorerForm != null && !mExplorerForm.IsDisposed)
            {
                mExplorerForm.CloseProject();
            }
        }
        /// <summary>
        /// Requesting the file of the project already open is a no-op, so it is neither reloaded
        /// nor saved.
        /// </summary>
        public void LoadProject(string projectFileName)
        {

            if (ActiveProject != null && projectFileName == ActiveProject.GetFileName())
            {
                return;
            }

            // SetActiveProject's Reset saves the previous project before the loaded one is
            // assigned.
            SetActiveProject(NavProjectObject.Load(projectFileName));
        }
        /// <summary>
        /// Uses a plain string prefix test against each listed location. Each match loads its
        /// project in turn, so with several matches the last one stays active.
        /// </summary>
        public void LoadProjectFromDGNFile(string dgnFile)
        {
            foreach(ProjectInfo info in ProjectList)
            {
               if(dgnFile.StartsWith(info.Location))
                {
                    LoadProject(info.GetFileName());
                }
            }
        }


        /// <summary>
        /// Incomplete input returns quietly. If the same project and rail point are already active,
        /// an info message is shown instead. A listed entry matching both ids is loaded from its
        /// project file. Otherwise a new local project is made in WorkSpace\projectName; for
        /// example, workspace "D:\ws\" and name "A" give "D:\ws\A". It is created without the web
        /// step, since the ids already come from the database.
        /// </summary>
        public void LoadProjectFromDB(string projectName, string projectCode, RailPointInfo railPointInfo)
        {
            if (string.IsNullOrEmpty(projectCode) || string.IsNullOrEmpty(projectName) || railPointInfo == null || string.IsNullOrEmpty(railPointInfo.RailPointName) || string.IsNullOrEmpty(railPointInfo.RailPointID))
            {
                return;
            }
            if (ActiveProjectCode == projectCode && ActiveRailPointCode == railPointInfo.RailPointID)
            {
                MessageCenter.Instance.ShowInfoMessage("项目工点已打开", "项目工点已打开", false);
                return;
            }
            ProjectInfo exist = ProjectList.Find(arg => arg.ProjectID == projectCode && arg.RPInfo.RailPointID == railPointInfo.RailPointID);
            if (exist != null)
            {
                SetActiveProject(NavProjectObject.Load(exist.GetFileName()));
            }
            else
            {
                ProjectInfo info = new ProjectInfo
                {
                    ProjectID = projectCode,
                    ProjectName = projectName,
                    Location = Path.Combine(WorkSpace, projectName)
                };
                info.RPInfo = railPointInfo;
                NewProject(info);
            }
        }

        /// <summary>
        /// 根据工程名称和工点名称判断工程是否存在
        /// </summary>
        /// <param name="projectName"></param>
        /// <param name="railPointName"></param>
        /// <param name="location"></param>
        /// <returns></returns>
        public bool ExistProject(string projectName, string railPointName, string location)
        {
            // An empty location throws. A location that is not an existing folder gives false. The
            // list lookup then matches on project name and rail point name only; the location is
            // not compared.
            if (string.IsNullOrEmpty(location))
            {
                throw new ArgumentNullException("Project Location is Null");
            }
            if(!Directory.Exists(location))
            {
                return false;
            }
            ProjectInfo exist = ProjectList.Find(arg => arg.ProjectName == projectName && arg.RPInfo.RailPointName== railPointName);

            return exist != null;
        }
        /// <summary>
        /// 更新窗口工程
        /// </summary>
        /// <param name="projectList"></param>
        public void UpdateProjectList(IList<ProjectInfo> projectList)
        {
            // Replaces both the ini file and ProjectList with the given entries. Both are cleared
            // first because SaveToIniFile appends to ProjectList and would otherwise leave
            // duplicates.
            if (ProjectIniFile == null || projectList == null)
            {
                return;
            }
            ProjectIniFile.Clear();
            ProjectList.Clear();
            foreach (ProjectInfo info in projectList)
            {
                SaveToIniFile(info);
            }

            if (mExplorerForm != null && !mExplorerForm.IsDisposed)
            {
                mExplorerForm.ReLoadProjectList();
            }
        }
        #region 项目节点Item

        /// <summary>
        /// The rail point becomes active before its folder is created. Its path therefore comes
        /// from an object already attached to the active project. The tree is refreshed afterwards,
        /// which also saves the project.
        /// </summary>
        public void NewRailPoint(RailPointInfo itemInfo)
        {
            if (ActiveProject == null)
            {
                return;
            }

            NavRailPointObject projectItem = new NavRailPointObject(ActiveProject, itemInfo.RailPointType);
            projectItem.SetPropertyFrom(itemInfo);
            //激活方案
            SetActiveRailPoint(projectItem);
            // The folder is created only when missing, so reusing an existing rail point folder
            // keeps its contents.
            string railPointPath = projectItem.GetFullPath();
            if (!Directory.Exists(railPointPath))
            {
                Directory.CreateDirectory(railPointPath);
            }
            projectItem.AddCivilItem();
        
            RefreshNavObject(ActiveProject, true);
            return;
        }
        #endregion
        /// <summary>
        /// Passing the rail point that is already active does nothing. Otherwise the previous one
        /// is cleared, the new one flagged active, and the annotation handler notified.
        /// </summary>
        public void SetActiveRailPoint(NavRailPointObject navItem)
        {
            if (ActiveRailPoint == navItem)
            {
                return;
            }
            if (ActiveRailPoint != null)
            {
                ActiveRailPoint.Active = false;
            }
            ActiveRailPoint = navItem;
            ActiveRailPoint.Active = true;
            if (mAnnotationUpdate != null)
            {
                mAnnotationUpdate(navItem);
            }

        }

        //是否存在方案
        public bool ExistRailPoint(string itemName)
        {
            // Compares rail point names exactly among the active project's direct children.
            // Without an open project it returns false.
            if (ActiveProject == null)
            {
                return false;
            }

            List<NavRailPointObject> items = ActiveProject.GetChildrenByType<NavRailPointObject>();
            if (items == null)
            {
                return false;
            }
            foreach (NavRailPointObject item in items)
            {
                if (item.RailPointName == itemName)
                {
                    return true;
                }
            }
            return false;
        }

        //获取子节点文件夹
        #region 文件夹

        public NavCivilItemObject GetOrCreateRailPointSubFolder(CivilTypes civilType)
        {
            // Returns null when no rail point is active. Otherwise it returns the existing child
            // with the requested CivilType, or adds one when none exists, so repeated calls give
            // the same node.
            NavCivilItemObject civilTypeObj = null;
            var parentObj = ActiveRailPoint;
            if (parentObj == null)
            {
                return civilTypeObj;
            }

            var allsubObj = parentObj.GetChildrenByType<NavCivilItemObject>();
            if (allsubObj != null && allsubObj.Count > 0)
            {
                civilTypeObj = allsubObj.Find(arg => arg.CivilType == civilType);
            }
            if (civilTypeObj == null)
            {
                civilTypeObj = parentObj.AddCivilItemObject(civilType);
            }
            return civilTypeObj;
        }

        /// <summary>
        /// Looks for the document-type folder under the active rail point and constructs one when
        /// absent. The rail point subtree is refreshed on every call, including when the folder
        /// already existed.
        /// </summary>
        public NavFolderObject GetOrCreatePackageFolder()
        {
            NavFolderObject packageFolderObj = null;
            var parentObj = ActiveRailPoint;
            if (parentObj == null)
            {
                return packageFolderObj;
            }

            var allsubObj = parentObj.GetChildrenByType<NavFolderObject>();
            if (allsubObj != null && allsubObj.Count > 0)
            {
                packageFolderObj = allsubObj.Find(arg => arg.FolderType == FolderTypes.FOLDER_DOCUMENT);
            }
            if (packageFolderObj == null)
            {
                packageFolderObj = new NavFolderObject(parentObj, FolderTypes.FOLDER_DOCUMENT, true);
            }
            ProjectManager.Instance. RefreshNavObject(ActiveRailPoint, true);
            return packageFolderObj;
        }

        //创建文件夹
        public bool CreateFolder(KSJNavObject parent, FolderTypes folderType, string folderName)
        {
            // A null parent returns false. Otherwise it builds the folder object with the given
            // type and name and refreshes the parent subtree. It always returns true on that path.
            if (parent == null)
            {
                return false;
            }

            NavFolderObject folder = new NavFolderObject(parent, folderType, true)
            {
                FolderName = folderName
            };
            RefreshNavObject(parent, true);
            return true;
        }


        /// <summary>

        /// 强制删除文件夹

        /// </summary>

        /// <param name="Path"></param>

        public static void DeleteDir(string Path)
        {
            // Files in each level go to the recycle bin first, then subfolders recurse, then the
            // emptied folder is removed. The VB file-system calls show dialogs only on errors. A
            // missing path is a no-op, and exceptions are rethrown to the caller.
            try
            {
                if (Directory.Exists(Path))
                {
                    DirectoryInfo Dir = new DirectoryInfo(Path);

                    foreach (FileInfo fileinfo in Dir.GetFiles())
                    {
                        Microsoft.VisualBasic.FileIO.FileSystem.DeleteFile(fileinfo.FullName, UIOption.OnlyErrorDialogs, RecycleOption.SendToRecycleBin);
                    }
                    foreach (DirectoryInfo subdir in Dir.GetDirectories())
                    {
                        DeleteDir(subdir.FullName);
                    }
                    Microsoft.VisualBasic.FileIO.FileSystem.DeleteDirectory(Path, UIOption.OnlyErrorDialogs, RecycleOption.SendToRecycleBin);
                }
            }
            catch (Exception e)
            {
                throw;
            }

        }



        /// <summary>
        /// 强制文件目录夹
        /// </summary>
        public bool DeleteFolder(NavFolderObject navObject)
        {
            // Asks for confirmation first and returns false on No. It then removes the folder from
            // disk if present and drops the node from the tree. Any exception, such as a file
            // still in use, shows a message and returns false.
            try
            {
                if (navObject == null)
                    return false;
                DialogResult dr = MessageBox.Show(string.Format("是否确定删除文件夹[{0}]", navObject.DirectoryName()), "提示", MessageBoxButtons.YesNo);
                if (DialogResult.No == dr)
                {
                    return false;
                }
                #region
                string path = navObject.GetFullPath();
                if (new System.IO.DirectoryInfo(path).Exists)
                {
                    DeleteDir(path);
                }
                DeleteNavObject(navObject);
                #endregion
                return true;
            }
            catch (Exception e)
            {
                MessageBox.Show("文件夹有未关闭的文件，请先关闭再修改删除文件夹");
            }
            return false;
        }
        /// <summary>
        /// 是否存在文件夹
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="folderName"></param>
        /// <returns></returns>
        public bool ExistFolder(KSJNavObject parent, string folderName)
        {
            // The base path is the project Location for a project node and GetFullPath for other
            // NavBaseObject nodes. For example, parent path "D:\ws\A" and name "B" check
            // "D:\ws\A\B". Parent types outside these two make the method return true without
            // touching the disk.
            if (parent == null || string.IsNullOrEmpty(folderName))
            {
                return false;
            }
            string path = string.Empty;
            if (parent is NavProjectObject)
            {
                path = (parent as NavProjectObject).Location;
            }
            else if (parent is NavBaseObject)
            {
                path = (parent as NavBaseObject).GetFullPath();
            }
            else
            {
                return true;
            }
            string fullpath = Path.Combine(path, folderName);
            DirectoryInfo di = new DirectoryInfo(fullpath);
            return di.Exists;
        }


        /// <summary>
        /// 创建文件
        /// </summary>
        public bool CreateFile(NavFolderObject navObject)
        {
            try
            {
                return true;
            }
            catch (System.Exception ex)
            {
            }
            return false;
        }
        #endregion

        #region private

        /// <summary>
        /// Saves the open project before dropping it, so switching or closing keeps its changes.
        /// Both active references are cleared together.
        /// </summary>
        private void Reset()
        {
            if (ActiveProject != null)
            {
                ActiveProject.Save();
            }
            ActiveProject = null;
            ActiveRailPoint = null;

        }
        /// <summary>
        /// A null project leaves the current state untouched. The rail point flagged Active is
        /// chosen first, falling back to the first child. If the project reports no rail point
        /// list, the method returns before any rail point is activated and before the explorer
        /// reloads.
        /// </summary>
        private void SetActiveProject(NavProjectObject navRoot)
        {
            if (navRoot == null)
            {
                return;
            }
            Reset();
            ActiveProject = navRoot;
            IList<NavRailPointObject> items = ActiveProject.GetChildrenByType<NavRailPointObject>();
            if (items == null)
            {
                return;
            }
            NavRailPointObject item = null;
            foreach (NavRailPointObject i in items)
            {
                if (i.Active)
                {
                    item = i;
                    break;
                }
            }
            if (item == null && items.Count > 0)
            {
                item = items.First();
            }

            var oProjectInfo = ProjectInfo.CreateFormNavProject(ActiveProject);
            ProjectInfo iniFileinfo = ProjectList.Find(arg => arg.IsEquals(oProjectInfo));


            if (item != null)
            {

                SetActiveRailPoint(item);
            }
            if (mExplorerForm != null && !mExplorerForm.IsDisposed)
            {
                mExplorerForm.ReLoad();
            }
        }

        #endregion

        #region 读取工程ini文件

        /// <summary>
        /// Rebuilds ProjectList from every ini section. The keys read back are the name, id, rail
        /// point name and id, path and description. Sections with missing keys still produce
        /// entries, holding whatever ReadValue returns for them.
        /// </summary>
        private void InitalizeProjectList()
        {
            if (ProjectList == null)
            {
                ProjectList = new List<ProjectInfo>();
            }
            if (ProjectIniFile == null)
            {
                return;
            }
            ProjectList.Clear();
            string[] sections = ProjectIniFile.GetAllSections();
            if (sections == null)
                return;
            foreach (string section in sections)
            {
                ProjectInfo info = new ProjectInfo();
                info.ProjectName = mIniFileProject.ReadValue(section, "PROJECTNAME");
                info.ProjectID = mIniFileProject.ReadValue(section, "PROJECTID");

                info.RPInfo.RailPointName= mIniFileProject.ReadValue(section, "RailPointName");
                info.RPInfo.RailPointID = mIniFileProject.ReadValue(section, "RailPointID");
                
                info.Location = mIniFileProject.ReadValue(section, "PATH");
                info.Description = mIniFileProject.ReadValue(section, "Description");
                ProjectList.Add(info);
            }

        }


        /// <summary>
        /// Writes one section per project and rail point pair, then appends the info to
        /// ProjectList. Calling it again for an entry already listed adds a second list item for
        /// the same section.
        /// </summary>
        private void SaveToIniFile(ProjectInfo projectInfo)
        {
            if (ProjectIniFile == null)
            {
                return;
            }

            string section = projectInfo.InISection();
            ProjectIniFile.WriteValue(section, "PROJECTNAME", projectInfo.ProjectName);
            ProjectIniFile.WriteValue(section, "PROJECTID", projectInfo.ProjectID);
            ProjectIniFile.WriteValue(section, "RailPointName", projectInfo.RPInfo.RailPointName);
            ProjectIniFile.WriteValue(section, "RailPointID", projectInfo.RPInfo.RailPointID);
            // ToShortTimeString stores only the time of day, not the date.
            ProjectIniFile.WriteValue(section, "CREATETIME", projectInfo.CreateTime.ToShortTimeString());
            ProjectIniFile.WriteValue(section, "PATH", projectInfo.Location);
            ProjectIniFile.WriteValue(section, "Description", projectInfo.Description);

            ProjectList.Add(projectInfo);

        }
        #endregion


        #region 获取导航文件

        /// <summary>
        /// 根据文件获取导航节点
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        public NavFileObject GetNavFileByFileName(string file)
        {
            // Search order: the project's top-level files, then each top-level folder's own
            // lookup, then the active rail point. The first match wins. Paths are compared with
            // exact string equality.
            NavFileObject node = null;
            if (ActiveProject != null)
            {
                node = ActiveProject.GetChildrenByType<NavFileObject>().Find(arg => arg.GetFullPath().Equals(file));

                if (node != null)
                {
                    return node;
                }
                foreach (NavFolderObject folder in ActiveProject.GetChildrenByType<NavFolderObject>())
                {
                    node = folder.GetNavFileByFileName(file);
                    if (node != null)
                    {
                        return node;
                    }

                }

            }
            if (ActiveRailPoint != null)
            {
                node = ActiveRailPoint.GetNavFileByFileName(file);
                if (node != null)
                {
                    return node;
                }
            }

            return null;
        }
        #endregion
        #region 新建项目


        /// <summary>
        /// The dialog gets the given info, or null when none is passed. The method returns true
        /// only when the dialog closes with OK.
        /// </summary>
        public bool ShowCreateProjectFrom(ProjectInfo projecInfo = null)
        {

            CreateProjectForm form = new CreateProjectForm(projecInfo);

            return form.ShowDialog() == DialogResult.OK;

        }


        #endregion 


        #region 编辑项目


        /// <summary>
        /// When the location changes, the whole project folder is moved. The project file, still
        /// under its old name, is found inside the new folder and renamed to the new file name. The
        /// file is then reloaded so the new properties are saved into it. Afterwards the old ini
        /// entry is replaced by the new one in both the list and the file. Errors from moving open
        /// files show a message and return false.
        /// </summary>
        public bool ModifyProject(ProjectInfo oldInfo, ProjectInfo newInfo)
        {
            try
            {

                if (ProjectIniFile == null)
                {
                    return false;
                }

                //修改工程目录以及工程文件路径
                if (oldInfo.Location != newInfo.Location)
                {
                    // If the old folder is gone, or the moved folder lacks the project file, the
                    // method returns false before the ini entry is touched.
                    DirectoryInfo oldDirectory = new DirectoryInfo(oldInfo.Location);
                    if (!oldDirectory.Exists)
                    {
                        return false;
                    }
                    oldDirectory.MoveTo(newInfo.Location);

                    FileInfo oldfileinfo = new FileInfo(Path.Combine(newInfo.Location, Path.GetFileName(oldInfo.GetFileName())));
                    if (!oldfileinfo.Exists)
                    {
                        return false;
                    }
                    oldfileinfo.MoveTo(newInfo.GetFileName());

                    NavProjectObject navProject = NavProjectObject.Load(newInfo.GetFileName());
                    navProject.SetPropertyFrom(newInfo);
                    navProject.Save();
                }

                //更新ini文件
                ProjectInfo removeInfo = ProjectList.Find(arg => arg.IsEquals(oldInfo));
                // IsEquals is used to find the stored entry, since the caller's oldInfo need not
                // be the same object as the one held in ProjectList.
                if (removeInfo != null)
                {
                    ProjectList.Remove(removeInfo);
                }
                ProjectIniFile.RemoveSection(oldInfo.InISection());
                SaveToIniFile(newInfo);
                if (mExplorerForm != null && !mExplorerForm.IsDisposed)
                {
                    mExplorerForm.ReLoadProjectList();
                }
                return true;
            }
            catch (Exception e)
            {
                MessageBox.Show("工程中有未关闭的文件，请先关闭再修改工程属性");
                return false;

            }

        }
        #endregion 
        /// <summary>

        /// 选择工程文件，打开工程
        /// </summary>
        public void OpenProject()
        {

            // The filter becomes "(*.eebproj) | *.eebproj". Only OK in the dialog leads to
            // LoadProject.
            OpenFileDialog file = new OpenFileDialog();
            file.Filter = string.Format("(*{0}) | *{1}", MILAVAN_PROJECT_POSTFIX, MILAVAN_PROJECT_POSTFIX);


            if (file.ShowDialog() == DialogResult.OK)
            {
                Instance.LoadProject(file.FileName);
            }
        }
        #region 删除项目

        /// <summary>
        /// 强制文件目录夹当前工点
        /// </summary>
        public bool DeleteRailPoint(NavRailPointObject navObject)
        {
            // Confirmation comes first. The rail point folder and its contents then go to the
            // recycle bin in one call, and the node is removed from the tree. Errors such as files
            // still open show a message and give false.
            try
            {
                if (navObject == null)
                    return false;
                //删除当前工点 确认
                DialogResult dr = MessageBox.Show(string.Format("是否确定删除方案[{0}]", navObject.RailPointName), "提示", MessageBoxButtons.YesNo);
                if (DialogResult.No == dr)
                {
                    return false;
                }
                #region


                string path = navObject.GetFullPath();
                if (new System.IO.DirectoryInfo(path).Exists)
                {
                    Microsoft.VisualBasic.FileIO.FileSystem.DeleteDirectory(path, UIOption.OnlyErrorDialogs, RecycleOption.SendToRecycleBin);
                }
                DeleteNavObject(navObject);
                #endregion
                return true;
            }
            catch (Exception e)
            {
                MessageBox.Show("项目中有未关闭的文件，请先关闭再修改删除项目");
            }
            return false;
        }

        #endregion

        //墩文件名称
        public static string QiaoXiaBuDgn = Path.Combine(EBDSystem.Instance.AppDataTemplatesPath, "DgnLib", "方案墩台.dgn");
        /// <summary>
        /// Name strings kept next to the template DGN path built from the application templates
        /// folder. They are not used by any other member of this class.
        /// </summary>
        public const string QiaoXiaBuDun = "柱式墩单幅";
        public const string QiaoXiaBuTai = "柱式台单幅";
        public const string QiaoXia_DouBuDun = "柱式墩双幅";
        public const string QiaoXia_DouBuTai = "柱式台双幅";
        //墩文件路径
        public static string itlPath = System.IO.Path.Combine(EBDSystem.Instance.AppDataTemplatesPath, "Itl", "Civil Templates Metric.itl");
    }



    /// <summary>
    /// Property-grid editor with a modal style. Instead of a dialog, it starts an element pick in
    /// the drawing, and the chosen element's level name is written into the property.
    /// </summary>
    public sealed class ElementLevelBrowse : System.Drawing.Design.UITypeEditor
    {
        /// <summary>
        /// Runs as the selection callback. It writes the element's level name into the property
        /// through the descriptor. When the grid's Tag holds an ini file, the element color is also
        /// stored on the descriptor's Tag. The grid is redrawn so dependent values show. Senders
        /// that are not descriptor contexts are ignored, and the method always returns true.
        /// </summary>
        public static bool SelectSingleElementEvent(object sender, Bentley.DgnPlatformNET.Elements.Element bmElement)
        {
            System.ComponentModel.ITypeDescriptorContext itd = sender as System.ComponentModel.ITypeDescriptorContext;
            if (itd != null)
            {

                //1.修改相应属性值
                string levelName = Core.ElementUtil.LevelName(bmElement);
                // The component argument passed to SetValue is null.
                itd.PropertyDescriptor.SetValue(null, levelName);

                //2.更新其他属性，在附属的PropertyGrid 信息的DataSource
                System.Windows.Forms.PropertyGrid grid = KSJ.SDK.PlatformNET.Helper.KSJUITypeEditorHelper.GetPropertyGrid(itd);

                if (grid != null)
                {
                    if (grid.Tag != null && grid.Tag is KSJIniFile)
                    {
                        // The properties getter is disposed right after the color is read.
                        using (Bentley.DgnPlatformNET.ElementPropertiesGetter eleprop = new Bentley.DgnPlatformNET.ElementPropertiesGetter(bmElement))
                        {
                            uint color = eleprop.Color;
                            XPropertyDescriptor desc = itd.PropertyDescriptor as XPropertyDescriptor;
                            if (desc != null)
                            {
                                desc.Tag = color;
                            }

                        }

                    }

                    grid.Refresh();
                }

            }
            return true;
        }
        /// <summary>
        /// Returns the incoming value unchanged. The new value arrives later through
        /// SelectSingleElementEvent. The hint shown during selection includes the property's
        /// display name.
        /// </summary>
        public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, System.IServiceProvider provider, object value)
        {
            if (context != null && context.PropertyDescriptor != null)
            {

                string hint = string.Format("选择[{0}]过滤元素", context.PropertyDescriptor.DisplayName);
                KSJ.SDK.PlatformNET.Helper.KSJSelectElementsHelper.SelectSingleElement(context, SelectSingleElementEvent, hint);


            }

            return value;

        }

        public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
        {
            return System.Drawing.Design.UITypeEditorEditStyle.Modal;
        }
    }
}

/*
 * Represents one file in the project explorer tree. The node stores only a file name relative to
 * its parent's directory and resolves the full path through the parent chain. It uses that path to
 * pick an icon, offer copy, rename and delete key-in actions, and open the file on double click.
 * CreateNavFileObject places a source file under a parent node: it copies the file to the derived
 * path, asks before overwriting a same-named sibling, then refreshes the parent.
 */
namespace milavan.BIMDesign.UI
{
    using System.Collections.Generic;
    using KSJ.SDK.UI.Explorer;
    using System.IO;
    using System.Runtime.InteropServices;
    using System;
    using System.Windows;
    using milavan.BIMDesign.Core.EBDEnum;

    public class NavFileObject : NavBaseObject
    {
        #region DLL

        [DllImport("kernel32.dll", EntryPoint = "_lopen")]
        public static extern IntPtr _lopen(string lpPathName, int iReadWrite);

        [DllImport("kernel32.dll", EntryPoint = "CloseHandle")]
        public static extern bool CloseHandle(IntPtr hObject);

        public const int OF_READWRITE = 2;  //可读可写
        public const int OF_SHARE_DENY_NONE = 0x40;  //共享读写
        public readonly IntPtr HFILE_ERROR = new IntPtr(-1);

        #endregion DLL

        #region 构造函数
        public NavFileObject() : base() { }

        /// <summary>
        /// Uses -1 as the file type meaning "no type", and OnDbClicked opens nothing for such
        /// nodes.
        /// </summary>
        public NavFileObject(KSJNavObject parent, string fileName) : this(parent, fileName, (FileTypes)(-1))
        {
            this.FileName = fileName;
        }

        public NavFileObject(KSJNavObject parent, string fileName, FileTypes fileType) : base(parent)
        {
            this.FileName = fileName;
            this.FileType = fileType;
        }
        #endregion 

        #region 属性
        /// <summary>
        /// 文件名称
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// 文件类型
        /// </summary>
        public FileTypes FileType { get; set; }

        /// <summary>
        /// 行为集合
        /// </summary>
        private void CreateFileAction(ref List<KSJNavAction> actions)
        {
            // The flag set is fixed here, so every file node gets all three actions in copy,
            // rename, delete order, and Active is never included.
            FileActionFlag fiActionF = FileActionFlag.Copy
                                        | FileActionFlag.Remame
                                        | FileActionFlag.Delete;
            if (fiActionF.HasFlag(FileActionFlag.Copy))
            {
                KSJNavAction fileCopy = new KSJKeyInNavAction("复制", "EBDUICmd CopyFile", this, "CopyFile", 99, 0);
                actions.Add(fileCopy);
            }
            if (fiActionF.HasFlag(FileActionFlag.Remame))
            {
                KSJNavAction fileRename = new KSJKeyInNavAction("重命名", "EBDUICmd RenameFile", this, "ReName", 99, 1);
                actions.Add(fileRename);
            }
            if (fiActionF.HasFlag(FileActionFlag.Delete))
            {
                KSJNavAction fileDelete = new KSJKeyInNavAction("删除", "EBDUICmd DeleteFile", this, "DeleteFile", 99, 2);
                actions.Add(fileDelete);
            }
        }

        /// <summary>
        /// 文件序号（复制）
        /// </summary>
        public int SerialNumber { get; set; }

        /// <summary>
        /// Values start at 2 and are powers of two, so they can be combined and tested with
        /// HasFlag.
        /// </summary>
        [Flags]
        public enum FileActionFlag
        {
            Copy = 2,
            Remame = 4,
            Delete = 8,
            Active = 16
        }
        #endregion 属性

        #region 虚方法重写
        /// <summary>
        /// 获取节点对应图标键值
        /// </summary>
        /// <returns></returns>
        public override string GetIconName()
        {
            if (string.IsNullOrEmpty(this.FileName))
            {
                return string.Empty;
            }

            // The extension keeps its leading dot and its case, so "A.DGN" gets the generic file
            // icon because the switch below compares case-sensitively.
            string extension = Path.GetExtension(this.FileName);
            return GetIconNameByExtension(extension);
        }

        /// <summary>
        /// 获取节点标题
        /// </summary>
        /// <returns></returns>
        public override string GetName()
        {
            if (string.IsNullOrEmpty(this.FileName))
            {
                return string.Empty;
            }

            return Path.GetFileName(this.FileName);
        }

        /// <summary>
        /// 获取真实目录名称
        /// </summary>
        /// <returns></returns>
        public override string DirectoryName()
        {
            // Returning empty means a file adds no segment to the paths of any nodes below it.
            return string.Empty;
        }

        /// <summary>
        /// 获取文件全路径
        /// </summary>
        /// <returns></returns>
        public override string GetFullPath()
        {
            // Passes FileName instead of DirectoryName, so the path ends with the file's own name
            // under its parent's directories.
            return this.GetFileFullPath(this, this.FileName);
        }

        public override IList<KSJNavAction> GetActionList()
        {
            List<KSJNavAction> actions = new List<KSJNavAction>();
            this.CreateFileAction(ref actions);
            return actions;
        }

        /// <summary>
        /// 打开
        /// </summary>
        public override void OnDbClicked()
        {
            try
            {
                // Nothing happens when the path cannot be resolved or the file is missing on disk.
                string fileFullPath = this.GetFileFullPath(this, this.FileName);
                if (string.IsNullOrEmpty(fileFullPath)
                    || !File.Exists(fileFullPath)) return;
                var fileType = this.FileType;
                if (fileType != (FileTypes)(-1))
                {
                    // The extension checks are exact and case-sensitive. These three types open in
                    // the design session, and any other file, including ".DGN", goes to the
                    // shell's associated program.
                    if (Path.GetExtension(fileFullPath).Equals(".dgn") || Path.GetExtension(fileFullPath).Equals(".dgnlib") || Path.GetExtension(fileFullPath).Equals(".dwg"))
                    {
                        // Skips reopening when the target is already the active design file,
                        // compared as exact strings.
                        if (Bentley.MstnPlatformNET.Session.Instance.GetActiveDgnFile().GetFileName() != fileFullPath)
                        {
                            Bentley.MstnPlatformNET.Session.Instance.NewDesignFile(fileFullPath);
                        }
                    }
                    else
                    {
                        System.Diagnostics.Process.Start(fileFullPath);
                    }
                }
            }
            catch (Exception)
            {
                // Any failure while opening, from the session or the shell, is reported with a
                // message saying the file cannot be opened and may have been moved or deleted.
                System.Windows.Forms.MessageBox.Show("文件无法打开，请检查文件是否被被移动或删除");
            }
        }
        #endregion 虚方法重写

        #region 扩展方法

        /// <summary>
        /// 根据文件后缀名称获取图标名称
        /// </summary>
        /// <param name="extension"></param>
        /// <returns></returns>
        private string GetIconNameByExtension(string extension)
        {
            // Only these lower-case extensions have dedicated icons, and ".xls" or any other
            // extension falls back to CSD_File.
            switch (extension)
            {
                case ".dgn": return "CSD_DgnFile";
                case ".xlsx": return "CSD_Excel";
                case ".docx":
                case ".doc": return "CSD_Word";
                case ".dwg": return "CSD_DwgFile";
                default: return "CSD_File";
            }
        }


        #endregion 扩展方法

        #region 静态方法
        /// <summary>
        /// 创建导航文件对象
        /// </summary>
        /// <param name="parent">父节点</param>
        /// <param name="srcFileName">源文件</param>
        /// <param name="fileType">文件类型</param>
        /// <param name="fileName">文件名（不使用源文件名称）</param>
        /// <param name="copy">复制</param>
        /// <returns></returns>
        public static NavFileObject CreateNavFileObject(KSJNavObject parent, string srcFileName, FileTypes fileType, string fileName = "", bool copy = true)
        {
            try
            {
                if(string.IsNullOrEmpty(srcFileName) 
                    || !File.Exists(srcFileName))
                {
                    return null;
                }

                NavFileObject navFile = null;
                

                var srcFilePureName = Path.GetFileName(srcFileName);
                // An empty target name falls back to the source file's own name.
                if (string.IsNullOrEmpty(fileName))
                {
                    fileName = srcFilePureName;
                }

                bool isCover = false;
                var  navFiles = parent.GetChildrenByType<NavFileObject>();
                if(navFiles != null)
                {
                    // Finds a sibling with exactly the same FileName. On Yes that node is reused
                    // and its file overwritten unless it already is the source, so the fileType
                    // argument is not applied to it.
                    navFile = navFiles.Find(arg => arg.FileName == fileName);
                    if (navFile != null)
                    {
                        var dr = System.Windows.Forms.MessageBox.Show($"目录下已存在同名的文件【{fileName}】，是否覆盖！？", "提示", System.Windows.Forms.MessageBoxButtons.YesNo);

                        // Answering No abandons the operation and returns null without copying or
                        // refreshing.
                        if (System.Windows.Forms.DialogResult.No == dr) return null;
                        isCover = true;
                        var coverFileName = navFile.GetFullPath();
                        if (coverFileName != srcFileName)
                        {
                            System.IO.File.Copy(srcFileName, coverFileName, true);
                        }
                    }
                }
                if(!isCover)
                {
                    navFile = new NavFileObject(parent, fileName, fileType);
                    // The target path comes from the new node's place under parent, so the parent
                    // chain must reach a project node for a usable path.
                    var dirFileName = navFile.GetFullPath();
                    // With copy false the node is still created and returned, pointing at the
                    // derived path whether or not a file exists there.
                    if (copy)
                    {
                        if (dirFileName != srcFileName)
                        {
                            System.IO.File.Copy(srcFileName, dirFileName, true);
                        }
                    }
                }
                
                // The parent is refreshed in both the overwrite and the new-node case, so the tree
                // shows the change.
                ProjectManager.Instance.RefreshNavObject(parent, true);
                return navFile;
            }
            catch (Exception ex)
            {
                // Copy or dialog errors are shown as the exception's message, and the method then
                // returns null.
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
            return null;
        }
        #endregion 静态方法
    }
}

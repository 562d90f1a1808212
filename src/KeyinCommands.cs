/*
 * Handles keyin commands for the project tree. Each file command looks up its node through
 * ProjectManager and returns quietly when no node of the expected type exists. It then changes the
 * file on disk before updating or removing the node, so a failing file operation leaves the tree
 * as it was.
 */
namespace milavan.BIMDesign.UI
{
    using System.IO;
    using System.Linq;
    using System.Windows.Forms;
    using Microsoft.VisualBasic;
    using milavan.BIMDesign.Core.EBDEnum;

    /// <summary>
    /// EBDUICmd 命令（见 commands.xml）；文件命令的参数是节点的 SyncId
    /// </summary>
    public static class KeyinCommands
    {
        /// <summary>
        /// The argument is ignored.
        /// </summary>
        public static void Toggle(string unparsed)
        {
            ProjectManager.Instance.ToggleExplorer();
        }

        /// <summary>
        /// 导入模型文件到该专业目录
        /// </summary>
        public static void ImportFile(string unparsed)
        {
            var folder = ProjectManager.Instance.GetNavObjectBySyncId<NavCivilItemObject>(unparsed);
            if (folder == null)
            {
                return;
            }
            // Only .dgn files are offered, and each imported file is registered as
            // three-dimensional.
            var dialog = new OpenFileDialog { Filter = "(*.dgn) | *.dgn" };
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                NavFileObject.CreateNavFileObject(folder, dialog.FileName, FileTypes.ThreeD);
            }
        }

        /// <summary>
        /// 复制文件，副本取下一个序号：a.dgn -> a(1).dgn
        /// </summary>
        public static void CopyFile(string unparsed)
        {
            var file = ProjectManager.Instance.GetNavObjectBySyncId<NavFileObject>(unparsed);
            if (file == null)
            {
                return;
            }
            // The next number is the highest SerialNumber among the file's siblings plus one. With
            // siblings 0 and 2, a.dgn is copied as a(3).dgn. Copying a(1).dgn the same way gives
            // a(1)(3).dgn.
            int serialNumber = file.Parent.GetChildrenByType<NavFileObject>().Max(arg => arg.SerialNumber) + 1;
            string fileName = string.Format("{0}({1}){2}", Path.GetFileNameWithoutExtension(file.FileName), serialNumber, Path.GetExtension(file.FileName));
            NavFileObject copy = NavFileObject.CreateNavFileObject(file.Parent, file.GetFullPath(), file.FileType, fileName);
            // The serial number is saved only when creating the copy succeeded.
            if (copy != null)
            {
                copy.SerialNumber = serialNumber;
                copy.Save();
            }
        }

        public static void RenameFile(string unparsed)
        {
            var file = ProjectManager.Instance.GetNavObjectBySyncId<NavFileObject>(unparsed);
            if (file == null)
            {
                return;
            }
            string fileName = Interaction.InputBox("文件名称", "重命名", file.FileName).Trim();
            // InputBox returns an empty string when cancelled, so cancelling also lands here.
            if (fileName.Length == 0 || fileName == file.FileName)
            {
                return;
            }
            string fullPath = file.GetFullPath();
            // File.Move throws if the target name already exists, and the node's name is then left
            // unchanged.
            File.Move(fullPath, Path.Combine(Path.GetDirectoryName(fullPath), fileName));
            file.FileName = fileName;
            ProjectManager.Instance.RefreshNavObject(file, false);
        }

        public static void DeleteFile(string unparsed)
        {
            var file = ProjectManager.Instance.GetNavObjectBySyncId<NavFileObject>(unparsed);
            // Short-circuiting skips the prompt when no node is found.
            if (file == null
                || MessageBox.Show(string.Format("是否确定删除文件[{0}]", file.FileName), "提示", MessageBoxButtons.YesNo) == DialogResult.No)
            {
                return;
            }
            // The file is deleted first, so the node is removed only if File.Delete does not
            // throw.
            File.Delete(file.GetFullPath());
            ProjectManager.Instance.DeleteNavObject(file);
        }
    }
}

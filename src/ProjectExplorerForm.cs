/*
 * Provides a window that ProjectManager drives through IDisplayUIProvider to show itself, rebuild,
 * refresh nodes and delete nodes. The tree is built recursively from the active project. Each
 * TreeNode's Tag holds its nav object, and the nav object links back through TreeNode, so Refresh
 * and Delete can find a node from its object. Toolbar buttons and the project list call
 * ProjectManager. A right click builds a menu from the node's actions, and a double click on a
 * rail point makes it the active one.
 */
namespace milavan.BIMDesign.UI
{
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;
    using KSJ.SDK.UI.Explorer;

    /// <summary>
    /// 工点激活后通知标注更新
    /// </summary>
    public delegate void AnnotationUpdateEventHandler(NavRailPointObject railPoint);

    /// <summary>
    /// 项目资源管理器：当前项目的工程树、项目列表与项目工具栏
    /// </summary>
    public class ProjectExplorerForm : Form, IDisplayUIProvider
    {
        /// <summary>
        /// With HideSelection false, the selected node stays highlighted when the window loses
        /// focus.
        /// </summary>
        private readonly TreeView mTree = new TreeView { Dock = DockStyle.Fill, ImageList = new ImageList(), HideSelection = false };
        private readonly ListBox mProjectList = new ListBox { Dock = DockStyle.Bottom, Height = 120 };
        /// <summary>
        /// Maps an image key to its index in the tree's ImageList, or -1 when no image was found.
        /// Each image is added only once.
        /// </summary>
        private readonly Dictionary<string, int> mImageIndexes = new Dictionary<string, int>();

        public ProjectExplorerForm()
        {
            Text = "项目资源管理器";
            Size = new Size(380, 600);
            var toolBar = new ToolStrip();
            toolBar.Items.Add("新建", null, (s, e) => ProjectManager.Instance.ShowCreateProjectFrom());
            toolBar.Items.Add("打开", null, (s, e) => ProjectManager.Instance.OpenProject());
            toolBar.Items.Add("从数据库打开", null, (s, e) => ProjectManager.Instance.OpenWebProject());
            toolBar.Items.Add("修改", null, (s, e) => ModifyProject());
            toolBar.Items.Add("关闭", null, (s, e) => ProjectManager.Instance.CloseProject());
            toolBar.Items.Add("移除", null, (s, e) => RemoveProject());
            mProjectList.DoubleClick += (s, e) => OpenListedProject();
            mTree.NodeMouseClick += OnNodeMouseClick;
            mTree.NodeMouseDoubleClick += OnNodeMouseDoubleClick;
            Controls.Add(mTree);
            Controls.Add(mProjectList);
            Controls.Add(toolBar);
        }

        #region 管理器调用

        public void ShowForm()
        {
            Show();
            // Show runs before ReLoad, so the window is visible while the tree is built.
            ReLoad();
        }

        public void CloseForm()
        {
            // Calls made after the window has been disposed do nothing.
            if (!IsDisposed)
            {
                Close();
            }
        }

        public bool FormDisplay()
        {
            return !IsDisposed && Visible;
        }

        public void ReLoad()
        {
            // A full rebuild gives every nav object a new TreeNode.
            mTree.Nodes.Clear();
            NavProjectObject project = ProjectManager.Instance.ActiveProject;
            if (project != null)
            {
                mTree.Nodes.Add(CreateNode(project));
                mTree.ExpandAll();
            }
            // The project list is reloaded even when no project is active.
            ReLoadProjectList();
        }

        public void ReLoadProjectList()
        {
            mProjectList.Items.Clear();
            mProjectList.Items.AddRange(ProjectManager.Instance.ProjectList.ToArray());
        }

        public void CloseProject()
        {
            // Only the tree is cleared; the project list stays.
            mTree.Nodes.Clear();
        }

        public void Refresh(KSJNavObject navObject, bool includeChild)
        {
            TreeNode node = navObject.TreeNode;
            // A node not shown in this tree yet is reached by showing the whole tree again.
            if (node == null || node.TreeView != mTree)
            {
                ReLoad();
                return;
            }
            // With includeChild false, only this node's text and icon are updated.
            Fill(node, includeChild);
            node.ExpandAll();
        }

        public void Delete(KSJNavObject navObject)
        {
            // The null check covers objects that were never shown in the tree.
            navObject.TreeNode?.Remove();
            navObject.Remove();
        }

        #endregion

        #region 工程树

        private TreeNode CreateNode(KSJNavObject navObject)
        {
            var node = new TreeNode { Tag = navObject };
            // The back link is set before Fill, so each child is linked as it is created
            // recursively.
            navObject.TreeNode = node;
            Fill(node, true);
            return node;
        }

        private void Fill(TreeNode node, bool includeChild)
        {
            var navObject = (KSJNavObject)node.Tag;
            node.Text = navObject.GetName();
            node.ImageIndex = node.SelectedImageIndex = GetImageIndex(navObject.ImageProvider, navObject.GetIconName());
            if (includeChild)
            {
                node.Nodes.Clear();
                // Children are rebuilt in ascending Priority order, and each rebuild recurses
                // through CreateNode.
                foreach (KSJNavObject child in navObject.GetChildrenByType<KSJNavObject>().OrderBy(child => child.Priority))
                {
                    node.Nodes.Add(CreateNode(child));
                }
            }
        }

        private int GetImageIndex(IImageProvider imageProvider, string imageKey)
        {
            int index;
            if (!mImageIndexes.TryGetValue(imageKey, out index))
            {
                Image image = imageProvider?.GetImageFromKey(imageKey);
                // The index is taken before Add, so it is where the image will go: with 3 images,
                // the new one gets index 3. A missing provider or image caches -1 for the key, and
                // that key is not asked for again.
                index = image == null ? -1 : mTree.ImageList.Images.Count;
                if (image != null)
                {
                    mTree.ImageList.Images.Add(image);
                }
                mImageIndexes[imageKey] = index;
            }
            return index;
        }

        private void OnNodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            // Every click selects the node, including a right click, so the menu's node is also
            // the selected one.
            mTree.SelectedNode = e.Node;
            var navObject = (KSJNavObject)e.Node.Tag;
            if (e.Button != MouseButtons.Right)
            {
                return;
            }
            var menu = new ContextMenuStrip();
            // Actions are ordered by Group, then by GroupPriority within each group.
            foreach (KSJNavAction action in navObject.GetActionList().OrderBy(a => a.Group).ThenBy(a => a.GroupPriority))
            {
                KSJNavAction current = action;
                menu.Items.Add(action.Name, navObject.ImageProvider?.GetImageFromKey(action.ImageName), (s, a) => current.Execute());
            }
            // A node with no actions shows no menu.
            if (menu.Items.Count > 0)
            {
                menu.Show(mTree, e.Location);
            }
        }

        private void OnNodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            var navObject = (KSJNavObject)e.Node.Tag;
            var railPoint = navObject as NavRailPointObject;
            // Activation happens only for rail point nodes whose ActiveTreeNode is true. The whole
            // project is then refreshed so every node shows the new state. OnDbClicked runs for
            // every node either way.
            if (navObject.ActiveTreeNode && railPoint != null)
            {
                ProjectManager.Instance.SetActiveRailPoint(railPoint);
                ProjectManager.Instance.RefreshNavObject(ProjectManager.Instance.ActiveProject, true);
            }
            navObject.OnDbClicked();
        }

        #endregion

        #region 工具栏与项目列表

        private void ModifyProject()
        {
            if (ProjectManager.Instance.CheckActiveProject())
            {
                // Runs ModifyProjectInfo on the active project through a KSJNavAction, only when
                // CheckActiveProject returns true.
                new KSJNavAction("修改", NavProjectObject.ModifyProjectInfo, ProjectManager.Instance.ActiveProject).Execute();
            }
        }

        private void RemoveProject()
        {
            var info = mProjectList.SelectedItem as ProjectInfo;
            // The project is removed only after the user answers Yes.
            if (info != null && MessageBox.Show(string.Format("是否确定移除项目[{0}]", info), "提示", MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                ProjectManager.Instance.RemoveProject(info);
            }
        }

        private void OpenListedProject()
        {
            var info = mProjectList.SelectedItem as ProjectInfo;
            if (info != null)
            {
                // The listed project is opened from its file name.
                ProjectManager.Instance.LoadProject(info.GetFileName());
            }
        }

        #endregion
    }
}

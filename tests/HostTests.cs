using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Bentley.MstnPlatformNET;
using KSJ.SDK.MstnNet;
using KSJ.SDK.PlatformNET.Extension;
using KSJ.SDK.UI.Explorer;
using milavan.BIMDesign.Core.Tools;
using milavan.BIMDesign.UI;
using Xunit;
using static Tests.Workplace;

namespace Tests
{
    public class HostTests
    {
        [Fact]
        public void OpeningADesignFileInAListedProjectShowsItsTree()
        {
            Start();
            ProjectInfo info = NewProject();
            Restart();
            string first = DesignFile(Path.Combine(info.Location, "R", "线路", "a.dgn"));

            Session.Instance.NewDesignFile(first);

            ProjectExplorerForm explorer = ProjectManager.Instance.MainForm;
            Assert.True(explorer.FormDisplay());
            TreeNode projectNode = ProjectManager.Instance.ActiveProject.TreeNode;
            Assert.Equal("P", projectNode.Text);
            Assert.Equal("R(区间)", projectNode.Nodes[0].Text);
            Assert.Equal("线路", projectNode.Nodes[0].Nodes[0].Text);

            Session.Instance.NewDesignFile(DesignFile(Path.Combine(info.Location, "R", "b.dgn")));
            Assert.Same(explorer, ProjectManager.Instance.MainForm);

            // A closed explorer is shown again, as a new window.
            explorer.Close();
            Session.Instance.NewDesignFile(first);
            Assert.NotSame(explorer, ProjectManager.Instance.MainForm);
            Assert.True(ProjectManager.Instance.MainForm.FormDisplay());
        }

        [Fact]
        public void ToggleClosesAnOpenExplorerAndOpensAClosedOne()
        {
            Start();
            KSJKeyIn.KeyIn("EBDUICmd Toggle");
            ProjectExplorerForm explorer = ProjectManager.Instance.MainForm;
            Assert.True(explorer.FormDisplay());

            KSJKeyIn.KeyIn("EBDUICmd Toggle");
            Assert.Null(ProjectManager.Instance.MainForm);
            Assert.True(explorer.IsDisposed);
        }
    }
}

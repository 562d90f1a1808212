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
            // The file sits in the project's rail point folder R, under a 线路 subfolder, and the
            // tree below mirrors that path: project P, then R with its type in brackets, then 线路.
            string first = DesignFile(Path.Combine(info.Location, "R", "线路", "a.dgn"));

            Session.Instance.NewDesignFile(first);

            ProjectExplorerForm explorer = ProjectManager.Instance.MainForm;
            Assert.True(explorer.FormDisplay());
            TreeNode projectNode = ProjectManager.Instance.ActiveProject.TreeNode;
            Assert.Equal("P", projectNode.Text);
            Assert.Equal("R(区间)", projectNode.Nodes[0].Text);
            Assert.Equal("线路", projectNode.Nodes[0].Nodes[0].Text);

            // A second design file of the same project reuses the explorer window that is already
            // shown.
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

        [Fact]
        public void IconsComeThroughTheImageProviderAndAMissingOneIsAWarning()
        {
            // The named image set tags each image with the name asked for, so Tag shows which icon
            // was fetched. A file node without a file name falls back to the Warning image, and an
            // upper-case .DGN extension still maps to CSD_File.
            IImageProvider images = new NavProjectObject().ImageProvider;
            Image icon = images.GetImageFromKey(new NavProjectObject().GetIconName());
            Assert.Equal(new Size(16, 16), icon.Size);
            Assert.Equal("CSD_Project", icon.Tag);
            Assert.Equal("Warning", images.GetImageFromKey(new NavFileObject().GetIconName()).Tag);
            Assert.Equal("CSD_File", new NavFileObject { FileName = "a.DGN" }.GetIconName());
        }

        private sealed class Settings : CustomTypeDescriptor
        {
            /// <summary>
            /// One property, 图层, starting empty, whose editor is ElementLevelBrowse, so the grid
            /// hands that editor an ITypeDescriptorContext.
            /// </summary>
            public readonly XPropertyDescriptor Level = new XPropertyDescriptor("图层", "", new EditorAttribute(typeof(ElementLevelBrowse), typeof(UITypeEditor)));

            public override PropertyDescriptorCollection GetProperties(System.Attribute[] attributes)
            {
                return new PropertyDescriptorCollection(new PropertyDescriptor[] { Level });
            }
        }

        [Fact]
        public void ALevelFieldTakesTheLocatedElementsLevelAndColour()
        {
            string root = Start();
            Session.Instance.NewDesignFile(DesignFile(Path.Combine(root, "e.dgn"), "element\tLevelA\t5", "element\tLevelB\t6"));
            // The host locates the first element of the active file, LevelA with colour 5, so the
            // field takes LevelA. The colour reaches the descriptor's Tag only when the grid's Tag
            // holds an INI file; otherwise Tag stays null.
            foreach (bool withIni in new[] { false, true })
            {
                var settings = new Settings();
                var grid = new PropertyGrid { SelectedObject = settings, Tag = withIni ? new KSJIniFile(Path.Combine(root, "a.ini")) : null };
                var context = (ITypeDescriptorContext)grid.SelectedGridItem;

                // EditValue returns the value it was given; the level reaches the descriptor
                // itself instead.
                Assert.Equal("", new ElementLevelBrowse().EditValue(context, null, ""));
                Assert.Equal("LevelA", settings.Level.GetValue(null));
                Assert.Equal(withIni ? (object)5u : null, settings.Level.Tag);
            }
        }
    }
}

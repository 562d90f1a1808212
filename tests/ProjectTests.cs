/*
 * Exercises ProjectManager's project life cycle: creating, opening, modifying, closing and
 * removing projects, loading them from the database, and the INI files that list projects and keep
 * the workspace. Dialogs are answered by callbacks passed to Answer ahead of the call that opens
 * them. Results are checked on disk, in milavanProject.ini, in the database, and in the manager's
 * active project and rail point. Tests that call Restart check what the files keep.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using KSJ.SDK.PlatformNET.Extension;
using milavan.BIMDesign.Core;
using milavan.BIMDesign.Core.EBDEnum;
using milavan.BIMDesign.UI;
using Xunit;
using static Tests.Workplace;

namespace Tests
{
    public class ProjectTests
    {
        private static ProjectManager Manager
        {
            get { return ProjectManager.Instance; }
        }

        /// <summary>
        /// A new KSJIniFile on each use, and ReadValue reads the file each time, so asserts see
        /// what is on disk.
        /// </summary>
        private static KSJIniFile ProjectIni
        {
            get { return new KSJIniFile(Path.Combine(Manager.WorkSpace, "milavanProject.ini")); }
        }

        [Fact]
        public void NewProjectFromTheToolBarWithItsDatabaseRows()
        {
            Start();
            Manager.ToggleExplorer();
            // P plus the first eight hex digits of a new Guid, e.g. P1a2b3c4d, so this run's rows
            // in the database can be told apart; the test expects exactly one rail point row for
            // this project.
            string projectName = "P" + Guid.NewGuid().ToString("N").Substring(0, 8);
            Answer(form =>
            {
                Find<TextBox>(form, "ProjectName").Text = projectName;
                Find<TextBox>(form, "RailPointName").Text = "R";
                Find<CheckBox>(form, "CreateOnWeb").Checked = true;
                Click(form, "OK");
            });
            // The toolbar's 新建 button opens the dialog answered above. The project goes to
            // <workspace>/<name>, with its file named <name>_R.eebproj and its INI section
            // <name>_R.
            ClickToolBar("新建");

            string location = Path.Combine(Manager.WorkSpace, projectName);
            Assert.True(File.Exists(Path.Combine(location, projectName + "_R.eebproj")));
            Assert.True(Directory.Exists(Path.Combine(location, "R")));
            Assert.Equal(location, ProjectIni.ReadValue(projectName + "_R", "PATH"));
            Assert.Equal("R", Manager.ActiveRailPoint.RailPointName);
            Assert.True(Manager.ActiveRailPoint.Active);
            DataRow railPoint = DBHelper.GetRailPoints(Manager.ActiveProjectCode).Rows.Cast<DataRow>().Single();
            Assert.Equal("R", railPoint["name"]);
            Assert.Equal(railPoint["id"].ToString(), Manager.ActiveRailPointCode);
            Assert.Equal(projectName, Manager.ActiveProject.TreeNode.Text);
        }

        [Fact]
        public void NewProjectWithAnEmptyFieldCreatesNothing()
        {
            Start();
            var info = new ProjectInfo { ProjectName = "P", Location = Path.Combine(Manager.WorkSpace, "P") };
            // No rail point name is given, so NewProject returns false and leaves no folder, list
            // entry or active project.
            Assert.False(Manager.NewProject(info));
            Assert.False(Directory.Exists(info.Location));
            Assert.Empty(Manager.ProjectList);
            Assert.Null(Manager.ActiveProject);
        }

        [Fact]
        public void OpenAProjectFileAndOpenTheActiveOneAgain()
        {
            Start();
            ProjectInfo info = NewProject();
            // With the project closed, OpenProject, fed the file name through AnswerFile, has to
            // load it from disk.
            Manager.CloseProject();

            AnswerFile(info.GetFileName());
            Manager.OpenProject();

            NavProjectObject project = Manager.ActiveProject;
            Assert.Equal(info.GetFileName(), project.GetFileName());
            Assert.Equal("R", Manager.ActiveRailPoint.RailPointName);
            // Loading the file that is already active keeps the same NavProjectObject rather than
            // building a new one.
            Manager.LoadProject(info.GetFileName());
            Assert.Same(project, Manager.ActiveProject);
        }

        [Fact]
        public void OpenFromTheDatabaseMakesAnUnlistedPairLocalThenLoadsIt()
        {
            Start();
            string projectName = "D" + Guid.NewGuid().ToString("N").Substring(0, 8);
            string projectId = DBHelper.CreateProject(projectName, "");
            string railPointId = DBHelper.CreateRailPoint(projectId, "R", RailPointTypes.YardPoint);
            // The rail point dialog's answer is set up inside the project dialog's handler, before
            // 确定 there opens that second dialog; both dialogs are confirmed with 确定.
            Answer(projects =>
            {
                ListBox list = All(projects).OfType<ListBox>().Single();
                list.SelectedItem = list.Items.Cast<DataRowView>().Single(row => (string)row["name"] == projectName);
                Answer(railPoints => Click(railPoints, "确定"));
                Click(projects, "确定");
            });
            Manager.OpenWebProject();

            // A pair picked from the database that is not yet listed gets a local project under
            // the workspace, named <project>_<rail point>.eebproj.
            string fileName = Path.Combine(Manager.WorkSpace, projectName, projectName + "_R.eebproj");
            Assert.Equal(fileName, Manager.ActiveProject.GetFileName());
            Assert.Equal(projectId, Manager.ActiveProjectCode);
            Assert.Equal(railPointId, Manager.ActiveRailPointCode);
            Assert.Equal(RailPointTypes.YardPoint, Manager.ActiveRailPoint.RailPointType);

            Manager.CloseProject();
            var railPoint = new RailPointInfo { RailPointName = "R", RailPointID = railPointId };
            // Loading the same pair again after closing finds the listed file, so the list stays
            // at one entry.
            Manager.LoadProjectFromDB(projectName, projectId, railPoint);
            Assert.Equal(fileName, Manager.ActiveProject.GetFileName());
            Assert.Single(Manager.ProjectList);

            // The open pair again changes nothing.
            NavProjectObject project = Manager.ActiveProject;
            Manager.LoadProjectFromDB(projectName, projectId, railPoint);
            Assert.Same(project, Manager.ActiveProject);
        }

        [Fact]
        public void ModifyFromTheToolBarMovesTheProjectAndRewritesItsEntry()
        {
            Start();
            ProjectInfo info = NewProject();
            Manager.ToggleExplorer();
            string moved = Path.Combine(Manager.WorkSpace, "moved");
            Answer(form =>
            {
                // The name cannot change in the modify dialog; the location and description can.
                Assert.True(Find<TextBox>(form, "ProjectName").ReadOnly);
                Find<TextBox>(form, "Location").Text = moved;
                Find<TextBox>(form, "Description").Text = "new";
                Click(form, "OK");
            });
            ClickToolBar("修改");

            // The project file moves to the new location and the old one is gone. Section P_R of
            // milavanProject.ini gets the new PATH and Description.
            Assert.True(File.Exists(Path.Combine(moved, "P_R.eebproj")));
            Assert.False(File.Exists(info.GetFileName()));
            Assert.Equal(moved, ProjectIni.ReadValue("P_R", "PATH"));
            Assert.Equal("new", ProjectIni.ReadValue("P_R", "Description"));
            Assert.Equal(moved, Manager.ActiveProject.Location);
            Assert.Equal("new", Manager.ActiveProject.Description);
            Assert.Equal("R", Manager.ActiveRailPoint.RailPointName);
        }

        [Fact]
        public void CloseAndRemoveProject()
        {
            Start();
            ProjectInfo info = NewProject();
            Manager.ToggleExplorer();
            Manager.CloseProject();
            Assert.Null(Manager.ActiveProject);
            Assert.Null(Manager.ActiveRailPoint);

            // RemoveProject deletes the rail point folder and the project file and drops the list
            // entry; after Restart the entry is still gone, so the INI file was rewritten too.
            Assert.True(Manager.RemoveProject(Manager.ProjectList.Single()));
            Assert.False(Directory.Exists(Path.Combine(info.Location, "R")));
            Assert.False(File.Exists(info.GetFileName()));
            Assert.Empty(Manager.ProjectList);
            Restart();
            Assert.Empty(Manager.ProjectList);
            // A project whose rail point folder is gone is not removed.
            Assert.False(Manager.RemoveProject(info));
        }

        [Fact]
        public void TheProjectListAndTheWorkspaceLiveInIniFiles()
        {
            string root = Start();
            NewProject("A");
            NewProject("B");
            // ExistProject matches name, rail point and location together. A wrong rail point or a
            // missing folder gives false, and an empty location throws ArgumentNullException.
            Assert.True(Manager.ExistProject("A", "R", Path.Combine(Manager.WorkSpace, "A")));
            Assert.False(Manager.ExistProject("A", "X", Path.Combine(Manager.WorkSpace, "A")));
            Assert.False(Manager.ExistProject("A", "R", Path.Combine(root, "missing")));
            Assert.Throws<ArgumentNullException>(() => Manager.ExistProject("A", "R", ""));

            // UpdateProjectList rewrites the list with only B; after Restart the list holds the
            // single section B_R, pointing at <workspace>/B.
            Manager.UpdateProjectList(Manager.ProjectList.Where(p => p.ProjectName == "B").ToList());
            Restart();
            Assert.Equal(new[] { "B_R" }, Manager.ProjectList.Select(p => p.InISection()));
            Assert.Equal(Path.Combine(Manager.WorkSpace, "B"), Manager.ProjectList[0].Location);

            string other = Path.Combine(root, "other");
            // The workspace setting survives Restart, and a workspace with no projects of its own
            // lists none.
            Manager.WorkSpace = other;
            Restart();
            Assert.Equal(other, Manager.WorkSpace);
            Assert.Empty(Manager.ProjectList);
        }

        [Fact]
        public void TheProjectFileKeepsTheWholeTree()
        {
            Start();
            ProjectInfo info = NewProject();
            NavRailPointObject first = Manager.ActiveRailPoint;
            // S is where the 线路 folder and L1 are created, since the reloaded S finds L1 below it.
            Manager.NewRailPoint(new RailPointInfo { RailPointName = "S", RailPointType = RailPointTypes.DaoChaRailPoint, RailPointID = "7", SortId = 2 });
            NavCivilItemObject routes = Manager.GetOrCreateRailPointSubFolder(CivilTypes.线路);
            // The file's milavanCode and SerialNumber, set after it is built, must come back from
            // the project file, as must its SyncId, type and full path.
            NavFileObject route = NavFileObject.CreateNavFileObject(routes, EBDSystem.Instance.OpenRailTwoSeedFile, FileTypes.TwoD, "L1.dgn");
            route.milavanCode = "L1";
            route.SerialNumber = 3;
            Manager.CreateFolder(Manager.ActiveRailPoint, FolderTypes.Other, "图纸");
            // Switching to R and back to S before closing means the file must record S as active
            // and R as inactive.
            Manager.SetActiveRailPoint(first);
            Manager.SetActiveRailPoint(Manager.ActiveProject.GetRailPointByName("S"));
            Manager.CloseProject();

            // Everything below is checked on the tree reloaded from the project file.
            Manager.LoadProject(info.GetFileName());

            NavRailPointObject active = Manager.ActiveRailPoint;
            Assert.Equal("S", active.RailPointName);
            Assert.Equal(RailPointTypes.DaoChaRailPoint, active.RailPointType);
            Assert.Equal("7", active.milavanCode);
            Assert.Equal(2, active.SortId);
            Assert.False(Manager.ActiveProject.GetRailPointByName("R").Active);
            NavFileObject loaded = active.GetNavFileObjectFromMILAVANCode(CivilTypes.线路, "L1");
            Assert.Equal(route.SyncId, loaded.SyncId);
            Assert.Equal(FileTypes.TwoD, loaded.FileType);
            Assert.Equal(3, loaded.SerialNumber);
            Assert.Equal(route.GetFullPath(), loaded.GetFullPath());
            Assert.Equal("图纸", active.GetChildrenByType<NavFolderObject>().Single(f => f.FolderType == FolderTypes.Other).GetName());
            Assert.Equal(11, active.GetChildrenByType<NavFolderObject>().Count);
        }

        [Fact]
        public void ChecksAndSyncIdsNeedAnActiveProject()
        {
            Start();
            // With nothing open, both checks give false and a SyncId lookup gives null.
            Assert.False(Manager.CheckActiveProject(false));
            Assert.False(Manager.CheckActiveRailPoint(false));
            Assert.Null(Manager.GetNavObjectBySyncId<NavRailPointObject>("1"));

            NewProject();
            Assert.True(Manager.CheckActiveProject(false));
            Assert.True(Manager.CheckActiveRailPoint(false));
            NavCivilItemObject routes = Manager.GetOrCreateRailPointSubFolder(CivilTypes.线路);
            // A lookup finds the node by its SyncId text only when the node is of the type asked
            // for; an unknown id or an empty string gives null.
            Assert.Same(routes, Manager.GetNavObjectBySyncId<NavCivilItemObject>(routes.SyncId.ToString()));
            Assert.Null(Manager.GetNavObjectBySyncId<NavFileObject>(routes.SyncId.ToString()));
            Assert.Null(Manager.GetNavObjectBySyncId<NavCivilItemObject>("999"));
            Assert.Null(Manager.GetNavObjectBySyncId<NavCivilItemObject>(""));
        }
    }
}

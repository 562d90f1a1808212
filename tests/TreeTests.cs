/*
 * These xunit tests drive the project tree end to end, starting from a new project in a temp
 * workspace. Each test first calls Workplace's Start and NewProject. It then works through
 * ProjectManager and the active NavRailPointObject. Finally it checks the folders, design files,
 * tree nodes and "ref" records that result on disk. Modal confirmations are answered by timers, so
 * Answer or AnswerYes must be queued before the call that opens the dialog. The Manager and
 * RailPoint properties are read afresh on each use, so they always follow the current singleton
 * and whichever rail point is active at that moment.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Bentley.MstnPlatformNET;
using KSJ.SDK.UI.Explorer;
using milavan.BIMDesign.Core;
using milavan.BIMDesign.Core.EBDEnum;
using milavan.BIMDesign.Model;
using milavan.BIMDesign.UI;
using Xunit;
using static Tests.Workplace;

namespace Tests
{
    public class TreeTests
    {
        /// <summary>
        /// Read on each use rather than cached, so a test never holds the instance that Start
        /// discards when it resets the singleton field.
        /// </summary>
        private static ProjectManager Manager
        {
            get { return ProjectManager.Instance; }
        }

        private static NavRailPointObject RailPoint
        {
            get { return Manager.ActiveRailPoint; }
        }

        private static string PathOf(CivilTypes civilType, string fileName)
        {
            return Path.Combine(RailPoint.GetFullPath(), civilType.ToString(), fileName);
        }

        private static void Add(CivilTypes civilType, params milavanModelBase[] models)
        {
            foreach (milavanModelBase model in models)
            {
                model.Created = true;
            }
            RailPoint.AddCivilItemSubObject(civilType, models.ToList());
        }

        [Fact]
        public void RailPointsNewActiveAndDeleted()
        {
            Start();
            NewProject();
            Manager.ToggleExplorer();
            NavRailPointObject first = RailPoint;
            var updates = new List<NavRailPointObject>();
            // Every rail point the manager reports through this delegate is collected, so the
            // count of calls can be asserted.
            Manager.mAnnotationUpdate = updates.Add;

            Manager.NewRailPoint(new RailPointInfo { RailPointName = "S", RailPointType = RailPointTypes.YardPoint });
            NavRailPointObject second = RailPoint;
            // NewRailPoint both activates the new point and reports it exactly once; the old
            // point's icon drops to the project icon.
            Assert.Equal(new[] { second }, updates);
            Assert.Equal("CSD_ProjectItem", first.GetIconName());
            Assert.Equal("CSD_ActiveItem", second.GetIconName());
            Assert.False(first.Active);
            Manager.SetActiveRailPoint(second);
            // Activating the point that is already active reports nothing, so the list still holds
            // one entry.
            Assert.Single(updates);
            Assert.True(Manager.ExistRailPoint("S"));
            Assert.False(Manager.ExistRailPoint("X"));
            Assert.Same(second, Manager.ActiveProject.GetRailPointByName("S"));
            Assert.Equal(2, Manager.ActiveProject.GetRailPointSet().Count);

            // Queued before the delete because the confirmation is modal and blocks. Answering No
            // makes DeleteRailPoint return false and leaves the folder on disk.
            Answer(dialog => dialog.DialogResult = DialogResult.No);
            Assert.False(Manager.DeleteRailPoint(second));
            Assert.True(Directory.Exists(second.GetFullPath()));
            AnswerYes();
            // The path is taken before the delete so the directory can still be checked after the
            // object is gone from the set.
            string path = second.GetFullPath();
            Assert.True(Manager.DeleteRailPoint(second));
            Assert.False(Directory.Exists(path));
            Assert.Equal(new[] { first }, Manager.ActiveProject.GetRailPointSet());
            Assert.Single(Manager.ActiveProject.TreeNode.Nodes);
        }

        [Fact]
        public void DisciplineFoldersAreNamedAndOrderedByCivilTypes()
        {
            Start();
            NewProject();
            Manager.ToggleExplorer();
            NavCivilItemObject turnouts = Manager.GetOrCreateRailPointSubFolder(CivilTypes.道岔);
            // A second request returns the same folder object instead of creating another.
            Assert.Same(turnouts, Manager.GetOrCreateRailPointSubFolder(CivilTypes.道岔));

            // Only 道岔 was requested above, yet all eleven folders exist both as nodes and as
            // directories, and 道岔 comes last.
            var names = new[] { "线路", "路基", "桥梁", "隧道", "轨道", "接触网", "设备设施", "站后场", "信号", "附属设施", "道岔" };
            Assert.Equal(names, RailPoint.TreeNode.Nodes.Cast<TreeNode>().Select(n => n.Text));
            Assert.All(names, name => Assert.True(Directory.Exists(Path.Combine(RailPoint.GetFullPath(), name))));
        }

        [Fact]
        public void DesignFilesForModelsComeFromTheSeedWithTheirReferences()
        {
            Start();
            NewProject();
            Add(CivilTypes.线路, new milavanModelBase { Name = "L1", milavanCode = "L1" }, new milavanModelBase { Name = "L2", milavanCode = "L2" });
            RailPoint.AddCivilItemSubObject(CivilTypes.线路, new List<milavanModelBase> { new milavanModelBase { Name = "L3", milavanCode = "L3" } });
            Add(CivilTypes.路基, new SubgradeModel { Name = "S1", RouteCode = "L1" });

            // L3 went in without Created set, so only the two models that went through Add got
            // route files.
            Assert.Equal(new[] { "L1", "L2" }, RailPoint.GetNavFileObjectFromCivilType(CivilTypes.线路).Select(f => f.milavanCode));
            // A route file is a copy of the seed: its whole text equals the seed's.
            Assert.Equal(File.ReadAllText(EBDSystem.Instance.OpenRailTwoSeedFile), File.ReadAllText(PathOf(CivilTypes.线路, "L2.dgn")));
            // S1 has RouteCode "L1", so its file carries one attachment: L1.dgn's Default model
            // into S1's Default model.
            Assert.Equal(new[] { "Default<L1.dgn>Default" }, References(PathOf(CivilTypes.路基, "S1.dgn")));
            // The file made last is left open as the active design file.
            Assert.Equal(PathOf(CivilTypes.路基, "S1.dgn"), Session.Instance.GetActiveDgnFile().GetFileName());
            Assert.Equal("S1", RailPoint.GetNavFileObjectFromFileName(CivilTypes.路基, PathOf(CivilTypes.路基, "S1.dgn")).Name);

            // Without an active rail point the failure ends in a message and nothing is made.
            NavRailPointObject railPoint = RailPoint;
            Manager.CloseProject();
            railPoint.AddCivilItemSubObject(CivilTypes.桥梁, new List<milavanModelBase> { new BridgeModel { Name = "Q1", Created = true } });
            // Built from the held railPoint rather than PathOf, because PathOf reads the manager's
            // active rail point, which CloseProject has just cleared.
            Assert.False(File.Exists(Path.Combine(railPoint.GetFullPath(), "桥梁", "Q1.dgn")));
        }

        [Fact]
        public void EachDisciplineAttachesItsReferences()
        {
            Start();
            NewProject();
            Add(CivilTypes.线路, new milavanModelBase { Name = "L1", milavanCode = "L1" }, new milavanModelBase { Name = "L2", milavanCode = "L2" });
            Add(CivilTypes.道岔, new DaoChaModel { Name = "T1", RailPointCode = "RP9" });
            Add(CivilTypes.隧道, new TunnelModel { Name = "U1", milavanCode = "U1", RouteCode = "L1" });
            Add(CivilTypes.接触网,
                new OverheadContactLineModel { Name = "C1", OCLType = "区间", RouteCode = "L1_L2" },
                new OverheadContactLineModel { Name = "C2", OCLType = "站场", RouteCode = "L2" },
                new PreconfigurationModel { Name = "P1", AnchorSectionCode = "A3" });
            Add(CivilTypes.附属设施, new TunnelModel { Name = "U1", milavanCode = "U1", RouteCode = "L2" }, new CommunicationModel { Name = "M1", RouteCode = "L1_L2" });
            Add(CivilTypes.信号, new SignalModel { Name = "G1" });
            Add(CivilTypes.站后场, new milavanModelBase { Name = "X" }, new ElectricSystemModel { Name = "E1", RouteCode = "L2" });
            Add(CivilTypes.外部配套, new SubStationStdModel { Name = "B0", milavanCode = "STD", SubstationType = "T", VoltageLevel = "110", SupplyMode = "A" });

            // For this discipline the file's code is taken from RailPointCode, not from
            // milavanCode.
            Assert.Equal("RP9", RailPoint.GetNavFileObjectFromCivilType(CivilTypes.道岔).Single().milavanCode);
            // T1 names no route, yet it attaches every route file, L1 and L2.
            Assert.Equal(new[] { "Default<L1.dgn>Default", "Default<L2.dgn>Default" }, References(PathOf(CivilTypes.道岔, "T1.dgn")));
            // RouteCode "L1_L2" is read as two routes, so C1 attaches L1.dgn and L2.dgn.
            Assert.Equal(new[] { "Default<L1.dgn>Default", "Default<L2.dgn>Default" }, References(PathOf(CivilTypes.接触网, "C1.dgn")));
            // The 站场 kind attaches its route and also the T1 file from the other folder.
            Assert.Equal(new[] { "Default<L2.dgn>Default", "Default<T1.dgn>Default" }, References(PathOf(CivilTypes.接触网, "C2.dgn")));
            // The file name joins Name and AnchorSectionCode with a dash (P1 + A3 gives
            // P1-A3.dgn), and this kind attaches nothing.
            Assert.Empty(References(PathOf(CivilTypes.接触网, "P1-A3.dgn")));
            // In 附属设施 a TunnelModel gets the "-通信" suffix. It attaches its own route L2 and the 隧道
            // folder's U1.dgn twice: once per model, Default to Default and Default-3D to
            // Default-3D.
            Assert.Equal(new[] { "Default<L2.dgn>Default", "Default<U1.dgn>Default", "Default-3D<U1.dgn>Default-3D" },
                References(PathOf(CivilTypes.附属设施, "U1-通信.dgn")));
            Assert.Equal(new[] { "Default<L1.dgn>Default", "Default<L2.dgn>Default" }, References(PathOf(CivilTypes.附属设施, "M1.dgn")));
            // Here the attachments go the other way: the Default model of U1 and T1 goes into G1's
            // Default-3D model.
            Assert.Equal(new[] { "Default<U1.dgn>Default-3D", "Default<T1.dgn>Default-3D" }, References(PathOf(CivilTypes.信号, "G1.dgn")));
            Assert.Equal(new[] { "Default<U1.dgn>Default-3D", "Default<T1.dgn>Default-3D", "Default<L2.dgn>Default" },
                References(PathOf(CivilTypes.站后场, "E1.dgn")));
            // The standard-substation file name is Name-SubstationType-VoltageLevel-SupplyMode, so
            // B0, T, 110 and A give B0-T-110-A.dgn.
            Assert.Equal("STD", RailPoint.GetNavFileObjectFromFileName(CivilTypes.外部配套, PathOf(CivilTypes.外部配套, "B0-T-110-A.dgn")).milavanCode);
        }

        [Fact]
        public void ATurnoutRailPointAttachesItsTurnoutsAndTheirReferences()
        {
            Start();
            // The rail point type is the only setup difference from the previous test, and it
            // changes which files a model attaches.
            NewProject(railPointType: RailPointTypes.DaoChaRailPoint);
            Add(CivilTypes.线路, new milavanModelBase { Name = "L1", milavanCode = "L1" });
            Add(CivilTypes.道岔, new DaoChaModel { Name = "T1", RailPointCode = "RP9" });
            Add(CivilTypes.桥梁, new BridgeModel { Name = "Q1", RouteCode = "L1" });
            Add(CivilTypes.站后场, new ElectricSystemModel { Name = "E1", RouteCode = "L1" });

            Assert.Equal(new[] { "Default<T1.dgn>Default", "Default<L1.dgn>Default" }, References(PathOf(CivilTypes.桥梁, "Q1.dgn")));
            // E1 first attaches the bridge and turnout Default models into Default-3D, then L1 and
            // T1 Default to Default.
            Assert.Equal(new[] { "Default<Q1.dgn>Default-3D", "Default<T1.dgn>Default-3D", "Default<L1.dgn>Default", "Default<T1.dgn>Default" },
                References(PathOf(CivilTypes.站后场, "E1.dgn")));

            // With no turnout file on disk each model still gets its file.
            File.Delete(PathOf(CivilTypes.道岔, "T1.dgn"));
            Add(CivilTypes.桥梁, new BridgeModel { Name = "Q2" }, new BridgeModel { Name = "Q3" });
            // Q3 names no route, and the turnout file was deleted, so it gets a file with no
            // attachments instead of failing.
            Assert.Empty(References(PathOf(CivilTypes.桥梁, "Q3.dgn")));
            Add(CivilTypes.道岔, new milavanModelBase { Name = "T2", milavanCode = "T2" }, new DaoChaModel { Name = "T3", RailPointCode = "RP9" });
            // Skip(1) passes over T1. The plain model keeps its own code T2, and the DaoChaModel
            // T3 takes RP9 from RailPointCode.
            Assert.Equal(new[] { "T2", "RP9" }, RailPoint.GetNavFileObjectFromCivilType(CivilTypes.道岔).Skip(1).Select(f => f.milavanCode));
        }

        [Fact]
        public void AStandardSubstationsRowsAreCopiedToTheSubstation()
        {
            Start();
            NewProject();
            // A random 8-hex-digit suffix keeps these codes from matching any rows except the ones
            // written below. The substation's own code is the standard code plus "-1".
            string std = "STD" + Guid.NewGuid().ToString("N").Substring(0, 8), code = std + "-1";
            new SSSEquipmentModel { SubstationCode = std }.Substation_Equipment.Add();
            new SSSEquipmentModel { SubstationCode = std }.Substation_Equipment.Add();
            new SSSFrameModel { SubstationCode = std }.Substation_Frame.Add();
            new SSSSiteModel { SubstationCode = code }.Substation_Site.Add();
            int oldSite = new SSSSiteModel().GetSSSSiteModel(code).Single().FenceId;
            Add(CivilTypes.外部配套, new SubStationStdModel { Name = "B0", milavanCode = std, SubstationType = "T", VoltageLevel = "110", SupplyMode = "A" });

            var substation = new SubStationModel { Name = "B1", SubstationCode = code, SubstationCodeRefered = std, SubstationType = "T", VoltageLevel = "110", SupplyMode = "A" };
            Add(CivilTypes.设备设施, substation);
            AnswerYes();
            // The same model is added a second time, with a Yes queued for the dialog this opens.
            // The assertions below describe the rows after both adds.
            Add(CivilTypes.设备设施, substation);

            // The substation file attaches the standard file's Default-3D model into its own
            // Default-3D model. Both file names follow the four-part pattern.
            Assert.Equal(new[] { "Default-3D<B0-T-110-A.dgn>Default-3D" }, References(PathOf(CivilTypes.设备设施, "B1-T-110-A.dgn")));
            // Two equipment rows are now under the substation code, and the standard code still
            // has its two, so the rows were copied, not moved.
            Assert.Equal(2, new SSSEquipmentModel().GetSSSEquipmentModel(code).Count);
            Assert.Equal(2, new SSSEquipmentModel().GetSSSEquipmentModel(std).Count);
            Assert.Single(new SSSFrameModel().GetSSSFrameModel(code));
            // The site row that existed for the substation code is gone after the adds.
            Assert.Empty(new SSSSiteModel().GetSSSSiteModel(code));
            Assert.DoesNotContain(oldSite, new SSSSiteModel().GetSSSSiteModel(std).Select(s => s.FenceId));
        }

        [Fact]
        public void CreateModelOpensEachFileAndSendsItsModellingKeyIns()
        {
            Start();
            NewProject();
            var error = new StringWriter();
            TextWriter console = Console.Error;
            // The modelling key-ins are checked as text written to standard error, so it is
            // captured here.
            Console.SetError(error);
            try
            {
                Add(CivilTypes.线路, new milavanModelBase { Name = "L1", milavanCode = "L1" });
                var models = new List<milavanModelBase> { new TunnelModel { Name = "U1", RouteCode = "L1", Created = true } };
                // The third argument is true only in this test, and only these calls are expected
                // to produce key-ins.
                RailPoint.AddCivilItemSubObject(CivilTypes.隧道, models, true);
                RailPoint.AddCivilItemSubObject(CivilTypes.接触网, new List<milavanModelBase>
                {
                    new PreconfigurationModel { Name = "P1", AnchorSectionCode = "A3", Created = true },
                    new OverheadContactLineModel { Name = "C2", OCLType = "站场", RouteCode = "L1", Created = true },
                    new OverheadContactLineModel { Name = "C1", OCLType = "区间", RouteCode = "L1", Created = true }
                }, true);
                models.Insert(0, new CommunicationModel { Name = "M1", RouteCode = "L1", Created = true });
                RailPoint.AddCivilItemSubObject(CivilTypes.附属设施, models, true);
            }
            finally
            {
                // Restored in finally, so a failure inside the block does not leave Console.Error
                // redirected for later tests.
                Console.SetError(console);
            }
            Assert.Contains("EBDPSCmd ImportTunnelModel", error.ToString());
            Assert.Contains("EBDCommunicationCmd PlaceTEGEquipment", error.ToString());
            Assert.Contains("EBDCommunicationCmd PlaceCCBStation", error.ToString());
            Assert.Contains("EBDOCLCmd CreateOCLSectionCatenary", error.ToString());
            Assert.Contains("EBDOCLCmd CreateOCLStationCatenary", error.ToString());
            Assert.Contains("EBDOCLCmd CreateOCLPreconfiguration", error.ToString());
            // L1 went through Add without the flag, so no route import key-in is expected.
            Assert.DoesNotContain("ImportRouteModel", error.ToString());
            Assert.Equal(PathOf(CivilTypes.附属设施, "U1-通信.dgn"), Session.Instance.GetActiveDgnFile().GetFileName());
        }

        [Fact]
        public void APackageFileAttachesTheChosenDisciplines()
        {
            Start();
            NewProject();
            Add(CivilTypes.线路, new milavanModelBase { Name = "L1", milavanCode = "L1" });
            Add(CivilTypes.路基, new SubgradeModel { Name = "S1", RouteCode = "L1" });
            Add(CivilTypes.桥梁, new BridgeModel { Name = "Q1", RouteCode = "L1" });

            // Disciplines are combined as bit flags. The 3D package lands in the 文档 folder as
            // 三维.dgn and attaches L1 and S1.
            NavFileObject package = RailPoint.AddCivilPackageObject(FileTypes.ThreeD, CivilTypes.线路 | CivilTypes.路基);
            Assert.Equal(Path.Combine(RailPoint.GetFullPath(), "文档", "三维.dgn"), package.GetFullPath());
            Assert.Equal(new[] { "Default<L1.dgn>Default", "Default-3D<S1.dgn>Default-3D" }, References(package.GetFullPath()));
            NavFileObject twoD = RailPoint.AddCivilPackageObject(FileTypes.TwoD, CivilTypes.桥梁);
            // The 2D package attaches Q1's Default model into its own Default-3D model, unlike the
            // 3D package's L1 attachment.
            Assert.Equal(new[] { "Default<Q1.dgn>Default-3D" }, References(twoD.GetFullPath()));
            // Both packages share one parent, so the package folder is found again rather than
            // made twice.
            Assert.Same(package.Parent, twoD.Parent);
        }

        [Fact]
        public void FoldersAreCreatedFoundAndDeleted()
        {
            Start();
            NewProject();
            Manager.ToggleExplorer();
            Assert.True(Manager.CreateFolder(RailPoint, FolderTypes.Other, "图纸"));
            var drawings = RailPoint.GetChildrenByType<NavFolderObject>().Single(f => f.FolderName == "图纸");
            Manager.CreateFolder(drawings, FolderTypes.Other, "子");
            Assert.True(Manager.ExistFolder(RailPoint, "图纸"));
            Assert.True(Manager.ExistFolder(drawings, "子"));
            Assert.False(Manager.ExistFolder(RailPoint, "无"));
            NavFolderObject package = Manager.GetOrCreatePackageFolder();
            Assert.Same(package, Manager.GetOrCreatePackageFolder());
            Assert.True(Directory.Exists(package.GetFullPath()));
            var all = new List<NavFolderObject>();
            // Filled through the ref list. Starting from drawings, it returns only what lies below
            // it, so the result is just "子".
            RailPoint.GetAllFolder(drawings, ref all);
            Assert.Equal(new[] { "子" }, all.Select(f => f.GetName()));

            Answer(dialog => dialog.DialogResult = DialogResult.No);
            // With No, the folder survives and DeleteFolder reports false.
            Assert.False(Manager.DeleteFolder(drawings));
            // A file that cannot be deleted (immutable, as root) keeps the folder and its node.
            string locked = DesignFile(Path.Combine(drawings.GetFullPath(), "a.dgn"));
            var chattr = new ProcessStartInfo("chattr", "+i \"" + locked + "\"") { UseShellExecute = false };
            Process.Start(chattr).WaitForExit();
            // The nested Answer is queued only once the Yes is given, so it closes the next
            // dialog, the one that follows the failed delete.
            Answer(dialog => { dialog.DialogResult = DialogResult.Yes; Answer(error => error.Close()); });
            bool deleted = Manager.DeleteFolder(drawings);
            chattr.Arguments = chattr.Arguments.Replace("+i", "-i");
            Process.Start(chattr).WaitForExit();
            Assert.False(deleted);
            Assert.True(File.Exists(locked));
            Assert.Contains(drawings, RailPoint.GetChildrenByType<NavFolderObject>());
            AnswerYes();
            Assert.True(Manager.DeleteFolder(drawings));
            Assert.False(Directory.Exists(drawings.GetFullPath()));
            Assert.DoesNotContain(drawings, RailPoint.GetChildrenByType<NavFolderObject>());
            // Deletes by path alone; no confirmation is queued.
            ProjectManager.DeleteDir(package.GetFullPath());
            Assert.False(Directory.Exists(package.GetFullPath()));
        }

        [Fact]
        public void FilesAreCopiedInAndFound()
        {
            string root = Start();
            NewProject();
            NavProjectObject project = Manager.ActiveProject;
            string seed = EBDSystem.Instance.OpenRailTwoSeedFile;
            // The seed is copied into the project's Location under its own file name. A source
            // that does not exist makes AddFile return false.
            Assert.True(project.AddFile(seed, FileTypes.TwoD));
            Assert.False(project.AddFile(Path.Combine(root, "missing.dgn"), FileTypes.TwoD));
            string inProject = Path.Combine(project.Location, "OpenRailSeed2d.dgn");
            Assert.True(File.Exists(inProject));
            Assert.True(project.FileExist("OpenRailSeed2d.dgn"));
            Assert.Equal(new[] { inProject }, project.GetProjectRoadFileSet().Select(f => f.GetFullPath()));

            NavCivilItemObject routes = Manager.GetOrCreateRailPointSubFolder(CivilTypes.线路);
            string source = DesignFile(Path.Combine(root, "L1.dgn"), "element\tA\t1");
            NavFileObject route = NavFileObject.CreateNavFileObject(routes, source, FileTypes.TwoD);
            route.milavanCode = "L1";
            Assert.Equal(File.ReadAllText(source), File.ReadAllText(route.GetFullPath()));
            // A missing source gives null and adds no node.
            Assert.Null(NavFileObject.CreateNavFileObject(routes, Path.Combine(root, "missing.dgn"), FileTypes.TwoD));
            Answer(dialog => dialog.DialogResult = DialogResult.No);
            Assert.Null(NavFileObject.CreateNavFileObject(routes, seed, FileTypes.TwoD, "L1.dgn"));
            Assert.Equal(File.ReadAllText(source), File.ReadAllText(route.GetFullPath()));
            AnswerYes();
            Assert.Same(route, NavFileObject.CreateNavFileObject(routes, seed, FileTypes.TwoD, "L1.dgn"));
            Assert.Equal(File.ReadAllText(seed), File.ReadAllText(route.GetFullPath()));

            string path = route.GetFullPath();
            Assert.Same(route, Manager.GetNavFileByFileName(path));
            Assert.Equal(inProject, Manager.GetNavFileByFileName(inProject).GetFullPath());
            // The original outside the project is not a tree file, so the lookup by path gives
            // null.
            Assert.Null(Manager.GetNavFileByFileName(source));
            Assert.Same(route, RailPoint.GetNavFileByFileName(path));
            Assert.True(Manager.ProjectIncludeDgn(project, inProject));
            Assert.False(Manager.ProjectIncludeDgn(project, source));
            Assert.True(RailPoint.FileExist(CivilTypes.线路, path));
            Assert.False(RailPoint.FileExist(CivilTypes.路基, path));
            Assert.Same(route, RailPoint.GetNavFileObjectFromMILAVANCode(CivilTypes.线路, "L1"));
            // Opening the path makes it the active design file, and the lookup below then resolves
            // that file to route.
            Session.Instance.NewDesignFile(path);
            Assert.Same(route, RailPoint.GetNavFileObjectFromActiveDgnFile(CivilTypes.线路));
        }

        [Fact]
        public void TreeMenusImportCopyRenameAndDeleteFiles()
        {
            string root = Start();
            NewProject();
            Manager.ToggleExplorer();
            NavCivilItemObject models = Manager.GetOrCreateRailPointSubFolder(CivilTypes.ModelFolder);
            // The 线路 folder offers no menu actions, while ModelFolder offers exactly one: the
            // import used below.
            Assert.Empty(Manager.GetOrCreateRailPointSubFolder(CivilTypes.线路).GetActionList());
            // The file choice is queued before the import action opens the open-file dialog.
            AnswerFile(DesignFile(Path.Combine(root, "m.dgn")));
            models.GetActionList().Single().Execute();
            NavFileObject model = models.GetChildrenByType<NavFileObject>().Single();
            Assert.True(File.Exists(Path.Combine(models.GetFullPath(), "m.dgn")));

            IList<KSJNavAction> actions = model.GetActionList();
            Assert.Equal(new[] { "复制", "重命名", "删除" }, actions.Select(a => a.Name));
            actions[0].Execute();
            actions[0].Execute();
            // Each copy of the same file gets the next free "(n)" suffix, so two copies of m.dgn
            // give m(1).dgn and m(2).dgn.
            Assert.Equal(new[] { "m.dgn", "m(1).dgn", "m(2).dgn" }, models.GetChildrenByType<NavFileObject>().Select(f => f.FileName));
            Assert.Equal(2, models.GetChildrenByType<NavFileObject>()[2].SerialNumber);

            // The rename dialog has exactly one TextBox. Setting it and clicking OK renames the
            // file on disk, the object and its tree node.
            Answer(dialog =>
            {
                All(dialog).OfType<TextBox>().Single().Text = "n.dgn";
                Click(dialog, "OK");
            });
            actions[1].Execute();
            Assert.Equal("n.dgn", model.FileName);
            Assert.True(File.Exists(Path.Combine(models.GetFullPath(), "n.dgn")));
            Assert.Equal("n.dgn", model.TreeNode.Text);

            AnswerYes();
            // Deleting with Yes removes n.dgn and its node, leaving the two copies.
            actions[2].Execute();
            Assert.False(File.Exists(Path.Combine(models.GetFullPath(), "n.dgn")));
            Assert.Equal(2, models.GetChildrenByType<NavFileObject>().Count);
        }

        [Fact]
        public void DoubleClickOpensADesignFileAndOneFileOfAKindIsActive()
        {
            Start();
            NewProject();
            Manager.ToggleExplorer();
            Add(CivilTypes.线路, new milavanModelBase { Name = "L1", milavanCode = "L1" }, new milavanModelBase { Name = "L2", milavanCode = "L2" });
            List<NavFileObject> routes = RailPoint.GetNavFileObjectFromCivilType(CivilTypes.线路);

            // Double-clicking the second route opens its file as the active design file.
            routes[1].OnDbClicked();
            Assert.Equal(routes[1].GetFullPath(), Session.Instance.GetActiveDgnFile().GetFileName());
            Manager.ActiveNavFileObject(routes[0]);
            Manager.ActiveNavFileObject(routes[1]);
            // Activating routes[1] clears routes[0], so at most one file of the kind stays active.
            Assert.Equal(new[] { false, true }, routes.Select(f => f.Active));
        }
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Bentley.MstnPlatformNET;
using Example;
using KSJ.SDK.PlatformNET.Extension;
using milavan.BIMDesign.Core;
using milavan.BIMDesign.Core.EBDEnum;
using milavan.BIMDesign.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Each test starts as a new run of the program on a new workspace: the host has loaded the
    /// add-in (once, with the host's own loader) and the project manager is made anew.
    /// </summary>
    public static class Workplace
    {
        private static AddIn sAddIn;
        private static Timer sWatchdog;

        public static string Root { get; private set; }

        public static string Start()
        {
            Root = Path.Combine(Path.GetTempPath(), "bimdesign-" + Guid.NewGuid().ToString("N"));
            EBDSystem.Instance.AppDataPath = Path.Combine(Root, "AppData");
            string ini = Path.Combine(EBDSystem.Instance.AppDataPath, "milavanBIMDesign.ini");
            Directory.CreateDirectory(EBDSystem.Instance.AppDataPath);
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "milavanBIMDesign.ini"), ini);
            new KSJIniFile(ini).WriteValue("系统配置", "工作空间", Path.Combine(Root, "workspace"));
            Restart();
            // A dialog that no test answers is closed, so a broken job fails instead of waiting.
            sWatchdog?.Dispose();
            sWatchdog = new Timer { Interval = 5000 };
            sWatchdog.Tick += (s, e) => Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList().ForEach(f => f.Close());
            sWatchdog.Start();
            return Root;
        }

        /// <summary>
        /// The program starts again on the same workspace.
        /// </summary>
        public static void Restart()
        {
            if (sAddIn == null)
            {
                sAddIn = Host.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "milavan.BIMDesign.UI.dll"));
            }
            FieldInfo instance = typeof(ProjectManager).GetField("sInstance", BindingFlags.NonPublic | BindingFlags.Static);
            ((ProjectManager)instance.GetValue(null))?.MainForm?.CloseForm();
            instance.SetValue(null, null);
        }

        public static ProjectInfo NewProject(string projectName = "P", string railPointName = "R", RailPointTypes railPointType = RailPointTypes.None)
        {
            var info = new ProjectInfo { ProjectName = projectName, Location = Path.Combine(ProjectManager.Instance.WorkSpace, projectName) };
            info.RPInfo.RailPointName = railPointName;
            info.RPInfo.RailPointType = railPointType;
            Assert.True(ProjectManager.Instance.NewProject(info));
            return info;
        }

        /// <summary>
        /// A design file of the host stand-in: its records, one a line.
        /// </summary>
        public static string DesignFile(string fileName, params string[] records)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(fileName));
            File.WriteAllLines(fileName, new[] { "model\tDefault", "model\tDefault-3D" }.Concat(records));
            return fileName;
        }

        /// <summary>
        /// The reference attachments recorded in a design file: "model&lt;file&gt;model".
        /// </summary>
        public static List<string> References(string fileName)
        {
            return File.ReadAllLines(fileName).Select(line => line.Split('\t')).Where(r => r[0] == "ref")
                .Select(r => r[1] + "<" + Path.GetFileName(r[2]) + ">" + r[3]).ToList();
        }

        /// <summary>
        /// Answers the next modal dialog that opens on this thread.
        /// </summary>
        public static void Answer(Action<Form> answer)
        {
            List<Form> before = Application.OpenForms.Cast<Form>().ToList();
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal && f.Visible && !before.Contains(f));
                if (dialog != null)
                {
                    timer.Dispose();
                    answer(dialog);
                }
            };
            timer.Start();
        }

        public static void AnswerYes()
        {
            Answer(dialog => dialog.DialogResult = DialogResult.Yes);
        }

        public static IEnumerable<Control> All(Control parent)
        {
            return parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));
        }

        public static T Find<T>(Control parent, string name) where T : Control
        {
            return All(parent).OfType<T>().First(c => c.Name == name || c.Text == name);
        }

        public static void Click(Control parent, string text)
        {
            Find<Button>(parent, text).PerformClick();
        }

        public static void ClickToolBar(string text)
        {
            All(ProjectManager.Instance.MainForm).OfType<ToolStrip>().First().Items.Cast<ToolStripItem>().First(i => i.Text == text).PerformClick();
        }

        /// <summary>
        /// Picks a file in the open-file dialog.
        /// </summary>
        public static void AnswerFile(string fileName)
        {
            Answer(dialog =>
            {
                All(dialog).OfType<ComboBox>().First(c => c.GetType() == typeof(ComboBox) && c.Text == string.Empty).Text = fileName;
                Click(dialog, "Open");
            });
        }
    }
}

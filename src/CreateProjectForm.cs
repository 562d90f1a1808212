/*
 * Builds a dialog that either creates a project with one rail point or edits a given project. The
 * constructor lays out label and control pairs, fills the type list with every RailPointTypes
 * value, and in edit mode copies the project's fields in and locks the identifying ones. OnOk
 * builds a fresh ProjectInfo from the fields and passes it to ProjectManager. A new project goes
 * to NewProject; an edit goes through close, ModifyProject and reload. The dialog closes with OK
 * only when the manager reports success.
 */
namespace milavan.BIMDesign.UI
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Windows.Forms;
    using KSJ.SDK.PlatformNET.Enum;
    using milavan.BIMDesign.Core.EBDEnum;

    /// <summary>
    /// 新建项目；给定项目信息时修改该项目（名称与工点不可改）
    /// </summary>
    public class CreateProjectForm : Form
    {
        /// <summary>
        /// Null selects create mode. It is set once in the constructor and read again in OnOk.
        /// </summary>
        private readonly ProjectInfo mEditInfo;
        private readonly TextBox mProjectName = new TextBox { Name = "ProjectName" };
        private readonly TextBox mRailPointName = new TextBox { Name = "RailPointName" };
        private readonly ComboBox mRailPointType = new ComboBox { Name = "RailPointType", DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly TextBox mLocation = new TextBox { Name = "Location" };
        private readonly TextBox mDescription = new TextBox { Name = "Description" };
        private readonly CheckBox mCreateOnWeb = new CheckBox { Name = "CreateOnWeb", Text = "同时在数据库中创建", AutoSize = true };

        public CreateProjectForm(ProjectInfo projectInfo = null)
        {
            mEditInfo = projectInfo;
            Text = projectInfo == null ? "新建项目" : "修改项目";
            Width = 420;
            Height = 260;
            var layout = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2 };
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            AddRow(layout, "项目名称", mProjectName);
            AddRow(layout, "工点名称", mRailPointName);
            AddRow(layout, "工点类型", mRailPointType);
            AddRow(layout, "位置", mLocation);
            AddRow(layout, "项目描述", mDescription);
            AddRow(layout, string.Empty, mCreateOnWeb);
            var ok = new Button { Name = "OK", Text = "确定" };
            ok.Click += OnOk;
            AddRow(layout, string.Empty, ok);
            AcceptButton = ok;
            Controls.Add(layout);

            mRailPointType.FormattingEnabled = true;
            // Items stay boxed RailPointTypes values and only their shown text is replaced by the
            // Description, so OnOk can cast SelectedItem straight back.
            mRailPointType.Format += (s, e) => e.Value = KSJEnum.GetDescrption((RailPointTypes)e.ListItem);
            mRailPointType.Items.AddRange(Enum.GetValues(typeof(RailPointTypes)).Cast<object>().ToArray());
            if (projectInfo == null)
            {
                mRailPointType.SelectedIndex = 0;
                mLocation.Text = ProjectManager.Instance.WorkSpace;
                // The location follows the project name. With workspace W and name " A ", it
                // becomes W\A. A location typed by hand is overwritten whenever the name changes.
                mProjectName.TextChanged += (s, e) => mLocation.Text = Path.Combine(ProjectManager.Instance.WorkSpace, mProjectName.Text.Trim());
                return;
            }
            mProjectName.Text = projectInfo.ProjectName;
            mRailPointName.Text = projectInfo.RPInfo.RailPointName;
            // Matches by boxed enum equality, which works because every item is a RailPointTypes
            // value.
            mRailPointType.SelectedItem = projectInfo.RPInfo.RailPointType;
            mLocation.Text = projectInfo.Location;
            mDescription.Text = projectInfo.Description;
            mProjectName.ReadOnly = mRailPointName.ReadOnly = true;
            // With the checkbox disabled, an edit never creates a database record.
            mRailPointType.Enabled = mCreateOnWeb.Enabled = false;
        }

        private static void AddRow(TableLayoutPanel layout, string label, Control control)
        {
            // Anchoring left and right stretches the control across the 100% column.
            control.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            layout.Controls.Add(new Label { Text = label, AutoSize = true, Anchor = AnchorStyles.Left });
            layout.Controls.Add(control);
        }

        private void OnOk(object sender, EventArgs e)
        {
            ProjectManager manager = ProjectManager.Instance;
            var info = new ProjectInfo { ProjectName = mProjectName.Text.Trim(), Location = mLocation.Text.Trim(), Description = mDescription.Text };
            info.RPInfo.RailPointName = mRailPointName.Text.Trim();
            info.RPInfo.RailPointType = (RailPointTypes)mRailPointType.SelectedItem;
            bool done;
            if (mEditInfo == null)
            {
                // The duplicate check runs only when a location is given. An empty location goes
                // on to NewProject, whose false result shows the empty-field message below.
                if (!string.IsNullOrEmpty(info.Location) && manager.ExistProject(info.ProjectName, info.RPInfo.RailPointName, info.Location))
                {
                    MessageBox.Show(string.Format("项目工点【{0}】已存在", info));
                    return;
                }
                done = manager.NewProject(info, mCreateOnWeb.Checked);
            }
            else
            {
                // The listed entry keeps the ids; the project is closed while its folder moves.
                ProjectInfo old = manager.ProjectList.Find(arg => arg.IsEquals(mEditInfo)) ?? mEditInfo;
                // The ids and the whole rail point info come from the listed entry. The rail point
                // name and type read from the locked fields are therefore replaced. If no listed
                // entry matches IsEquals, the project passed in is used instead.
                info.ProjectID = old.ProjectID;
                info.RPInfo = old.RPInfo;
                manager.CloseProject();
                done = manager.ModifyProject(old, info);
                // LoadProject runs on both outcomes: the new file after a successful change,
                // otherwise the old one.
                manager.LoadProject((done ? info : old).GetFileName());
            }
            if (!done)
            {
                // This message is shown for any false result from NewProject or ModifyProject.
                MessageBox.Show("项目名称、工点名称和位置不能为空");
                return;
            }
            // Setting DialogResult closes a dialog shown with ShowDialog and reports OK to the
            // caller.
            DialogResult = DialogResult.OK;
        }
    }
}

/*
 * Shows DataTable rows in a list by their name column and lets the user pick one. OpenProjectForm
 * lists projects and OpenRailPointForm lists one project's rail points. Both read the chosen row
 * through Selected and turn its columns into strings and enums.
 */
namespace milavan.BIMDesign.UI
{
    using System.Data;
    using System.Windows.Forms;
    using milavan.BIMDesign.Core;
    using milavan.BIMDesign.Core.EBDEnum;

    /// <summary>
    /// 从数据库的行中选择一行
    /// </summary>
    public class DBListForm : Form
    {
        private readonly ListBox mList = new ListBox { Dock = DockStyle.Fill, DisplayMember = "name" };

        protected DBListForm(string title, DataTable rows)
        {
            Text = title;
            var ok = new Button { Text = "确定", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            AcceptButton = ok;
            foreach (DataRowView row in rows.DefaultView)
            {
                // Adding DataRowView items lets DisplayMember "name" resolve through the row
                // view's columns.
                mList.Items.Add(row);
            }
            if (mList.Items.Count > 0)
            {
                // Preselecting the first row means OK without a click still returns a row. An
                // empty table leaves Selected null.
                mList.SelectedIndex = 0;
            }
            // A double click closes the dialog with OK, just as the OK button does.
            mList.DoubleClick += (s, e) => DialogResult = DialogResult.OK;
            Controls.Add(mList);
            Controls.Add(ok);
        }

        protected DataRowView Selected
        {
            get { return mList.SelectedItem as DataRowView; }
        }
    }

    public class OpenProjectForm : DBListForm
    {
        public OpenProjectForm() : base("从数据库打开项目", DBHelper.GetProjects())
        {
        }

        public string ProjectCode
        {
            // Gives null when nothing is selected. Otherwise the id becomes text, e.g. 42 becomes
            // "42", the same form DBHelper returns.
            get { return Selected?["id"].ToString(); }
        }

        public string ProjectName
        {
            get { return Selected?["name"] as string; }
        }
    }

    public class OpenRailPointForm : DBListForm
    {
        public OpenRailPointForm(string projectName, string projectId) : base(projectName + " - 选择工点", DBHelper.GetRailPoints(projectId))
        {
        }

        public RailPointInfo SelectedRailPointInfo
        {
            get
            {
                if (Selected == null)
                {
                    return null;
                }
                // The type column must arrive as a 32-bit integer for the unboxing. A stored 2
                // becomes DaoChaRailPoint.
                return new RailPointInfo { RailPointID = Selected["id"].ToString(), RailPointName = (string)Selected["name"], RailPointType = (RailPointTypes)(int)Selected["type"] };
            }
        }
    }
}

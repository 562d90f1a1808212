/*
 * Runs single SQL statements against MySQL, opening a new connection for each call and closing it
 * when the call's using block ends. Connection settings are read from the design ini under
 * AppDataPath. Values are bound by position as @p0, @p1 and so on, so callers write those names in
 * the SQL in the same order as their arguments. SubstationTable uses the Query, Insert and Execute
 * entry points to work with rows that belong to one substation code. DBHelper uses them for
 * projects and rail points and returns new ids as strings.
 */
namespace milavan.BIMDesign.DB
{
    using System.Collections.Generic;
    using System.Data;
    using System.IO;
    using System.Linq;
    using KSJ.SDK.PlatformNET.Extension;
    using milavan.BIMDesign.Core;
    using milavan.BIMDesign.Core.Resource;
    using MySqlConnector;

    /// <summary>
    /// 数据库访问：连接取自设计参数的[数据库]节，SQL 的值都作为参数传入
    /// </summary>
    public static class Database
    {
        /// <summary>
        /// The ini is read again on every call, so an edited file or a changed AppDataPath applies
        /// to the next statement. uint.Parse throws before any connection is tried if the port
        /// entry is not a whole non-negative number.
        /// </summary>
        private static MySqlConnection Open()
        {
            var ini = new KSJIniFile(Path.Combine(EBDSystem.Instance.AppDataPath, ResourceFiles.DesignIni));
            var builder = new MySqlConnectionStringBuilder
            {
                Server = ini.ReadValue("数据库", "服务器"),
                Port = uint.Parse(ini.ReadValue("数据库", "端口")),
                Database = ini.ReadValue("数据库", "数据库"),
                UserID = ini.ReadValue("数据库", "用户"),
                Password = ini.ReadValue("数据库", "密码"),
                CharacterSet = "utf8mb4"
            };
            var connection = new MySqlConnection(builder.ConnectionString);
            connection.Open();
            return connection;
        }

        private static MySqlCommand Command(MySqlConnection connection, string sql, object[] values)
        {
            var command = new MySqlCommand(sql, connection);
            for (int i = 0; i < values.Length; i++)
            {
                command.Parameters.AddWithValue("@p" + i, values[i]);
            }
            return command;
        }

        /// <summary>
        /// 插入一行，返回新行的编号
        /// </summary>
        public static long Insert(string sql, params object[] values)
        {
            using (MySqlConnection connection = Open())
            {
                MySqlCommand command = Command(connection, sql, values);
                command.ExecuteNonQuery();
                // LastInsertedId is read from the command that ran the insert, on a connection no
                // other call shares, so it is this insert's id.
                return command.LastInsertedId;
            }
        }

        public static void Execute(string sql, params object[] values)
        {
            using (MySqlConnection connection = Open())
            {
                Command(connection, sql, values).ExecuteNonQuery();
            }
        }

        public static DataTable Query(string sql, params object[] values)
        {
            using (MySqlConnection connection = Open())
            {
                var table = new DataTable();
                // Load reads the reader to its end inside the using block, so the table is
                // complete before the connection is closed.
                table.Load(Command(connection, sql, values).ExecuteReader());
                return table;
            }
        }
    }

    /// <summary>
    /// 变电所的设备、构架、场地表：按变电所编码读取，新增一行，按编号删除
    /// </summary>
    public sealed class SubstationTable
    {
        private readonly string mTable;
        private readonly string mSubstationCode;

        /// <summary>
        /// Every row added through one instance gets this same substation code.
        /// </summary>
        public SubstationTable(string table, string substationCode)
        {
            mTable = table;
            mSubstationCode = substationCode;
        }

        /// <summary>
        /// Rows come back in ascending id order. The unboxing cast requires the id column to arrive
        /// as a 32-bit integer, or it throws.
        /// </summary>
        public static List<int> Ids(string table, string substationCode)
        {
            return Database.Query("SELECT id FROM " + table + " WHERE substation_code = @p0 ORDER BY id", substationCode)
                .Rows.Cast<DataRow>().Select(row => (int)row["id"]).ToList();
        }

        public void Add()
        {
            // Only substation_code is written, so the other columns take the table's defaults. The
            // new id is discarded.
            Database.Insert("INSERT INTO " + mTable + " (substation_code) VALUES (@p0)", mSubstationCode);
        }

        public void Delete(int id)
        {
            // Matches on id alone, with no substation code condition, so any row of the table with
            // that id is removed.
            Database.Execute("DELETE FROM " + mTable + " WHERE id = @p0", id);
        }
    }
}

namespace milavan.BIMDesign.Core
{
    using System.Data;
    using milavan.BIMDesign.Core.EBDEnum;
    using milavan.BIMDesign.DB;

    public static class DBHelper
    {
        public static string CreateProject(string name, string description)
        {
            // Returns the new id as decimal text, e.g. 42 becomes "42". OpenProjectForm produces
            // ids in the same form.
            return Database.Insert("INSERT INTO projects (name, description) VALUES (@p0, @p1)", name, description).ToString();
        }

        public static string CreateRailPoint(string projectId, string name, RailPointTypes railPointType)
        {
            // The enum is stored as its integer, e.g. YardPoint as 1. OpenRailPointForm casts it
            // back the same way.
            return Database.Insert("INSERT INTO rail_points (project_id, name, type) VALUES (@p0, @p1, @p2)", projectId, name, (int)railPointType).ToString();
        }

        public static DataTable GetProjects()
        {
            // DBListForm and its subclasses read the selected columns by these exact names.
            return Database.Query("SELECT id, name FROM projects ORDER BY id");
        }

        public static DataTable GetRailPoints(string projectId)
        {
            return Database.Query("SELECT id, name, type FROM rail_points WHERE project_id = @p0 ORDER BY id", projectId);
        }
    }
}

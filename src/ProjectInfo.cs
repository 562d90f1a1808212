/*
 * Carries a project plus one rail point as a flat record for the project form and lists.
 * System.ComponentModel attributes choose which properties a property grid shows and how they are
 * labelled. The CreateFormNavProject overloads copy fields from a NavProjectObject, and the second
 * also builds RPInfo from the active rail point. The pair of project name and rail point name acts
 * as the record's identity: it forms the ToString text, the .eebproj file name and the equality
 * test. RailPointInfo holds one rail point's data and sorts by SortId.
 */
using System;
using System.ComponentModel;
using System.IO;
using KSJ.SDK.PlatformNET.Enum;
using milavan.BIMDesign.Core.EBDEnum;

namespace milavan.BIMDesign.UI
{
    /// <summary>
    /// 项目属性
    /// </summary>
    public class ProjectInfo
    {
        //关键字
        public const string PROJECTNAME = "PROJECTNAME";
        public const string PROJECTID = "PROJECTID";
        public const string RAILPOINTNAME = "RailPointName";
        public const string CREATETIME = "CREATETIME";
        public const string RAILPOINTID = "RailPointID";
        public const string PATH = "PATH";
        public const string DESCRIPTION = "Description";
        public ProjectInfo()
        {
            this.CreateTime = DateTime.Now;
            // RPInfo starts as an empty RailPointInfo, so RailPointName, InISection and
            // GetFileName work before any rail point is assigned.
            RPInfo = new RailPointInfo();
        }

        #region from ISection
        [DisplayName("选择")]
        public bool Selected { get; set; }

        [DisplayName("项目名称"), ReadOnly(true)]
        public string ProjectName { get; set; }

        [DisplayName("工点名称")]
        public string RailPointName
        {
            // These pass-through properties have no setter, so a property grid shows them
            // read-only; they change only when RPInfo is replaced.
            get { return RPInfo.RailPointName; }
        }

        [DisplayName("工点类型")]
        public string RailPointType
        {
            get { return KSJEnum.GetDescrption<RailPointTypes>(RPInfo.RailPointType); }
        }


        [DisplayName("项目编号")]
        [Browsable(false)]
        public string ProjectID { get; set; }
        
        [DisplayName("创建时间")]
        [Browsable(false)]
        public DateTime CreateTime { get; set; }
        
        [DisplayName("工点路径")]
        [Browsable(false)]
        public string Location { get; set; }

        [DisplayName("项目描述")]
        [Browsable(false)]
        public string Description { get; set; }
        

        [Browsable(false)]
        public RailPointInfo RPInfo { get; set; }
             #endregion
        public string InISection()
        {
            // For ProjectName "P1" and rail point "R2" this gives "P1_R2"; with no rail point name
            // it gives "P1_".
            return string.Format("{0}_{1}", ProjectName, RPInfo.RailPointName);
        }

        /// <summary>
        ///  返回 工点文件
        /// </summary>
        /// <returns></returns>
        public string GetFileName()
        {
            if (string.IsNullOrEmpty(Location))
                return string.Empty;
            // Building the path creates the Location directory if it does not exist, so calling
            // this has a side effect on disk.
            DirectoryInfo di = new DirectoryInfo(Location);
            if (!di.Exists)
                di.Create();
            string fileName = string.Empty;
            if (string.IsNullOrEmpty(RPInfo.RailPointName))
            {
                // Without a rail point name the file is "P1.eebproj"; with rail point "R2" it is
                // "P1_R2.eebproj", combined with Location.
                fileName = string.Format("{0}{1}", ProjectName, ".eebproj");
            }
            else
            {
                fileName = string.Format("{0}_{1}{2}", ProjectName, RPInfo.RailPointName, ".eebproj");
            }
            return Path.Combine(this.Location, fileName);
        }

        public static ProjectInfo CreateFormNavProject(NavProjectObject root)
        {
            if (root == null)
                return null;
            // This overload leaves RPInfo as the empty default from the constructor, so the record
            // has no rail point.
            return new ProjectInfo { ProjectName = root.ProjectName, Location = root.Location, ProjectID = root.milavanCode,  Description = root.Description };
        }

        public static ProjectInfo CreateFormNavProject(NavProjectObject root, NavRailPointObject activeRailPoint)
        {
            // Both arguments are required; if either is missing the result is null instead of a
            // partial record.
            if (root == null || activeRailPoint == null)
                return null;
            return new ProjectInfo
            {
                ProjectName = root.ProjectName,
                ProjectID = root.milavanCode,
                Location = root.Location,
                Description = root.Description,              
                RPInfo = RailPointInfo.CreateFormNavObject(activeRailPoint)
            };
        }


        
        public bool IsEquals(ProjectInfo other)
        {
            if (other == null)
                return false;
            // Only the project name and the rail point name are compared; ProjectID, Location,
            // Description and CreateTime are ignored.
            return ProjectName == other.ProjectName && RPInfo.RailPointName == other.RPInfo.RailPointName;
        }

        public override string ToString()
        {
            return InISection();
        }
    }

    public class RailPointInfo : IComparable<RailPointInfo>
    {
        public RailPointInfo()
        { }

        /// <summary>
        /// 工点名称
        /// </summary>
        public string RailPointName { get; set; }

        /// <summary>
        /// 工点编号
        /// </summary>
        public string RailPointID { get; set; }

        /// <summary>
        /// 工点类型
        /// </summary>
        public RailPointTypes RailPointType { get; set; }

        public string StartStation { get; set; }

        public string EndStation { get; set; }

        public int SortId { get; set; }

        public override string ToString()
        {
            return RailPointName;
        }

        public static RailPointInfo CreateFormNavObject(NavRailPointObject navObject)
        {
            if (navObject == null)
                return null;
            // RailPointID and SortId are not copied, so they stay null and 0 on the new record.
            return new RailPointInfo { RailPointName = navObject.RailPointName, RailPointType = navObject.RailPointType
                , StartStation = navObject.StartStation, EndStation = navObject.EndStation };
        }

        public int CompareTo(RailPointInfo other)
        {
            // Sorting uses ascending SortId; records with equal SortId compare as equal whatever
            // their names.
            return this.SortId.CompareTo(other.SortId);
        }
    }
}

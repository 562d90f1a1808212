/*
 * Defines enumerations whose members each carry a Description attribute supplying display text.
 * CreateProjectForm shows RailPointTypes through that text. DBHelper and OpenRailPointForm store
 * and read RailPointTypes as its integer value.
 */
namespace milavan.BIMDesign.Core.EBDEnum
{
    using System;
    using System.ComponentModel;

    /// <summary>
    /// 专业：描述即磁盘上的目录名称，数值即工程树中的顺序
    /// </summary>
    [Flags]
    public enum CivilTypes
    {
        /// <summary>
        /// Every other member is a distinct bit, so members combine with OR: 线路 | 桥梁 = 2 | 8 = 10.
        /// None (0) means no discipline is set.
        /// </summary>
        None = 0,
        [Description("模型")]
        ModelFolder = 1,
        [Description("线路")]
        线路 = 1 << 1,
        [Description("路基")]
        路基 = 1 << 2,
        [Description("桥梁")]
        桥梁 = 1 << 3,
        [Description("隧道")]
        隧道 = 1 << 4,
        [Description("轨道")]
        轨道 = 1 << 5,
        [Description("接触网")]
        接触网 = 1 << 6,
        [Description("设备设施")]
        设备设施 = 1 << 7,
        [Description("站后场")]
        站后场 = 1 << 8,
        [Description("信号")]
        信号 = 1 << 9,
        [Description("附属设施")]
        附属设施 = 1 << 10,
        [Description("道岔")]
        道岔 = 1 << 11,
        [Description("外部配套")]
        外部配套 = 1 << 12,
        [Description("轨枕")]
        轨枕 = 1 << 13,
        [Description("站场")]
        站场 = 1 << 14
    }

    /// <summary>
    /// 文件夹类型
    /// </summary>
    public enum FolderTypes
    {
        [Description("文件夹")]
        Folder = 0,
        [Description("中桩")]
        CenterPile = 1,
        [Description("其他")]
        Other = 2,
        [Description("文档")]
        FOLDER_DOCUMENT = 3
    }

    /// <summary>
    /// 文件类型
    /// </summary>
    public enum FileTypes
    {
        [Description("二维")]
        TwoD = 0,
        [Description("三维")]
        ThreeD = 1
    }

    /// <summary>
    /// 工点类型
    /// </summary>
    public enum RailPointTypes
    {
        /// <summary>
        /// None has value 0, the lowest, so Enum.GetValues lists it first. CreateProjectForm
        /// therefore preselects it for a new project.
        /// </summary>
        [Description("区间")]
        None = 0,
        [Description("站场")]
        YardPoint = 1,
        [Description("道岔")]
        DaoChaRailPoint = 2
    }
}

/*
 * Holds plain data classes for models. Most derive from milavanModelBase, which has a name, a code
 * and a Created flag, and add one code tying the model to a route, rail point, anchor section or
 * substation. The three SSS classes instead work with database rows through SubstationTable. Their
 * Get method lists the ids stored for a substation code and wraps each id in a new instance. Their
 * Substation_ property returns a table bound to the instance's own code.
 */
namespace milavan.BIMDesign.Model
{
    using System.Collections.Generic;
    using System.Linq;
    using milavan.BIMDesign.DB;

    public class milavanModelBase
    {
        public string Name { get; set; }

        public string milavanCode { get; set; }

        /// <summary>
        /// 模型已生成
        /// </summary>
        public bool Created { get; set; }
    }

    public class SubgradeModel : milavanModelBase
    {
        public string RouteCode { get; set; }
    }

    public class BridgeModel : milavanModelBase
    {
        public string RouteCode { get; set; }
    }

    public class TunnelModel : milavanModelBase
    {
        public string RouteCode { get; set; }
    }

    public class TrackRailModel : milavanModelBase
    {
        public string RouteCode { get; set; }
    }

    public class TrackSleeperModel : milavanModelBase
    {
        public string RouteCode { get; set; }
    }

    public class CommunicationModel : milavanModelBase
    {
        public string RouteCode { get; set; }
    }

    public class ElectricSystemModel : milavanModelBase
    {
        public string RouteCode { get; set; }
    }

    public class DaoChaModel : milavanModelBase
    {
        public string RailPointCode { get; set; }
    }

    public class OverheadContactLineModel : milavanModelBase
    {
        /// <summary>
        /// 区间 / 站场
        /// </summary>
        public string OCLType { get; set; }

        /// <summary>
        /// 线路编码，多条以'_'连接
        /// </summary>
        public string RouteCode { get; set; }
    }

    public class PreconfigurationModel : milavanModelBase
    {
        public string AnchorSectionCode { get; set; }
    }

    public class SubStationStdModel : milavanModelBase
    {
        public string SubstationType { get; set; }

        public string VoltageLevel { get; set; }

        public string SupplyMode { get; set; }
    }

    /// <summary>
    /// Inherits the substation type, voltage level and supply mode from the standard model and adds
    /// its own code.
    /// </summary>
    public class SubStationModel : SubStationStdModel
    {
        public string SubstationCode { get; set; }

        /// <summary>
        /// 引用的标准变电所编码
        /// </summary>
        public string SubstationCodeRefered { get; set; }
    }

    public class ESStationModel : milavanModelBase
    {
    }

    public class SignalModel : milavanModelBase
    {
    }

    public class SSSEquipmentModel
    {
        private const string Table = "substation_equipment";

        public int EquipmentId { get; set; }

        public string SubstationCode { get; set; }

        /// <summary>
        /// A new SubstationTable is built on each get from the current SubstationCode, so set the
        /// code before calling Add on the result.
        /// </summary>
        public SubstationTable Substation_Equipment
        {
            get { return new SubstationTable(Table, SubstationCode); }
        }

        /// <summary>
        /// Uses only its argument and none of this instance's values. For example, ids 3 and 7 give
        /// two models with EquipmentId 3 and 7 and the given code. No rows give an empty list.
        /// </summary>
        public List<SSSEquipmentModel> GetSSSEquipmentModel(string substationCode)
        {
            return SubstationTable.Ids(Table, substationCode).Select(id => new SSSEquipmentModel { EquipmentId = id, SubstationCode = substationCode }).ToList();
        }
    }

    public class SSSFrameModel
    {
        private const string Table = "substation_frame";

        public int FrameId { get; set; }

        public string SubstationCode { get; set; }

        public SubstationTable Substation_Frame
        {
            get { return new SubstationTable(Table, SubstationCode); }
        }

        public List<SSSFrameModel> GetSSSFrameModel(string substationCode)
        {
            // Works like the equipment list, but over substation_frame, with each id in FrameId.
            return SubstationTable.Ids(Table, substationCode).Select(id => new SSSFrameModel { FrameId = id, SubstationCode = substationCode }).ToList();
        }
    }

    public class SSSSiteModel
    {
        private const string Table = "substation_site";

        public int FenceId { get; set; }

        public string SubstationCode { get; set; }

        public SubstationTable Substation_Site
        {
            get { return new SubstationTable(Table, SubstationCode); }
        }

        public List<SSSSiteModel> GetSSSSiteModel(string substationCode)
        {
            // Works like the equipment list, but over substation_site, with each id kept in
            // FenceId.
            return SubstationTable.Ids(Table, substationCode).Select(id => new SSSSiteModel { FenceId = id, SubstationCode = substationCode }).ToList();
        }
    }
}

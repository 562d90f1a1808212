/*
 * Builds and manages one rail point's node in the design navigation tree: its name, type, stations
 * and sort order, its civil-type child nodes, and the design files created under them. The main
 * path is AddCivilItemSubObject, which runs once per created model item. For each one it makes a
 * file from the two-dimensional seed in the civil-type folder, attaches reference files chosen by
 * civil type and by the active rail point's type, and saves the project. It then opens the first
 * new file, or every new file with the key-in commands that build its content. The Attachment
 * helpers find reference files with GetNavFileObjectFromCivilType and
 * GetNavFileObjectFromMILAVANCode, which search this node's NavCivilItemObject children. They
 * confirm both paths exist on disk before calling KSJModel.AttachmentToModelByFileModel.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using KSJ.SDK.UI.Explorer;
using KSJ.SDK.MstnNet.Extension;
using KSJ.SDK.MstnNet;
using Bentley.MstnPlatformNET;
using milavan.BIMDesign.Core;
using milavan.BIMDesign.Model;
using milavan.BIMDesign.DB;
using milavan.BIMDesign.Core.Resource;
using Bentley.DgnPlatformNET;
using KSJ.SDK.PlatformNET.Enum;

namespace milavan.BIMDesign.UI
{
	/// <summary>
	/// Tree node for one rail point; the rail point's code is kept in the inherited milavanCode,
	/// which SetPropertyFrom fills and the file lookups below compare against.
	/// </summary>
	public  class NavRailPointObject : NavBaseObject 
	{
		/// <summary>
		/// Leaves every property at its default, so RailPointType is the enum's default value until
		/// SetPropertyFrom or the setter assigns one.
		/// </summary>
		public NavRailPointObject()
			: base()
		{
			
		}

		/// <summary>
		/// Sets only the type; name, stations and sort order stay unset until SetPropertyFrom
		/// copies them from a RailPointInfo.
		/// </summary>
		public NavRailPointObject(KSJNavObject parent, EBDEnum.RailPointTypes railPointType)
			: base(parent)
		{
            // AddCivilItem branches on this value to decide which civil child nodes to create.
            this.RailPointType = railPointType;
		}

		#region 属性

        /// <summary>
        /// 名称
        /// </summary>
        public string RailPointName { get; set; }
        /// <summary>
        /// 类型
        /// </summary>
        public EBDEnum.RailPointTypes RailPointType { get; set; }
        /// <summary>
        /// 起始
        /// </summary>
        public string StartStation { get; set; }
        /// <summary>
        /// 终止
        /// </summary>
        public string EndStation { get; set; }
        /// <summary>
        /// 排序id
        /// </summary>
        public int SortId { get; set; }
		#endregion

        /// <summary>
        /// Ordering key for this node, taken straight from SortId, so rail points with lower SortId
        /// values report a lower priority number.
        /// </summary>
        public override int Priority
        {
            get
            {
                // A node whose SortId was never set reports zero.
                return this.SortId;
            }
        }

		/// <summary>
		/// 得到树节点图片
		/// </summary>
		/// <returns></returns>
		public override string GetIconName()
		{
			
			// Only two icons exist: one for the active rail point and one for every other state.
			if (this.Active)
			{
				return "CSD_ActiveItem";
			}
			else
			{
				return "CSD_ProjectItem";
			}
		}

		/// <summary>
		/// 得到树节点文字
		/// </summary>
		/// <returns></returns>
		public override string GetName()
		{
            // A null name is turned into an empty string so that the result still has its
            // bracketed type part.
            string rpName = string.IsNullOrEmpty(this.RailPointName) ? string.Empty : this.RailPointName;
            // The bracketed text is the type's description from KSJEnum.GetDescrption, not the
            // enum member's identifier.
            string type = KSJEnum.GetDescrption(this.RailPointType);

            // For example, name "A1" with a description "X" yields "A1(X)", and a missing name
            // yields "(X)".
            return string.Format("{0}({1})", rpName, type);
		}

        /// <summary>
        /// The folder name is the bare rail point name with no type suffix, and it is null when
        /// RailPointName was never set.
        /// </summary>
        public override string DirectoryName()
        {
            string rpName = this.RailPointName;
            
            return rpName;
        }

		/// <summary>
		/// Every rail point node reports itself as activatable, whatever its type or state.
		/// </summary>
		public override bool ActiveTreeNode
		{
			get
			{
				return true;
			}
		}		

		//得到设计树节点信息
		#region 节点管理
        public void AddCivilItem()
        {
            // Only None, YardPoint and DaoChaRailPoint get civil nodes; any other rail point type
            // falls through the switch and this method adds nothing.
            switch (this.RailPointType)
            {
                //工点点
                case EBDEnum.RailPointTypes.None:
                // All three types share one list, so a yard point and a turnout rail point get the
                // same ten civil nodes in the same order.
                case EBDEnum.RailPointTypes.YardPoint:
                case EBDEnum.RailPointTypes.DaoChaRailPoint:
                    AddCivilItemObject(EBDEnum.CivilTypes.线路);
                    AddCivilItemObject(EBDEnum.CivilTypes.路基);
                    AddCivilItemObject(EBDEnum.CivilTypes.桥梁);
                    AddCivilItemObject(EBDEnum.CivilTypes.隧道);
                    AddCivilItemObject(EBDEnum.CivilTypes.轨道);
                    AddCivilItemObject(EBDEnum.CivilTypes.接触网);
                    AddCivilItemObject(EBDEnum.CivilTypes.设备设施);
                    AddCivilItemObject(EBDEnum.CivilTypes.站后场);
                    AddCivilItemObject(EBDEnum.CivilTypes.信号);
                    AddCivilItemObject(EBDEnum.CivilTypes.附属设施);
                    break;
             }                             
        }

        /// <summary>
        /// 添加工点下节点-土建
        /// </summary>
        /// <param name="civilType"></param>
        /// <returns></returns>
        public NavCivilItemObject AddCivilItemObject(EBDEnum.CivilTypes civilType)
        {
            // The new node is constructed with this rail point as its parent; the constructor
            // itself does not refresh the tree.
            NavCivilItemObject civil_item = new NavCivilItemObject(this, civilType);

            // The tree is refreshed after every single node, so AddCivilItem, which adds ten
            // nodes, triggers ten refreshes.
            ProjectManager.Instance.RefreshNavObject(this, true);
            return civil_item;
        }
        

        /// <summary>
        /// 附加线路设计文件
        /// </summary>
        /// <param name="target"></param>
        /// <param name="route_code"></param>
        /// <returns></returns>
        public bool AttachmentRouteFile(milavan.BIMDesign.UI.NavFileObject target, string route_code)
        {
            // Returns false without touching any file when there is no target or no route code,
            // for example an empty piece from a split RouteCode.
            if (target == null || string.IsNullOrEmpty(route_code))
                return false;

            // Finds the route file under this node's 线路 folder whose milavanCode equals
            // route_code; the first such file wins.
            var route = this.GetNavFileObjectFromMILAVANCode(EBDEnum.CivilTypes.线路, route_code);
            if (route == null)
                return false;

            // Both full paths must exist on disk before attaching; a tree entry whose file was
            // deleted makes the method return false.
            string tar_fullname = target.GetFullPath();
            string route_fullname = route.GetFullPath();
            if (!File.Exists(tar_fullname) || !File.Exists(route_fullname))
                return false;

            // Attaches the route file's Default model into the target's Default model, and the
            // result of that call becomes this method's result.
            return KSJModel.AttachmentToModelByFileModel(tar_fullname,"Default", route_fullname, "Default", "", "");
        }

        /// <summary>
        /// 附加隧道模型文件
        /// </summary>
        /// <param name="target"></param>
        /// <returns></returns>
        public bool AttachmentTunnelFile(milavan.BIMDesign.UI.NavFileObject target, string route_code)
        {
            // route_code is only checked for emptiness here; its real use is the filter inside the
            // loop below.
            if (target == null || string.IsNullOrEmpty(route_code))
                return false;

            // Collects every file under this node's 隧道 folder; with no such folder or no files the
            // method returns false.
            var navItemObjects = GetNavFileObjectFromCivilType(EBDEnum.CivilTypes.隧道);
            if (navItemObjects.Count == 0)
                return false;

            // A missing target file stops the method before any attachment is tried.
            string tar_fullname = target.GetFullPath();
            if (!File.Exists(tar_fullname))
                return false;

           
            // Every existing tunnel file whose milavanCode equals route_code is attached, so
            // several matches produce several attachments.
            foreach (var item in navItemObjects)
            {
                string ref_fullname = item.GetFullPath();
                // Files that are missing on disk or carry another code are skipped silently.
                if (!File.Exists(ref_fullname) || item.milavanCode != route_code)
                    continue;

                // Each match is attached twice: Default into Default and Default-3D into
                // Default-3D, so both views of the target show it.
                KSJModel.AttachmentToModelByFileModel(tar_fullname, "Default", ref_fullname, "Default", "", "");
                KSJModel.AttachmentToModelByFileModel(tar_fullname, "Default-3D", ref_fullname, "Default-3D", "", "");
            }
            // Returns true once the target exists and tunnel files are listed, even if none
            // matched the code and nothing was attached.
            return true;
        }
        /// <summary>
        /// Attaches every existing file under this node's 道岔 folder into the target's Default
        /// model; it is a shorter form of AttachmentDaoChalFile2 that does not pull in the turnout
        /// files' own references.
        /// </summary>
        public bool AttachmentDaoChalFile(milavan.BIMDesign.UI.NavFileObject target)
        {
            if (target == null)
                return false;

            // With no 道岔 folder or an empty one, this returns false and attaches nothing.
            var navItemObjects = GetNavFileObjectFromCivilType(EBDEnum.CivilTypes.道岔);
            if (navItemObjects.Count == 0)
                return false;

            string tar_fullname = target.GetFullPath();
            if (!File.Exists(tar_fullname))
                return false;

            foreach (var item in navItemObjects)
            {
                string ref_fullname = item.GetFullPath();
                // Missing turnout files are skipped; the method still returns true afterwards.
                if (File.Exists(ref_fullname))
                    KSJModel.AttachmentToModelByFileModel(tar_fullname, "Default", ref_fullname, "Default", "", "");
            }
            return true;
        }
        /// <summary>
        /// 附加道岔
        /// </summary>
        /// <param name="target"></param>
        /// <returns></returns>
        public bool AttachmentDaoChalFile2(milavan.BIMDesign.UI.NavFileObject target)
        {
            // Same first steps as AttachmentDaoChalFile, then it also attaches the reference files
            // of one turnout file.
            if (target == null)
                return false;

            // The turnout files come from this node's 道岔 folder, while the target may sit in any
            // folder.
            var navItemObjects = GetNavFileObjectFromCivilType(EBDEnum.CivilTypes.道岔);
            if (navItemObjects.Count == 0)
                return false;

            string tar_fullname = target.GetFullPath();
            if (!File.Exists(tar_fullname))
                return false;
            // Holds the path of the last existing turnout file seen in the loop; with two files A
            // and B both on disk it ends as B.
            string daochal_fullname = "";
            foreach (var item in navItemObjects)
            {
                string ref_fullname = item.GetFullPath();
                if (File.Exists(ref_fullname))
                {
                    KSJModel.AttachmentToModelByFileModel(tar_fullname, "Default", ref_fullname, "Default", "", "");
                    // Overwritten on each existing file, so only the last one's references are
                    // read below.
                    daochal_fullname = ref_fullname;
                }
            }

            // The last existing turnout file found above is reopened so that its own reference
            // files are attached to the target as well; with no turnout file on disk there is none.
            if (string.IsNullOrEmpty(daochal_fullname))
                return true;
            // The using block disposes the opened turnout file once its reference list has been
            // read.
            using (DgnFileUtil.KSJUOpenDgnFile file = new DgnFileUtil.KSJUOpenDgnFile(daochal_fullname))
            {
                DgnModelRef modelRef = file.DgnFile.FindLoadedModelById(file.DgnFile.DefaultModelId);

                // Lists the files referenced by the turnout file, and each one is attached
                // directly into the target.
                var lstDgnFile = DgnFileUtil.GetAllRefDgnFile(file.DgnFile);
                foreach (var dgnFile in lstDgnFile)
                {
                    // Attaches by the referenced file's name, always from and into the model named
                    // Default.
                    KSJModel.AttachmentToModelByFileModel(tar_fullname, "Default", dgnFile.GetFileName(), "Default", "", "");
                }
            }
            return true;
        }
        /// <summary>
        /// Attaches the standard substation file with the given code from this node's 外部配套 folder
        /// into the target's Default-3D model.
        /// </summary>
        public bool AttachmentStdSubStationFile(milavan.BIMDesign.UI.NavFileObject target, string substation_code)
        {
            // A null or empty code, which the 设备设施 branch passes when SubstationCodeRefered is
            // unset, returns false at once.
            if (target == null || string.IsNullOrEmpty(substation_code))
                return false;

            // The lookup runs before the target check; a null result is handled two checks further
            // down.
            var substation = this.GetNavFileObjectFromMILAVANCode(EBDEnum.CivilTypes.外部配套, substation_code);

            string tar_fullname = target.GetFullPath();
            if (!File.Exists(tar_fullname) )
                return false;
            // No standard file with this code under 外部配套 means there is nothing to attach.
            if (substation == null)
                return false;
            string std_fullname = substation.GetFullPath();
            if (!File.Exists(tar_fullname) || !File.Exists(std_fullname))
                return false;

            // Only the three-dimensional models are linked: the standard file's Default-3D into
            // the target's Default-3D.
            return KSJModel.AttachmentToModelByFileModel(tar_fullname, "Default-3D", std_fullname, "Default-3D", "", "");
        }
        /// <summary>
        /// Attaches every existing file of one civil type under this rail point into the target,
        /// choosing model names by the target's FileType.
        /// </summary>
        private bool AttachmentCivilFiles(milavan.BIMDesign.UI.NavFileObject target, EBDEnum.CivilTypes civilType)
        {
            // civilType None is refused, so callers that loop over every enum value get false for
            // it and no attachment.
            if (target == null || civilType==EBDEnum.CivilTypes.None)
                return false;

            // Returns false when that civil folder is absent or empty, which lets callers loop
            // over types freely.
            var navItemObjects = GetNavFileObjectFromCivilType(civilType);
            if (navItemObjects.Count == 0)
                return false;

            string tar_fullname = target.GetFullPath();
            if (!File.Exists(tar_fullname))
                return false;

            // Each listed file is attached independently; missing files are skipped and the loop
            // continues.
            foreach (var item in navItemObjects)
            {
                string ref_fullname = item.GetFullPath();
                if (File.Exists(ref_fullname))
                {
                    // For a ThreeD target, a reference whose path contains 线路 goes Default to
                    // Default and every other file Default-3D to Default-3D; for any other target
                    // the reference's Default-3D goes into the target's Default.
                    if (target.FileType == EBDEnum.FileTypes.ThreeD)
                    {
                        if (ref_fullname.Contains("线路"))
                           KSJModel.AttachmentToModelByFileModel(tar_fullname, "Default", ref_fullname, "Default", "", "");
                        else
                        KSJModel.AttachmentToModelByFileModel(tar_fullname, "Default-3D", ref_fullname, "Default-3D", "", "");
                    }

                    else 
                        KSJModel.AttachmentToModelByFileModel(tar_fullname, "Default", ref_fullname, "Default-3D", "", "");
                }
            }
            // True means only that the target existed and files were listed, not that any
            // attachment succeeded.
            return true;
        }

        /// <summary>
        /// 添加工点下文件-土建
        /// </summary>
        /// <param name="civilType">专业</param>
        public void AddCivilItemSubObject(EBDEnum.CivilTypes civilType, List<milavanModelBase> pSModels, bool createmodel = false)
        {
            // Every failure in the loop or in the file opening below lands in the catch at the
            // end, which shows the message and stops processing the remaining items.
            try
            {
                // Collects the files made in this call, in item order; the opening step after the
                // loop works from this list.
                List<NavFileObject> lstNavFileObjects = new List<NavFileObject>();

                // The target folder comes from ProjectManager for the civil type, while every
                // attachment lookup searches this node's own children.
                NavCivilItemObject civil_item = ProjectManager.Instance.GetOrCreateRailPointSubFolder(civilType);
                // Every file made here starts from the two-dimensional seed, whatever its civil
                // type.
                string seedFile = EBDSystem.Instance.OpenRailTwoSeedFile;
                // Three flags mark the kind of content a file needs; they steer which key-in
                // commands run for 接触网 and 附属设施 files when createmodel is true.
                bool isOCLSectionType = false, isOCLStationType = false, isSignalType = false;
                // The flags of each new file, set by the item it is made for.
                var fileTypeFlags = new Dictionary<NavFileObject, bool[]>();
                // Items are handled in list order, and each created item yields at most one file.
                foreach (milavanModelBase item in pSModels)
                {
                    // Items whose Created is false are skipped, so they neither get a file nor
                    // trigger a save.
                    if (!item.Created)
                        continue;
                    // Reset for each item so that a flag set by an earlier item never carries over
                    // to a later file.
                    isOCLSectionType = isOCLStationType = isSignalType = false;

                    // Default file name is the item name plus ".dgn"; several branches below
                    // replace it with a longer, composed name.
                    string fileName = item.Name + ".dgn";

                    NavFileObject navFileObj = null;
                    // The turnout checks below use the project's active rail point, not this
                    // instance, so both must be the same node for the attachments to match this
                    // rail point.
                    NavRailPointObject navActive = ProjectManager.Instance.ActiveRailPoint;
                    EBDEnum.RailPointTypes navType = navActive.RailPointType;
                    // Each branch makes the file and then attaches its references; a branch that
                    // makes no file leaves navFileObj null, and the item is skipped after the
                    // switch.
                    switch (civilType)
                    {
                        // Route files get no attachments when they are made.
                        case EBDEnum.CivilTypes.线路:
                            navFileObj = NavFileObject.CreateNavFileObject(civil_item, seedFile, EBDEnum.FileTypes.TwoD, fileName);
                            break;
                        // On a DaoChaRailPoint the new file gets the turnout files and their
                        // references; elsewhere it gets the route file named by the model's
                        // RouteCode.
                        case EBDEnum.CivilTypes.路基:
                            {
                                navFileObj = NavFileObject.CreateNavFileObject(civil_item, seedFile, EBDEnum.FileTypes.TwoD, fileName);
                                if (navType == EBDEnum.RailPointTypes.DaoChaRailPoint)
                                {
                                    AttachmentDaoChalFile2(navFileObj);
                                }
                                else
                                {
                                    // An item of another model type gets a file but no route
                                    // attachment.
                                    SubgradeModel subgradeModel = item as SubgradeModel;
                                    if (subgradeModel != null)
                                        this.AttachmentRouteFile(navFileObj, subgradeModel.RouteCode);
                                }

                            }
                            break;
                        // Same rule as 路基: turnout files on a DaoChaRailPoint, otherwise the route
                        // named by the bridge's RouteCode.
                        case EBDEnum.CivilTypes.桥梁:
                            navFileObj = NavFileObject.CreateNavFileObject(civil_item, seedFile, EBDEnum.FileTypes.TwoD, fileName);
                            if (navType == EBDEnum.RailPointTypes.DaoChaRailPoint)
                            {
                                AttachmentDaoChalFile2(navFileObj);
                            }

                            else
                            {
                                BridgeModel bridgeModel = item as BridgeModel;
                                if (bridgeModel != null)
                                    this.AttachmentRouteFile(navFileObj, bridgeModel.RouteCode);
                            }
                            break;
                        // Same rule as 路基, with the route taken from the tunnel model.
                        case EBDEnum.CivilTypes.隧道:
                            navFileObj = NavFileObject.CreateNavFileObject(civil_item, seedFile, EBDEnum.FileTypes.TwoD, fileName);
                            if (navType == EBDEnum.RailPointTypes.DaoChaRailPoint)
                            {
                                AttachmentDaoChalFile2(navFileObj);
                            }
                            else
                            {
                                TunnelModel tunnelModel = item as TunnelModel;
                                if (tunnelModel != null)
                                    this.AttachmentRouteFile(navFileObj, tunnelModel.RouteCode);
                            }
                            break;
                        // Same rule as 路基, with the route taken from the track rail model.
                        case EBDEnum.CivilTypes.轨道:
                            navFileObj = NavFileObject.CreateNavFileObject(civil_item, seedFile, EBDEnum.FileTypes.TwoD, fileName);
                            if (navType == EBDEnum.RailPointTypes.DaoChaRailPoint)
                            {
                                AttachmentDaoChalFile2(navFileObj);
                            }
                            else
                            {
                                TrackRailModel trackRailModel = item as TrackRailModel;
                                if (trackRailModel != null)
                                    this.AttachmentRouteFile(navFileObj, trackRailModel.RouteCode);
                            }
                            break;
                        // Same rule as 路基, with the route taken from the sleeper model.
                        case EBDEnum.CivilTypes.轨枕:
                            navFileObj = NavFileObject.CreateNavFileObject(civil_item, seedFile, EBDEnum.FileTypes.TwoD, fileName);
                            if (navType == EBDEnum.RailPointTypes.DaoChaRailPoint)
                            {
                                AttachmentDaoChalFile2(navFileObj);
                            }
                            else
                            {
                                TrackSleeperModel trackSleeperMode = item as TrackSleeperModel;
                                if (trackSleeperMode != null)
                                    this.AttachmentRouteFile(navFileObj, trackSleeperMode.RouteCode);
                            }
                            break;
                        // A turnout file gets every route file of this rail point attached, found
                        // by each route file's own code.
                        case EBDEnum.CivilTypes.道岔:
                            navFileObj = NavFileObject.CreateNavFileObject(civil_item, seedFile, EBDEnum.FileTypes.TwoD, fileName);

                            // With no 线路 folder the list is empty and the turnout file stays
                            // without references.
                            foreach (NavFileObject route1 in GetNavFileObjectFromCivilType(EBDEnum.CivilTypes.线路))
                                AttachmentRouteFile(navFileObj, route1.milavanCode);
                            break;
                        // Two item kinds meet here: OverheadContactLineModel items get a file with
                        // route references, while PreconfigurationModel items get a separately
                        // named file.
                        case EBDEnum.CivilTypes.接触网:
                            {
                                OverheadContactLineModel overheadcontactLineModel = item as OverheadContactLineModel;
                                if (overheadcontactLineModel != null)
                                {                                 
                                    navFileObj = NavFileObject.CreateNavFileObject(civil_item, seedFile, EBDEnum.FileTypes.TwoD, fileName);
                                    // An item whose OCLType is "区间" gets only routes; any other
                                    // value marks the file as a station file and also adds the
                                    // turnout files.
                                    if (overheadcontactLineModel.OCLType == "区间")
                                    {
                                        // RouteCode may list several codes joined by underscores:
                                        // "A_B" attaches route A, then route B. A null RouteCode
                                        // throws here and ends the whole call through the outer
                                        // catch.
                                        foreach (var code in overheadcontactLineModel.RouteCode.Split('_'))
                                        {
                                            this.AttachmentRouteFile(navFileObj, code);
                                          
                                        }                                           
                                    }
                                    else
                                    {
                                        isOCLStationType = true;
                                        foreach (var code in overheadcontactLineModel.RouteCode.Split('_'))
                                        {
                                            this.AttachmentRouteFile(navFileObj, code);   
                                        }

                                        // Uses the shorter turnout attachment, without the turnout
                                        // files' own references.
                                        AttachmentDaoChalFile(navFileObj);
                                    }
                                }
                                else
                                {
                                    // Set before the type check, so even an item that is neither
                                    // model keeps the flag; such an item makes no file, though,
                                    // and is dropped.
                                    isOCLSectionType = true;
                                    PreconfigurationModel preconfigurationModel = item as PreconfigurationModel;
                                    if (preconfigurationModel != null)
                                    {
                                        // The anchor section code is added to the name, for
                                        // example item "P" and code "S1" give "P-S1.dgn".
                                        fileName = preconfigurationModel.Name + "-" + preconfigurationModel.AnchorSectionCode + ".dgn";
                                        navFileObj = NavFileObject.CreateNavFileObject(civil_item, seedFile, EBDEnum.FileTypes.TwoD, fileName);
                                    }
                                }
                            }
                            break;
                        // Only SubStationStdModel items make a file; the name joins name,
                        // substation type, voltage level and supply mode with dashes, e.g.
                        // "N-T-V-M.dgn".
                        case EBDEnum.CivilTypes.外部配套:
                            {
                                SubStationStdModel subStationStdModel = item as SubStationStdModel;
                                if (subStationStdModel != null)
                                {
                                    // A null part is joined as empty text, so the name keeps its
                                    // dashes.
                                    fileName = subStationStdModel.Name + "-" + subStationStdModel.SubstationType + "-" + subStationStdModel.VoltageLevel + "-" + subStationStdModel.SupplyMode + ".dgn";
                                    navFileObj = NavFileObject.CreateNavFileObject(civil_item, seedFile, EBDEnum.FileTypes.TwoD, fileName);
                                }
                            }
                            break;
                        // A substation file gets its standard file attached; when it refers to a
                        // standard substation, that standard's equipment, frame and site rows are
                        // copied onto this substation's code as well.
                        case EBDEnum.CivilTypes.设备设施:
                            {
                                SubStationModel subStationModel = item as SubStationModel;
                                if (subStationModel != null)
                                {
                                    fileName = subStationModel.Name + "-" + subStationModel.SubstationType + "-" + subStationModel.VoltageLevel + "-" + subStationModel.SupplyMode + ".dgn";
                                    navFileObj = NavFileObject.CreateNavFileObject(civil_item, seedFile, EBDEnum.FileTypes.TwoD, fileName);

                                    // Called even when the referred code is empty; the method then
                                    // returns false without attaching anything.
                                    AttachmentStdSubStationFile(navFileObj, subStationModel.SubstationCodeRefered);
                                    // Without a referred code, only the file is made and no
                                    // database rows change.
                                    if (!String.IsNullOrEmpty(subStationModel.SubstationCodeRefered))
                                    {
                                        // Equipment rows: the ones already stored under this
                                        // substation's code are deleted first, so that repeated
                                        // runs replace them rather than pile up copies.
                                        SSSEquipmentModel pOldSSSEquipmentModel = new SSSEquipmentModel();
                                        List<SSSEquipmentModel> lstOldEquSutationStdM = pOldSSSEquipmentModel.GetSSSEquipmentModel(subStationModel.SubstationCode);
                                        if (lstOldEquSutationStdM.Count > 0)
                                        {                                            
                                            for (int i = 0; i < lstOldEquSutationStdM.Count; i++)
                                            {
                                                SSSEquipmentModel pSSSEquipmentModel = lstOldEquSutationStdM[i];
                                                pSSSEquipmentModel.Substation_Equipment.Delete(pSSSEquipmentModel.EquipmentId);
                                            }                                            
                                        }
                                        // Then each row of the referred standard is re-keyed to
                                        // this substation's code and added.
                                        SSSEquipmentModel pSSSEquipmentModel1 = new SSSEquipmentModel();
                                        List<SSSEquipmentModel> lstEquSutationStdM = pSSSEquipmentModel1.GetSSSEquipmentModel(subStationModel.SubstationCodeRefered);
                                        if (lstEquSutationStdM.Count > 0)
                                        {
                                            for (int k = 0; k < lstEquSutationStdM.Count; k++)
                                            {
                                                SSSEquipmentModel pSSSEquipmentModel = lstEquSutationStdM[k];
                                                pSSSEquipmentModel.SubstationCode = subStationModel.SubstationCode;
                                                pSSSEquipmentModel.Substation_Equipment.Add();
                                            }
                                        }
                                        // Frame rows follow the same delete-then-copy order, keyed
                                        // by FrameId.
                                        SSSFrameModel pOldSSSFrameModel = new SSSFrameModel();

                                        List<SSSFrameModel> lstOldFrameSutationStdM = pOldSSSFrameModel.GetSSSFrameModel(subStationModel.SubstationCode);
                                        if (lstOldFrameSutationStdM.Count > 0)
                                        {
                                            for (int i = 0; i < lstOldFrameSutationStdM.Count; i++)
                                            {
                                                SSSFrameModel pSSSFrameModel = lstOldFrameSutationStdM[i];
                                                pSSSFrameModel.Substation_Frame.Delete(pSSSFrameModel.FrameId);
                                            }
                                        }
                                        SSSFrameModel pNewSSTSFrameModel = new SSSFrameModel();
                                        List<SSSFrameModel> lstNewFrameSutationStdM = pNewSSTSFrameModel.GetSSSFrameModel(subStationModel.SubstationCodeRefered);
                                        if (lstNewFrameSutationStdM.Count > 0)
                                        {
                                            for (int k = 0; k < lstNewFrameSutationStdM.Count; k++)
                                            {
                                                SSSFrameModel pSSSFrameModel = lstNewFrameSutationStdM[k];
                                                pSSSFrameModel.SubstationCode = subStationModel.SubstationCode ;
                                                pSSSFrameModel.Substation_Frame.Add();
                                            }
                                        }

                                        // Site rows follow the same order last, deleted by
                                        // FenceId.
                                        SSSSiteModel pOldSSSSiteModel = new SSSSiteModel();

                                        List<SSSSiteModel> lstOldSiteSutationStdM = pOldSSSSiteModel.GetSSSSiteModel(subStationModel.SubstationCode);
                                        if (lstOldSiteSutationStdM.Count > 0)
                                        {
                                            for (int i = 0; i < lstOldSiteSutationStdM.Count; i++)
                                            {
                                                SSSSiteModel pSSSSiteModel = lstOldSiteSutationStdM[i];
                                                pSSSSiteModel.Substation_Site.Delete(pSSSSiteModel.FenceId);
                                            }
                                        }
                                        SSSSiteModel pNewSSSSiteModel = new SSSSiteModel();

                                        List<SSSSiteModel> lstNewTSFrameSutationStdM = pNewSSSSiteModel.GetSSSSiteModel(subStationModel.SubstationCodeRefered);
                                        if (lstNewTSFrameSutationStdM.Count > 0)
                                        {
                                            for (int k = 0; k < lstNewTSFrameSutationStdM.Count; k++)
                                            {
                                                SSSSiteModel pSSSSiteModel = lstNewTSFrameSutationStdM[k];
                                                pSSSSiteModel.SubstationCode = subStationModel.SubstationCode;
                                                pSSSSiteModel.Substation_Site.Add();
                                            }
                                        }
                                    }
                                }
                            }
                            break;
                        // The file kind depends on the active rail point: on a YardPoint only
                        // ESStationModel items get a file, on any other type only
                        // ElectricSystemModel items.
                        case EBDEnum.CivilTypes.站后场:
                            // A yard file gets no attachments when it is made.
                            if (navType == EBDEnum.RailPointTypes.YardPoint)
                            {
                                ESStationModel eSStationModel = item as ESStationModel;
                                if (eSStationModel != null)
                                {
                                    fileName = item.Name + ".dgn";
                                    navFileObj = NavFileObject.CreateNavFileObject(civil_item, seedFile, EBDEnum.FileTypes.TwoD, fileName);
                                }
                            }
                            else
                            {
                                // The electric system file collects civil files, then its routes,
                                // then on a turnout rail point the turnout files too.
                                ElectricSystemModel electricSystemModel = item as ElectricSystemModel;
                                if (electricSystemModel != null)
                                {
                                    fileName = item.Name + ".dgn";
                                    navFileObj = NavFileObject.CreateNavFileObject(civil_item, seedFile, EBDEnum.FileTypes.TwoD, fileName);

                                    // Walks every CivilTypes value and keeps each value whose bits
                                    // all lie in the combined mask of 路基, 桥梁, 隧道, 站场, 轨道, 轨枕 and
                                    // 道岔.
                                    foreach (EBDEnum.CivilTypes civilType2 in Enum.GetValues(typeof(EBDEnum.CivilTypes)))
                                    {
                                        // This attaches files of those civil kinds from this node;
                                        // AttachmentCivilFiles chooses model names by the new
                                        // file's FileType.
                                        if ((EBDEnum.CivilTypes.路基 | EBDEnum.CivilTypes.桥梁 | EBDEnum.CivilTypes.隧道 | EBDEnum.CivilTypes.站场 | EBDEnum.CivilTypes.轨道 | EBDEnum.CivilTypes.轨枕 | EBDEnum.CivilTypes.道岔).HasFlag(civilType2))
                                            AttachmentCivilFiles(navFileObj, civilType2);
                                    }
                                    // Codes joined by underscores attach one route each; an empty
                                    // piece is refused inside AttachmentRouteFile.
                                    foreach (string code in electricSystemModel.RouteCode.Split('_'))
                                    {
                                        this.AttachmentRouteFile(navFileObj, code);
                                    }
                                }

                                // Runs even when the item was not an ElectricSystemModel; with no
                                // file made the call returns false at once.
                                if (navType == EBDEnum.RailPointTypes.DaoChaRailPoint)
                                    AttachmentDaoChalFile(navFileObj);
                            }
                            break;
                        // A signal file gets the same civil attachments as the electric system
                        // file, but no route or turnout step.
                        case EBDEnum.CivilTypes.信号:
                            {
                                SignalModel signalModel = item as SignalModel;
                                if (signalModel != null)
                                {
                                    // Set here, but the key-in switch has no 信号 case, so the flag
                                    // has no effect for this type.
                                    isSignalType = true;
                                    fileName = item.Name + ".dgn";
                                    navFileObj = NavFileObject.CreateNavFileObject(civil_item, seedFile, EBDEnum.FileTypes.TwoD, fileName);

                                    foreach (EBDEnum.CivilTypes civilType2 in Enum.GetValues(typeof(EBDEnum.CivilTypes)))
                                    {
                                        if ((EBDEnum.CivilTypes.路基 | EBDEnum.CivilTypes.桥梁 | EBDEnum.CivilTypes.隧道 | EBDEnum.CivilTypes.站场 | EBDEnum.CivilTypes.轨道 | EBDEnum.CivilTypes.轨枕 | EBDEnum.CivilTypes.道岔).HasFlag(civilType2))
                                            AttachmentCivilFiles(navFileObj, civilType2);
                                    }
                                }
                            }
                            break;
                            // A TunnelModel item makes a "-通信" file with route and tunnel
                            // attachments; a CommunicationModel item makes a plain file with route
                            // attachments.
                            case EBDEnum.CivilTypes.附属设施:
                            {
                                TunnelModel tunnelModel=item as TunnelModel;
                                if (tunnelModel != null)
                                {
                                    // Marks the tunnel variant so the key-in step places
                                    // PlaceTEGEquipment rather than PlaceCCBStation.
                                    isSignalType = true;
                                    // For example, item "T1" gives "T1-通信.dgn".
                                    fileName = item.Name + "-通信.dgn";
                                    navFileObj = NavFileObject.CreateNavFileObject(civil_item, seedFile, EBDEnum.FileTypes.TwoD, fileName);
                                    this.AttachmentRouteFile(navFileObj, tunnelModel.RouteCode);
                                    // The tunnel's own milavanCode filters the 隧道 files, so only
                                    // files carrying that code are attached, in both Default and
                                    // Default-3D.
                                    AttachmentTunnelFile(navFileObj, tunnelModel.milavanCode);
                                }

                                else
                                {
                                    CommunicationModel communicationModel =item as CommunicationModel;
                                    if (communicationModel != null)
                                    {
                                        fileName = item.Name + ".dgn";
                                        navFileObj = NavFileObject.CreateNavFileObject(civil_item, seedFile, EBDEnum.FileTypes.TwoD, fileName);

                                        // Attaches one route per underscore-separated code, as in
                                        // the other branches.
                                        foreach (string code in communicationModel.RouteCode.Split('_'))
                                        {
                                            this.AttachmentRouteFile(navFileObj, code);
                                        }
                                    }
                                }

                            }
                                break;
                    }

                    // Only items that produced a file are recorded; the project is saved after
                    // every item either way.
                    if (navFileObj != null)
                    {
                        // The file node takes the item's code and name, so later lookups by code
                        // find it.
                        navFileObj.milavanCode = item.milavanCode;
                        navFileObj.Name = item.Name;
                        // Only for 道岔 files: see the replacement below.
                        if (civilType == EBDEnum.CivilTypes.道岔)
                        {
                            DaoChaModel dchmodel = item as DaoChaModel;
                            // Turnout nodes are keyed by the rail point code rather than the
                            // model's code, so the assignment two lines up is replaced; an item of
                            // another model keeps its own code.
                            if (dchmodel != null)
                                navFileObj.milavanCode = dchmodel.RailPointCode;
                        }
                        // The order here decides which file is opened when createmodel is false,
                        // namely the first one.
                        lstNavFileObjects.Add(navFileObj);
                        // The flags are stored against the file so that the opening loop reads
                        // each file's own values, not the last item's.
                        fileTypeFlags[navFileObj] = new[] { isOCLSectionType, isOCLStationType, isSignalType };
                    }

                    ((KSJNavObject)ProjectManager.Instance.ActiveProject).Save();
                }

              

                // Nothing is opened when no item produced a file.
                if (lstNavFileObjects.Count > 0)
                {
                    // Without createmodel only the first new file is opened and fitted; no content
                    // commands run.
                    if (!createmodel)
                    {
                        // Opening happens only when the path exists on disk.
                        var fullName = lstNavFileObjects.First().GetFullPath();
                        if (File.Exists(fullName))
                        {
                            try
                            {
                                // A failed open is tried once more; if the second try also throws,
                                // the outer catch ends the whole call.
                                Session.Instance.NewDesignFile(fullName);
                            }
                            catch (Exception ex)
                            {
                                Session.Instance.NewDesignFile(fullName);
                            }

                            // The key-in runs synchronously after the file is opened.
                            KSJKeyIn.SynchronizedKeyIn("EBDCmd FitAllView");
                        }
                    }
                    else
                    {
                        // With createmodel each file is opened in turn, and the commands that
                        // build its content run while that file is active.
                        foreach (milavan.BIMDesign.UI.NavFileObject fileobj in lstNavFileObjects)
                        {
                            string fullName = fileobj.GetFullPath();
                            if (File.Exists(fullName))
                            {
                                try
                                {
                                    Session.Instance.NewDesignFile(fullName);
                                }
                                catch (Exception ex)
                                {
                                    Session.Instance.NewDesignFile(fullName);
                                }
                                KSJKeyIn.SynchronizedKeyIn("EBDCmd FitAllView");

                                // Restores the three flags stored for this file; each file added
                                // to the list was stored in the dictionary, so the lookup finds
                                // it.
                                isOCLSectionType = fileTypeFlags[fileobj][0];
                                isOCLStationType = fileTypeFlags[fileobj][1];
                                isSignalType = fileTypeFlags[fileobj][2];
                                // The command list depends only on the civil type passed in, and
                                // on the restored flags for 接触网 and 附属设施; types without a case,
                                // such as 外部配套 or 站后场, only get opened and fitted.
                                switch (civilType)
                                {
                                    case EBDEnum.CivilTypes.线路:
                                        // Each key-in is issued synchronously, so the commands run
                                        // one after another against the file just opened.
                                        KSJKeyIn.SynchronizedKeyIn("EBDPSCmd ImportRouteModel");
                                        break;
                                    case EBDEnum.CivilTypes.隧道:
                                        KSJKeyIn.SynchronizedKeyIn("EBDPSCmd ImportTunnelModel");
                                        break;
                                    case EBDEnum.CivilTypes.桥梁:
                                        KSJKeyIn.SynchronizedKeyIn("EBDPSCmd ImportBridgeModel");
                                        break;
                                    case EBDEnum.CivilTypes.轨枕:
                                        KSJKeyIn.SynchronizedKeyIn("EBDPSCmd ImportSleeperModel");
                                        break;
                                    case EBDEnum.CivilTypes.轨道:
                                        KSJKeyIn.SynchronizedKeyIn("EBDPSCmd ImportTraclRailModel");
                                        break;
                                    case EBDEnum.CivilTypes.道岔:
                                        KSJKeyIn.SynchronizedKeyIn("EBDPSCmd CreateDaoChaModel");
                                        break;
                                    case EBDEnum.CivilTypes.路基:
                                        KSJKeyIn.SynchronizedKeyIn("EBDPSCmd ImportSubgradeModel");
                                        break;
                                    // Eight placement commands run in this fixed order for every
                                    // substation file.
                                    case EBDEnum.CivilTypes.设备设施:
                                        KSJKeyIn.SynchronizedKeyIn("EBDSubStationCmd PlaceOutSideEquipment");
                                        KSJKeyIn.SynchronizedKeyIn("EBDSubStationCmd PlaceWireway");
                                        KSJKeyIn.SynchronizedKeyIn("EBDSubStationCmd PlaceGroundGrid");
                                        KSJKeyIn.SynchronizedKeyIn("EBDSubStationCmd PlaceIndoorEquipment");
                                        KSJKeyIn.SynchronizedKeyIn("EBDSubStationCmd PlaceDitch");
                                        KSJKeyIn.SynchronizedKeyIn("EBDSubStationCmd PlaceRack");
                                        KSJKeyIn.SynchronizedKeyIn("EBDSubStationCmd PlaceRoad");
                                        KSJKeyIn.SynchronizedKeyIn("EBDSubStationCmd PlaceCable");
                                        break;

                                    case EBDEnum.CivilTypes.接触网:
                                        // The file's own item decides: preconfiguration, station
                                        // or section commands.
                                        if (isOCLSectionType)
                                        {
                                            KSJKeyIn.SynchronizedKeyIn("EBDOCLCmd CreateOCLPreconfiguration");
                                        }
                                        else
                                        {
                                            if (isOCLStationType)
                                            {
                                                KSJKeyIn.SynchronizedKeyIn("EBDOCLCmd CreateOCLStationModels");
                                                KSJKeyIn.SynchronizedKeyIn("EBDOCLCmd CreateOCLTunnelSectionModels");
                                                KSJKeyIn.SynchronizedKeyIn("EBDOCLCmd CreateOCLStationCatenary");
                                            }
                                            else
                                            {
                                                KSJKeyIn.SynchronizedKeyIn("EBDOCLCmd CreateOCLSectionModels");
                                                KSJKeyIn.SynchronizedKeyIn("EBDOCLCmd CreateOCLTunnelSectionModels");
                                                KSJKeyIn.SynchronizedKeyIn("EBDOCLCmd CreateOCLSectionCatenary");
                                            }
                                        }
                                        break;

                                   
                                    // The tunnel variant gets PlaceTEGEquipment; a communication
                                    // file gets PlaceCCBStation.
                                    case EBDEnum.CivilTypes.附属设施:
                                        if (isSignalType)
                                        {
                                            KSJKeyIn.SynchronizedKeyIn("EBDCommunicationCmd PlaceTEGEquipment");
                                        }
                                        else
                                        {
                                            KSJKeyIn.SynchronizedKeyIn("EBDCommunicationCmd PlaceCCBStation");
                                        }

                                        break;
                                  
                                    default:
                                        break;
                                }

                            }
                        }
                    }
                   
                }
            }
            catch (Exception ex)
            {
                // The error goes only to the debug message channel; nothing is rethrown, and the
                // caller cannot tell that processing stopped.
                MessageCenter.Instance.ShowDebugMessage(ex.Message, ex.Message,false);
            }
        }

        /// <summary>
        /// 添加《设备安装图》
        /// </summary>
        /// <param name="packageTypes">包括的专业</param>
        public NavFileObject AddCivilPackageObject(EBDEnum.FileTypes fileType, EBDEnum.CivilTypes packageTypes)
        {
            // Returns null when the package folder cannot be found or created.
            NavFolderObject packageFolder = ProjectManager.Instance.GetOrCreatePackageFolder();
            if (packageFolder == null) return null;

            // Every file type except ThreeD keeps the two-dimensional seed.
            string seedFile = EBDSystem.Instance.OpenRailTwoSeedFile;
            // A ThreeD package gets the three-dimensional seed and every other type the
            // two-dimensional seed.
            if (fileType == EBDEnum.FileTypes.ThreeD)
                seedFile = EBDSystem.Instance.OpenRailThreeDSeedFile;
            // The file name is the file type's description plus ".dgn", so a second package of the
            // same type gets the same name.
            string newDgnFileName = KSJEnum.GetDescrption(fileType) + ".dgn";
            // A null result, when no file node is made, ends the method with null before any
            // attachment.
            NavFileObject newFileObj = NavFileObject.CreateNavFileObject(packageFolder, seedFile, fileType, newDgnFileName);

            if (newFileObj == null) return null;

            // Each CivilTypes value whose bits are all set in packageTypes is attached: 路基|桥梁
            // attaches both folders, and types absent from this rail point are skipped because
            // AttachmentCivilFiles returns false for them.
            foreach (EBDEnum.CivilTypes civilType in Enum.GetValues(typeof(EBDEnum.CivilTypes)))
            {
                if (packageTypes.HasFlag(civilType))
                    AttachmentCivilFiles(newFileObj, civilType);
            }            

            ((KSJNavObject)ProjectManager.Instance.ActiveProject).Save();

            // The project is saved before the new file node is returned, even when no civil files
            // were attached.
            return newFileObj;
        }

		#region 其他

		/// <summary>
		/// 设置工点的界面属性
		/// </summary>
		/// <param name="railPointInfo"></param>
        public void SetPropertyFrom(RailPointInfo railPointInfo)
        {
            // Copies every shown field of the RailPointInfo; a null argument throws on this first
            // line.
            this.RailPointName = railPointInfo.RailPointName;
            this.RailPointType = railPointInfo.RailPointType;
            this.StartStation = railPointInfo.StartStation;
            this.EndStation = railPointInfo.EndStation;
            // The rail point ID becomes the node's milavanCode, the key the code lookups use.
            this.milavanCode = railPointInfo.RailPointID;
            this.SortId = railPointInfo.SortId;
        }


        /// <summary>
        /// True when this rail point's folder for the civil type holds a file node whose full path
        /// matches exactly; the disk is not checked.
        /// </summary>
        public bool FileExist(EBDEnum.CivilTypes civilType, string fullFileName)
        {
            var file = GetNavFileObjectFromFileName(civilType, fullFileName);
            if (file != null)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Returns a new empty list when this node has no child of the given civil type, so callers
        /// can test Count without a null check.
        /// </summary>
        public List<NavFileObject> GetNavFileObjectFromCivilType(EBDEnum.CivilTypes civilType)
        {
            List<NavFileObject> lstNavFileObjects = new List<NavFileObject>();
            NavCivilItemObject civil_item = null;
            List<NavCivilItemObject> childs = this.GetChildrenByType<NavCivilItemObject>();
            if (childs != null && childs.Count > 0)
            {
                // Takes the first child with that civil type; a second child of the same type is
                // never searched.
                civil_item = childs.Find(arg => arg.CivilType == civilType);
            }

            if (civil_item == null)
                return lstNavFileObjects;

            // Only direct NavFileObject children of that civil node are returned, not files in
            // deeper folders.
            lstNavFileObjects = civil_item.GetChildrenByType<NavFileObject>();
            return lstNavFileObjects;
        }
        /// <summary>
        /// Returns the first file node of the civil type whose full path equals fullFileName, or
        /// null.
        /// </summary>
        public NavFileObject GetNavFileObjectFromFileName(EBDEnum.CivilTypes civilType, string fullFileName)
        {
          List<NavFileObject> fileObjects= GetNavFileObjectFromCivilType(civilType);
            if (fileObjects!=null && fileObjects.Count > 0)
            {
                foreach (var item in fileObjects)
                {
                    // Entries without a file name are skipped before their full path is built.
                    if (string.IsNullOrEmpty(item.FileName))
                        continue;
                    // Plain string equality, so a difference only in letter case or separator
                    // style is no match.
                    if (item.GetFullPath() == fullFileName)
                        return item;
                }
            }
            return null;
        }
        
        /// <summary>
        /// Looks up the file that is open in the session among this rail point's files of the given
        /// civil type; null when it belongs elsewhere.
        /// </summary>
        public NavFileObject GetNavFileObjectFromActiveDgnFile(EBDEnum.CivilTypes civilType)
        {
            string activeDgnFile=Session.Instance.GetActiveDgnFile().GetFileName();
            return GetNavFileObjectFromFileName(civilType, activeDgnFile);
        }

        /// <summary>
        /// Returns the first file node of the civil type with this code, or null; a null or empty
        /// code never matches, since entries with empty codes are skipped.
        /// </summary>
        public NavFileObject GetNavFileObjectFromMILAVANCode(EBDEnum.CivilTypes civilType, string milavanCode)
        {
            List<NavFileObject> fileObjects = GetNavFileObjectFromCivilType(civilType);
            if (fileObjects != null && fileObjects.Count > 0)
            {
                foreach (var item in fileObjects)
                {
                    if (string.IsNullOrEmpty(item.milavanCode))
                        continue;
                    if (item.milavanCode == milavanCode)
                        return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Adds every folder below navFolder, but not navFolder itself, to lstFolder; a null list
        /// makes it return without doing anything.
        /// </summary>
        public void GetAllFolder(NavFolderObject navFolder,ref List<NavFolderObject> lstFolder)
        {
            if (lstFolder == null)
                return;
             // Direct children are added before recursing, so the order is all first-level
             // folders, then the first child's subfolders at every depth, then the second child's.
             List<NavFolderObject> childs = navFolder.GetChildrenByType<NavFolderObject>();
             lstFolder.AddRange(childs);
             foreach (var item in childs)
             {
                 this.GetAllFolder(item,ref lstFolder);
             }
        }
        #endregion
		#endregion
	}
}

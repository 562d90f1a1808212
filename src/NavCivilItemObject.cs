/*
 * Folder node for one civil item type in the project explorer tree. Its display name, folder name
 * and sort priority all come from its CivilTypes value. Only the ModelFolder type offers an
 * action: a key-in action that, when invoked, sends a command line built from the action's key-in
 * text and the node's SyncId.
 */
using System.Collections.Generic;
using KSJ.SDK.PlatformNET.Enum;
using milavan.BIMDesign.Core.EBDEnum;
using KSJ.SDK.UI.Explorer;
using KSJ.SDK.MstnNet;

namespace milavan.BIMDesign.UI
{
    public class NavCivilItemObject : NavFolderObject
	{
        public NavCivilItemObject() : base()
        { }

        public NavCivilItemObject(KSJNavObject parent, CivilTypes itemType) : base(parent, FolderTypes.Folder, true)
        {
            CivilType = itemType;
        }

        /// <summary>
        /// 类型
        /// </summary>
        public CivilTypes CivilType { get; set; }

        public override string GetIconName()
        {
            return base.GetIconName();
        }

        public override string GetName()
        {
            // GetName and DirectoryName make the same KSJEnum.GetDescrption call, so the shown
            // label and the folder name stay the same.
            return KSJEnum.GetDescrption<CivilTypes>(CivilType);
        }
        public override string DirectoryName()
        {
            return KSJEnum.GetDescrption<CivilTypes>(CivilType);
        }

        public override IList<KSJNavAction> GetActionList()
        {
            var actionList = new List<KSJNavAction>();
            // Every other CivilTypes value gets an empty list, so those folders show no actions.
            if (CivilType == CivilTypes.ModelFolder)
            {
                KSJNavAction insert3D = new KSJKeyInNavAction("导入模型", "EBDUICmd ImportFile", this, "ImportFile", 99, 0);
                actionList.Add(insert3D);
            }
            return actionList;
        }

        public override int Priority
        {
            // Nodes sort by the enum's numeric value, so reordering the CivilTypes members
            // reorders the folders.
            get { return (int)CivilType; }// 顺序 通过 enum
        }
    }

    public sealed class KSJKeyInNavAction : KSJNavAction
    {
        /// <summary>
        /// The static KeyInCommand is handed to the base as the callback because C# does not allow
        /// instance members in a base-constructor call; the instance's KeyIn is read back from the
        /// sender when the action runs.
        /// </summary>
        public KSJKeyInNavAction(string name, string keyIn, KSJNavObject actionProvider,
            string imageName = "", int group = -1, int groupPriority = -1)
            : base(name, KeyInCommand, actionProvider, imageName, group, groupPriority)
        {
            KeyIn = keyIn;
        }

        public string KeyIn
        {
            get;
            private set;
        }

        private static void KeyInCommand(KSJNavAction sender, KSJNavObject actionProvider)
        {
            KSJKeyInNavAction action = sender as KSJKeyInNavAction;
            if (action == null || string.IsNullOrEmpty(action.KeyIn))
            {
                return;
            }
            // For example, key-in "EBDUICmd ImportFile" on a node whose SyncId is 42 sends
            // "EBDUICmd ImportFile 42".
            KSJKeyIn.KeyIn(string.Format("{0} {1}", action.KeyIn, actionProvider.SyncId));
        }
    }
}

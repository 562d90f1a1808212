/*
 * Provides process-wide singletons and file names. EBDSystem resolves the user data directory and
 * a Templates folder beside the loaded assembly, and ResourceFiles supplies the names combined
 * with those paths. Database reads its connection ini from AppDataPath. MessageCenter writes each
 * message to the console and can also show it in a message box.
 */
namespace milavan.BIMDesign.Core
{
    using System;
    using System.IO;
    using System.Windows.Forms;
    using Bentley.DgnPlatformNET.Elements;
    using milavan.BIMDesign.Core.Resource;

    /// <summary>
    /// 系统路径：用户的数据目录（设计参数 milavanBIMDesign.ini）与随程序发布的模板
    /// </summary>
    public sealed class EBDSystem
    {
        public static EBDSystem Instance { get; } = new EBDSystem();

        /// <summary>
        /// This is settable, and Database reads it on each connection, so changing it points later
        /// statements at another ini.
        /// </summary>
        public string AppDataPath { get; set; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "milavan", "milavanBIMDesign");

        public string AppDataTemplatesPath
        {
            // Resolved from the assembly's file location rather than AppDataPath, so the seed
            // files are looked up next to the installed DLL.
            get { return Path.Combine(Path.GetDirectoryName(typeof(EBDSystem).Assembly.Location), "Templates"); }
        }

        public string OpenRailTwoSeedFile
        {
            get { return Path.Combine(AppDataTemplatesPath, ResourceFiles.TwoDSeed); }
        }

        public string OpenRailThreeDSeedFile
        {
            get { return Path.Combine(AppDataTemplatesPath, ResourceFiles.ThreeDSeed); }
        }
    }

    /// <summary>
    /// 消息中心：消息写到控制台，需要时弹出提示
    /// </summary>
    public sealed class MessageCenter
    {
        public static MessageCenter Instance { get; } = new MessageCenter();

        public void ShowInfoMessage(string brief, string detail, bool openAlert)
        {
            Show("Info", brief, detail, openAlert);
        }

        public void ShowDebugMessage(string brief, string detail, bool openAlert)
        {
            Show("Debug", brief, detail, openAlert);
        }

        /// <summary>
        /// The console line is always written. The modal box appears only when openAlert is true,
        /// with detail as its text and brief as its caption.
        /// </summary>
        private static void Show(string kind, string brief, string detail, bool openAlert)
        {
            Console.WriteLine("{0}: {1} {2}", kind, brief, detail);
            if (openAlert)
            {
                MessageBox.Show(detail, brief);
            }
        }
    }

    public static class ElementUtil
    {
        public static string LevelName(Element element)
        {
            return element.LevelName;
        }
    }
}

namespace milavan.BIMDesign.Core.Resource
{
    /// <summary>
    /// 随程序发布的文件名称
    /// </summary>
    public static class ResourceFiles
    {
        public const string DesignIni = "milavanBIMDesign.ini";
        public const string TwoDSeed = "OpenRailSeed2d.dgn";
        public const string ThreeDSeed = "OpenRailSeed3d.dgn";
    }
}

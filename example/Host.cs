// The CAD host's part, played here: it loads the add-in as the host does (the class with
// AddInAttribute, its IntPtr constructor, Run), opens the design file named on the command line,
// and runs the message loop while a window of the add-in is open.
namespace Example
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Threading;
    using System.Windows.Forms;
    using Bentley.MstnPlatformNET;

    public static class Host
    {
        public static AddIn Load(string assemblyFile)
        {
            Type type = Assembly.LoadFrom(assemblyFile).GetTypes().First(t => t.GetCustomAttribute<AddInAttribute>() != null);
            var addIn = (AddIn)Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { IntPtr.Zero }, null);
            type.GetMethod("Run", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(addIn, new object[] { new string[0] });
            return addIn;
        }

        [STAThread]
        public static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: Example.exe <design file>");
                return 1;
            }
            Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "milavan.BIMDesign.UI.dll"));
            Session.Instance.NewDesignFile(Path.GetFullPath(args[0]));
            while (Application.OpenForms.Count > 0)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            return 0;
        }
    }
}

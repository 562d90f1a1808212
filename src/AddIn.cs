namespace milavan.BIMDesign.UI
{
    using Bentley.MstnPlatformNET;
    using milavan.BIMDesign.Core;
    using KSJ.SDK.MstnNet;

    /// <summary>
    /// Addin.
    /// </summary>
    [AddInAttribute(MdlTaskID = "EBDUICommand")]
    internal sealed class AddIn : Bentley.MstnPlatformNET.AddIn
    {
        /// <summary>
        /// Gets AddinCommand.
        /// </summary>
        public static AddIn Addin;

        /// <summary>
        /// Initializes a new instance of the <see cref="AddIn"/> class.
        /// Constructor.
        /// </summary>
        /// <param name="mdlDesc">The MDL description.</param>
        private AddIn(System.IntPtr mdlDesc) : base(mdlDesc)
        {
            // The static field points at the single instance once the host has constructed it;
            // nothing reads it before then.
            Addin = this;
        }

        /// <summary>
        /// Run Addin.
        /// </summary>
        /// <param name="commandLine">The command line.</param>
        /// <returns>A int.</returns>
        protected override int Run(string[] commandLine)
        {
            ReloadEvent += new ReloadEventHandler(MSCEAddinCommand_ReloadEvent);
            UnloadedEvent += new UnloadedEventHandler(MSCEAddinCommand_UnloadedEvent);

            /* 每次打开dgn，都会触发
             */
            NewDesignFileEvent += (sender, eventArgs) =>
            {
                // The event fires for every design file open, so only the after-open phase is
                // handled here.
                if (eventArgs.WhenCode == NewDesignFileEventArgs.When.AfterDesignFileOpen)
                {
                    // A drawing opened while no project is active and no initial open is pending
                    // leaves the explorer untouched.
                    if (ProjectManager.Instance.InitialOpenProcess || ProjectManager.Instance.ActiveProject != null)
                    {
                        // 作为打开工程的标志，进行项目的加载和显示
                        if (ProjectManager.Instance.MainForm == null)
                        {
                            // 显示工程树
                            KSJKeyIn.SynchronizedKeyIn("EBDUICmd Toggle");

                            // The tree is toggled on before the project loads from the opened
                            // file's name; the load runs only when no main form exists yet.
                            ProjectManager.Instance.LoadProjectFromDGNFile(eventArgs.Name);
                        }
                        else
                        {
                            // With the explorer already built, opening another drawing only shows
                            // it again instead of reloading the project.
                            ProjectManager.Instance.RedisplayToggleExplorer();
                        }
                        // Cleared after either branch so later opens depend only on whether a
                        // project is active.
                        ProjectManager.Instance.InitialOpenProcess = false;
                    }
                }
            };

            // Handlers stay registered after Run returns; zero reports a successful start to the
            // host.
            return 0;
        }

        /// <summary>
        /// MSCE Addin Reload Event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="eventArgs">The eventArgs.</param>
        private void MSCEAddinCommand_ReloadEvent(Bentley.MstnPlatformNET.AddIn sender, ReloadEventArgs eventArgs)
        {
        }

        /// <summary>
        /// Unloaded Event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="eventArgs">The eventArgs.</param>
        private void MSCEAddinCommand_UnloadedEvent(Bentley.MstnPlatformNET.AddIn sender, UnloadedEventArgs eventArgs)
        {
        }

        /// <summary>
        /// Called when the add-in is unloading.
        /// </summary>
        /// <param name="eventArgs">The unloading event data.</param>
        protected override void OnUnloading(UnloadingEventArgs eventArgs)
        {
            base.OnUnloading(eventArgs);
        }

        /// <summary>
        /// Gets the ResourceManager.
        /// </summary>
        private static System.Resources.ResourceManager resourceManager
        {
            get
            {
                return milavan.BIMDesign.UI.Properties.Resources.ResourceManager;
            }
        }
    }
}

// Stand-in for the CAD host (Bentley.MstnPlatformNET): it lets the add-in run and nothing more.
// The host keeps the add-ins it has loaded, makes a design file the active one and tells every
// add-in so, and runs key-ins through the key-in table (commands.xml) embedded in an add-in.
namespace Bentley.MstnPlatformNET
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Xml.Linq;
    using Bentley.DgnPlatformNET;
    using Bentley.DgnPlatformNET.Elements;

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddInAttribute : Attribute
    {
        public string MdlTaskID { get; set; }
    }

    public delegate void ReloadEventHandler(AddIn sender, ReloadEventArgs eventArgs);

    public delegate void UnloadedEventHandler(AddIn sender, UnloadedEventArgs eventArgs);

    public delegate void NewDesignFileEventHandler(AddIn sender, NewDesignFileEventArgs eventArgs);

    public class ReloadEventArgs : EventArgs { }

    public class UnloadedEventArgs : EventArgs { }

    public class UnloadingEventArgs : EventArgs { }

    public class NewDesignFileEventArgs : EventArgs
    {
        public enum When
        {
            AfterDesignFileOpen
        }

        public When WhenCode { get; internal set; }

        public string Name { get; internal set; }
    }

    public abstract class AddIn
    {
        internal static readonly List<AddIn> Loaded = new List<AddIn>();

        protected AddIn(IntPtr mdlDesc)
        {
            Loaded.Add(this);
        }

        public event ReloadEventHandler ReloadEvent;

        public event UnloadedEventHandler UnloadedEvent;

        public event NewDesignFileEventHandler NewDesignFileEvent;

        protected abstract int Run(string[] commandLine);

        protected virtual void OnUnloading(UnloadingEventArgs eventArgs)
        {
        }

        internal void OnNewDesignFile(NewDesignFileEventArgs eventArgs)
        {
            NewDesignFileEvent?.Invoke(this, eventArgs);
        }

        /// <summary>
        /// Runs the key-in when this add-in's key-in table declares it; the handler gets the rest
        /// of the text.
        /// </summary>
        internal bool KeyIn(string keyIn)
        {
            Assembly assembly = GetType().Assembly;
            string table = assembly.GetManifestResourceNames().FirstOrDefault(name => name.EndsWith("commands.xml"));
            if (table == null)
            {
                return false;
            }
            XDocument document;
            using (var stream = assembly.GetManifestResourceStream(table))
            {
                document = XDocument.Load(stream);
            }
            string text = string.Join(" ", keyIn.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
            foreach (XElement handler in document.Descendants("KeyinHandler"))
            {
                string words = (string)handler.Attribute("Keyin");
                if (!text.Equals(words, StringComparison.OrdinalIgnoreCase)
                    && !text.StartsWith(words + " ", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                string function = (string)handler.Attribute("Function");
                int dot = function.LastIndexOf('.');
                MethodInfo method = assembly.GetType(function.Substring(0, dot))
                    .GetMethod(function.Substring(dot + 1), BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
                try
                {
                    method.Invoke(null, new object[] { text.Substring(words.Length).Trim() });
                }
                catch (TargetInvocationException e)
                {
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
                return true;
            }
            return false;
        }
    }

    public sealed class Session
    {
        private DgnFile mActiveDgnFile;

        public static Session Instance { get; } = new Session();

        public DgnFile GetActiveDgnFile()
        {
            return mActiveDgnFile;
        }

        /// <summary>
        /// Makes the file the active one and tells every loaded add-in that it is open.
        /// </summary>
        public void NewDesignFile(string fileName)
        {
            mActiveDgnFile = new DgnFile(fileName);
            var eventArgs = new NewDesignFileEventArgs { WhenCode = NewDesignFileEventArgs.When.AfterDesignFileOpen, Name = fileName };
            foreach (AddIn addIn in AddIn.Loaded.ToList())
            {
                addIn.OnNewDesignFile(eventArgs);
            }
        }

        /// <summary>
        /// A key-in that no loaded add-in declares is reported as unknown and skipped.
        /// </summary>
        internal void KeyIn(string keyIn)
        {
            if (!AddIn.Loaded.ToList().Any(addIn => addIn.KeyIn(keyIn)))
            {
                Console.Error.WriteLine("Unknown command: " + keyIn);
            }
        }

        /// <summary>
        /// There is no view to click in: an element is located from the active design file.
        /// </summary>
        internal Element LocateElement(string prompt)
        {
            Console.WriteLine(prompt);
            return mActiveDgnFile?.Elements.FirstOrDefault();
        }
    }
}

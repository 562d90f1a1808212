// Replacement for the KSJ.SDK explorer library (KSJ.SDK.UI.Explorer): the navigation tree, its
// actions, and the project file that keeps the whole tree (XML: each node's type and its public
// read/write values, children nested).
namespace KSJ.SDK.UI.Explorer
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Globalization;
    using System.Linq;
    using System.Reflection;
    using System.Windows.Forms;
    using System.Xml.Linq;

    public interface IImageProvider
    {
        Image GetImageFromKey(string imageKey);
    }

    public interface IDisplayUIProvider
    {
    }

    public interface ISaveProvider
    {
        KSJRootNavObject Load(string fileName);

        void Save(KSJRootNavObject root);
    }

    public delegate void KSJNavActionHandler(KSJNavAction sender, KSJNavObject actionProvider);

    public class KSJNavAction
    {
        private readonly KSJNavActionHandler mHandler;

        public KSJNavAction(string name, KSJNavActionHandler handler, KSJNavObject actionProvider,
            string imageName = "", int group = -1, int groupPriority = -1)
        {
            mHandler = handler;
            Name = name;
            ActionProvider = actionProvider;
            ImageName = imageName;
            Group = group;
            GroupPriority = groupPriority;
        }

        public string Name { get; }

        public KSJNavObject ActionProvider { get; }

        public string ImageName { get; }

        public int Group { get; }

        public int GroupPriority { get; }

        public void Execute()
        {
            mHandler(this, ActionProvider);
        }
    }

    public abstract class KSJNavObject
    {
        private readonly List<KSJNavObject> mChildren = new List<KSJNavObject>();

        /// <summary>
        /// False for a node built with a parent until the tree's next save runs its OnCreate.
        /// </summary>
        private bool mCreated = true;

        protected KSJNavObject()
        {
        }

        protected KSJNavObject(KSJNavObject parent)
        {
            parent.AddChild(this);
            SyncId = Root.AllSyncIds().Max() + 1;
            mCreated = false;
        }

        public KSJNavObject Parent { get; private set; }

        public int SyncId { get; set; }

        public bool Active { get; set; }

        public string Name { get; set; }

        public TreeNode TreeNode { get; set; }

        public virtual int Priority
        {
            get { return 0; }
        }

        public virtual bool ActiveTreeNode
        {
            get { return false; }
        }

        public virtual IImageProvider ImageProvider
        {
            get { return Parent?.ImageProvider; }
        }

        public virtual IDisplayUIProvider DisplayUIProvider
        {
            get { return Parent?.DisplayUIProvider; }
        }

        internal KSJNavObject Root
        {
            get { return Parent == null ? this : Parent.Root; }
        }

        internal IList<KSJNavObject> Children
        {
            get { return mChildren; }
        }

        public virtual string GetIconName()
        {
            return string.Empty;
        }

        public virtual string GetName()
        {
            return Name ?? string.Empty;
        }

        public virtual IList<KSJNavAction> GetActionList()
        {
            return new List<KSJNavAction>();
        }

        public virtual void OnDbClicked()
        {
        }

        public List<T> GetChildrenByType<T>()
        {
            return mChildren.OfType<T>().ToList();
        }

        public KSJNavObject GetNavObjectBySyncId(string syncId)
        {
            int id;
            return int.TryParse(syncId, out id) ? Find(id) : null;
        }

        /// <summary>
        /// Saves the tree's root, after the nodes built since the last save are created.
        /// </summary>
        public void Save()
        {
            KSJNavObject root = Root;
            root.Create();
            var navRoot = root as KSJRootNavObject;
            if (navRoot != null && !string.IsNullOrEmpty(navRoot.FileName))
            {
                navRoot.SaveProvider.Save(navRoot);
            }
        }

        /// <summary>
        /// Takes the node out of its parent.
        /// </summary>
        public void Remove()
        {
            Parent?.mChildren.Remove(this);
            Parent = null;
        }

        protected virtual void OnCreate()
        {
        }

        internal void AddChild(KSJNavObject child)
        {
            mChildren.Add(child);
            child.Parent = this;
        }

        private IEnumerable<int> AllSyncIds()
        {
            return new[] { SyncId }.Concat(mChildren.SelectMany(child => child.AllSyncIds()));
        }

        private KSJNavObject Find(int syncId)
        {
            return SyncId == syncId ? this : mChildren.Select(child => child.Find(syncId)).FirstOrDefault(found => found != null);
        }

        private void Create()
        {
            if (!mCreated)
            {
                mCreated = true;
                OnCreate();
            }
            foreach (KSJNavObject child in mChildren.ToList())
            {
                child.Create();
            }
        }
    }

    public class KSJRootNavObject : KSJNavObject
    {
        public KSJRootNavObject()
        {
        }

        public KSJRootNavObject(string fileName)
        {
            FileName = fileName;
        }

        public string FileName { get; set; }

        public ISaveProvider SaveProvider
        {
            get { return new XmlSaveProvider(); }
        }
    }

    internal sealed class XmlSaveProvider : ISaveProvider
    {
        public KSJRootNavObject Load(string fileName)
        {
            var root = (KSJRootNavObject)Read(XDocument.Load(fileName).Root);
            root.FileName = fileName;
            return root;
        }

        public void Save(KSJRootNavObject root)
        {
            new XDocument(Write(root)).Save(root.FileName);
        }

        private static XElement Write(KSJNavObject node)
        {
            var element = new XElement("Node", new XAttribute("Type", node.GetType().FullName));
            foreach (PropertyInfo property in Values(node.GetType()))
            {
                object value = property.GetValue(node);
                if (value != null)
                {
                    element.SetAttributeValue(property.Name, Convert.ToString(value, CultureInfo.InvariantCulture));
                }
            }
            element.Add(node.Children.Select(Write));
            return element;
        }

        private static KSJNavObject Read(XElement element)
        {
            string typeName = (string)element.Attribute("Type");
            Type type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(typeName)).First(t => t != null);
            var node = (KSJNavObject)Activator.CreateInstance(type);
            foreach (PropertyInfo property in Values(type))
            {
                XAttribute attribute = element.Attribute(property.Name);
                if (attribute != null)
                {
                    property.SetValue(node, property.PropertyType.IsEnum
                        ? Enum.Parse(property.PropertyType, attribute.Value)
                        : Convert.ChangeType(attribute.Value, property.PropertyType, CultureInfo.InvariantCulture));
                }
            }
            foreach (XElement child in element.Elements("Node"))
            {
                node.AddChild(Read(child));
            }
            return node;
        }

        /// <summary>
        /// The public read/write strings, numbers, enums and bools of a node.
        /// </summary>
        private static IEnumerable<PropertyInfo> Values(Type type)
        {
            return type.GetProperties().Where(p => p.GetSetMethod() != null && p.GetIndexParameters().Length == 0
                && (p.PropertyType.IsPrimitive || p.PropertyType.IsEnum || p.PropertyType == typeof(string)));
        }
    }
}

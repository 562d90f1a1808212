// Replacement for the KSJ.SDK platform library (KSJ.SDK.PlatformNET): enum descriptions, the INI
// file (handed on to the ini-parser package), and the property-grid and element-locate helpers.
namespace KSJ.SDK.PlatformNET.Enum
{
    using System.ComponentModel;
    using System.Reflection;

    public static class KSJEnum
    {
        /// <summary>
        /// The member's [Description], else its name.
        /// </summary>
        public static string GetDescrption<T>(T value)
        {
            FieldInfo field = typeof(T).GetField(value.ToString());
            DescriptionAttribute description = field?.GetCustomAttribute<DescriptionAttribute>();
            return description?.Description ?? value.ToString();
        }
    }
}

namespace KSJ.SDK.PlatformNET.Extension
{
    using System.IO;
    using System.Linq;
    using System.Text;
    using IniParser;
    using IniParser.Model;

    public class KSJIniFile
    {
        private readonly string mFileName;

        public KSJIniFile(string fileName)
        {
            mFileName = fileName;
        }

        public string ReadValue(string section, string key)
        {
            return Read()[section]?[key] ?? string.Empty;
        }

        public void WriteValue(string section, string key, string value)
        {
            IniData data = Read();
            data.Sections.AddSection(section);
            data[section][key] = value ?? string.Empty;
            Write(data);
        }

        public string[] GetAllSections()
        {
            return Read().Sections.Select(s => s.SectionName).ToArray();
        }

        public void RemoveSection(string section)
        {
            IniData data = Read();
            data.Sections.RemoveSection(section);
            Write(data);
        }

        public void Clear()
        {
            Write(new IniData());
        }

        private static FileIniDataParser Parser()
        {
            var parser = new FileIniDataParser();
            // Only a line that starts with '#' is a comment, so values may hold ';'.
            parser.Parser.Configuration.CommentString = "#";
            return parser;
        }

        private IniData Read()
        {
            return File.Exists(mFileName) ? Parser().ReadFile(mFileName, Encoding.UTF8) : new IniData();
        }

        private void Write(IniData data)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(mFileName)));
            Parser().WriteFile(mFileName, data, new UTF8Encoding(false));
        }
    }
}

namespace KSJ.SDK.PlatformNET.Helper
{
    using System;
    using System.ComponentModel;
    using System.Reflection;
    using System.Windows.Forms;
    using Bentley.DgnPlatformNET.Elements;
    using Bentley.MstnPlatformNET;

    public static class KSJUITypeEditorHelper
    {
        /// <summary>
        /// The property grid that owns a grid item's context, null when there is none.
        /// </summary>
        public static PropertyGrid GetPropertyGrid(ITypeDescriptorContext context)
        {
            for (Type type = context?.GetType(); type != null; type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (typeof(PropertyGrid).IsAssignableFrom(field.FieldType))
                    {
                        return (PropertyGrid)field.GetValue(context);
                    }
                }
            }
            return null;
        }
    }

    public static class KSJSelectElementsHelper
    {
        /// <summary>
        /// Asks the host to locate one element and hands it, with the context, to the callback.
        /// </summary>
        public static void SelectSingleElement(ITypeDescriptorContext context, Func<object, Element, bool> selected, string hint)
        {
            Element element = Session.Instance.LocateElement(hint);
            if (element != null)
            {
                selected(context, element);
            }
        }
    }
}

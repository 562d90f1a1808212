// Stand-in for the CAD host's design-file API (Bentley.DgnPlatformNET). A design file here is a
// small text file, one record a line, its fields split by tabs:
//   model    <name>                               a model of the file
//   ref      <model> <file> <model of that file>  a reference attachment made to a model
//   element  <level> <colour>                     an element
// Nothing parses real DGN.
namespace Bentley.DgnPlatformNET
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using Bentley.DgnPlatformNET.Elements;

    public class DgnModelRef
    {
    }

    public class DgnFile
    {
        private readonly string mFileName;

        internal DgnFile(string fileName)
        {
            mFileName = fileName;
            Records = File.ReadAllLines(fileName).Where(line => line.Length > 0).Select(line => line.Split('\t')).ToList();
        }

        internal List<string[]> Records { get; }

        internal List<string> Models
        {
            get { return Records.Where(r => r[0] == "model").Select(r => r[1]).ToList(); }
        }

        internal IEnumerable<Element> Elements
        {
            get { return Records.Where(r => r[0] == "element").Select(r => new Element(r[1], uint.Parse(r[2]))); }
        }

        public int DefaultModelId
        {
            get { return 0; }
        }

        public string GetFileName()
        {
            return mFileName;
        }

        public DgnModelRef FindLoadedModelById(int modelId)
        {
            return modelId >= 0 && modelId < Models.Count ? new DgnModelRef() : null;
        }

        internal void Save()
        {
            File.WriteAllLines(mFileName, Records.Select(r => string.Join("\t", r)));
        }
    }

    public sealed class ElementPropertiesGetter : IDisposable
    {
        private readonly Element mElement;

        public ElementPropertiesGetter(Element element)
        {
            mElement = element;
        }

        public uint Color
        {
            get { return mElement.Color; }
        }

        public void Dispose()
        {
        }
    }
}

namespace Bentley.DgnPlatformNET.Elements
{
    public class Element
    {
        internal Element(string levelName, uint color)
        {
            LevelName = levelName;
            Color = color;
        }

        public string LevelName { get; }

        internal uint Color { get; }
    }
}

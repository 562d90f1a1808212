// Replacement for the KSJ.SDK host helpers (KSJ.SDK.MstnNet): key-ins sent through the host, and
// reference attachments recorded in the host stand-in's design files.
namespace KSJ.SDK.MstnNet
{
    using System.IO;
    using Bentley.DgnPlatformNET;
    using Bentley.MstnPlatformNET;

    public static class KSJKeyIn
    {
        public static void KeyIn(string keyIn)
        {
            Session.Instance.KeyIn(keyIn);
        }

        public static void SynchronizedKeyIn(string keyIn)
        {
            Session.Instance.KeyIn(keyIn);
        }
    }

    public static class KSJModel
    {
        /// <summary>
        /// Attaches the reference file's model to the target file's model and saves the target;
        /// false when a file or a model is missing.
        /// </summary>
        public static bool AttachmentToModelByFileModel(string targetFile, string targetModel, string referenceFile, string referenceModel,
            string logicalName, string description)
        {
            if (!File.Exists(targetFile) || !File.Exists(referenceFile))
            {
                return false;
            }
            var target = new DgnFile(targetFile);
            if (!target.Models.Contains(targetModel) || !new DgnFile(referenceFile).Models.Contains(referenceModel))
            {
                return false;
            }
            target.Records.Add(new[] { "ref", targetModel, referenceFile, referenceModel });
            target.Save();
            return true;
        }
    }
}

namespace KSJ.SDK.MstnNet.Extension
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Bentley.DgnPlatformNET;

    public static class DgnFileUtil
    {
        public sealed class KSJUOpenDgnFile : IDisposable
        {
            public KSJUOpenDgnFile(string fileName)
            {
                DgnFile = new DgnFile(fileName);
            }

            public DgnFile DgnFile { get; }

            public void Dispose()
            {
            }
        }

        /// <summary>
        /// The files attached to the design file as references.
        /// </summary>
        public static List<DgnFile> GetAllRefDgnFile(DgnFile dgnFile)
        {
            return dgnFile.Records.Where(r => r[0] == "ref").Select(r => r[2]).Distinct().Select(f => new DgnFile(f)).ToList();
        }
    }
}

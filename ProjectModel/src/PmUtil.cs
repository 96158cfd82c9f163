using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using ProjectModel;
using ProjectModel.BDE;
using ProjectModel.BL;

namespace PmUtil
{
    /// <summary>
    /// The project file: &lt;project&gt; with one &lt;assembly path&gt; per assembly (holding the
    /// &lt;property node name value&gt; of its nodes) and one &lt;context type&gt; per context
    /// (holding its &lt;mark status node&gt;).
    /// </summary>
    public static class ProjectXml
    {
        public const string RootName = "project";

        public static void Save(ProtectionProject project, string path)
        {
            XElement root = new XElement(RootName,
                project.AssemblyList.Select(a => new XElement("assembly",
                    new XAttribute("path", a.MainModule.FilePath),
                    a.Nodes.Values.SelectMany(n => n.PropertyBag.Select(p => new XElement("property",
                        new XAttribute("node", n.Key), new XAttribute("name", p.Key), new XAttribute("value", p.Value)))))),
                project.Contexts.Values.Select(c => new XElement("context",
                    new XAttribute("type", c.Type),
                    c.Marks.Select(m => new XElement("mark",
                        new XAttribute("status", m.Substring(0, m.IndexOf('|'))),
                        new XAttribute("node", m.Substring(m.IndexOf('|') + 1)))))));
            new XDocument(root).Save(path);
        }

        /// <summary>
        /// Reads the whole file and every assembly first, so a failure leaves the project as it was.
        /// Assembly paths are taken relative to the file's folder.
        /// </summary>
        public static void Load(ProtectionProject project, string path, OpenFileSettings settings)
        {
            XElement root = XDocument.Load(path).Root;
            if (!settings.GuessFormat && root.Name != RootName)
                throw new InvalidDataException("Not a project file: " + path);
            string dir = Path.GetDirectoryName(Path.GetFullPath(path));

            var assemblies = new List<Tuple<AssemblyDef, XElement>>();
            if (settings.LoadAssemblies)
                foreach (XElement e in root.Elements("assembly"))
                    assemblies.Add(Tuple.Create(AssemblyDef.Read(Path.Combine(dir, (string)e.Attribute("path"))), e));

            project.AssemblyList.Clear();
            project.Contexts.Clear();
            foreach (var a in assemblies)
            {
                project.AssemblyList.Add(a.Item1);
                foreach (XElement p in a.Item2.Elements("property"))
                {
                    NodeBase node;
                    if (a.Item1.Nodes.TryGetValue((string)p.Attribute("node"), out node))
                        node.PropertyBag[(string)p.Attribute("name")] = (string)p.Attribute("value");
                }
            }
            foreach (XElement c in root.Elements("context"))
            {
                var context = project.GetContext((EContextType)Enum.Parse(typeof(EContextType), (string)c.Attribute("type")));
                foreach (XElement m in c.Elements("mark"))
                    context.Marks.Add((string)m.Attribute("status") + "|" + (string)m.Attribute("node"));
            }
        }
    }
}

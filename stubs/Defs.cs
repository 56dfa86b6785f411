/*
 * Stand-in for the game (RimWorld): defs, their database and the loader that reads them from XML
 * (the game's own defs in GameDefs.xml here, then every file under each mod's Defs/ folder).
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Verse;

namespace Verse
{
    public class Def
    {
        public string defName;
        public string label;
        public string description;

        public override string ToString()
        {
            return defName;
        }
    }

    public class DesignationCategoryDef : Def
    {
    }

    public class BuildableDef : Def
    {
        public DesignationCategoryDef designationCategory;
        public GraphicData graphicData;
    }

    public class GraphicData
    {
        public string texPath;
    }

    public enum TickerType
    {
        Never,
        Normal,
        Rare,
        Long
    }

    public class ThingDef : BuildableDef
    {
        public List<CompProperties> comps = new List<CompProperties>();
        public TickerType tickerType;
    }

    public class HediffDef : Def
    {
        public Type hediffClass = typeof(Hediff);
    }

    public static class DefDatabase<T> where T : Def
    {
        private static readonly Dictionary<string, T> defs = new Dictionary<string, T>();

        public static void Add(T def)
        {
            defs[def.defName] = def;
        }

        public static T GetNamedSilentFail(string defName)
        {
            return defName != null && defs.TryGetValue(defName, out T def) ? def : null;
        }
    }

    public static class PlayDataLoader
    {
        private static readonly List<Action> crossRefs = new List<Action>();

        /// <summary>Loads the game's defs and each mod's, then resolves def references by name.</summary>
        public static void LoadAllPlayData(params ModContentPack[] mods)
        {
            List<XDocument> files = new List<XDocument>();
            using (Stream stream = typeof(Def).Assembly.GetManifestResourceStream("GameDefs.xml"))
            {
                files.Add(XDocument.Load(stream));
            }

            foreach (ModContentPack mod in mods)
            {
                files.AddRange(Directory.GetFiles(Path.Combine(mod.RootDir, "Defs"), "*.xml", SearchOption.AllDirectories).Select(f => XDocument.Load(f)));
            }

            foreach (XElement node in files.SelectMany(f => f.Root.Elements()))
            {
                Def def = (Def)Parse(node, GenTypes.GetTypeInAnyAssembly(node.Name.LocalName));
                Database(def.GetType()).GetMethod("Add").Invoke(null, new object[] { def });
            }

            crossRefs.ForEach(resolve => resolve());
            crossRefs.Clear();
        }

        private static Type Database(Type defType)
        {
            return typeof(DefDatabase<>).MakeGenericType(defType);
        }

        private static object Parse(XElement node, Type type)
        {
            XAttribute cls = node.Attribute("Class");
            if (cls != null) type = GenTypes.GetTypeInAnyAssembly(cls.Value);
            if (type == typeof(string)) return node.Value;
            if (type == typeof(Type)) return GenTypes.GetTypeInAnyAssembly(node.Value);
            if (type.IsEnum) return Enum.Parse(type, node.Value);
            if (type.IsPrimitive) return Convert.ChangeType(node.Value, type, CultureInfo.InvariantCulture);

            object obj = Activator.CreateInstance(type);
            if (obj is IList list)
            {
                foreach (XElement li in node.Elements("li"))
                {
                    list.Add(Parse(li, type.GetGenericArguments()[0]));
                }

                return obj;
            }

            foreach (XElement child in node.Elements())
            {
                // An element that names no field of the type throws here and stops the whole load
                // in this stub. The game instead logs an XML error and goes on.
                FieldInfo field = type.GetField(child.Name.LocalName) ?? throw new InvalidDataException(type.Name + " has no field " + child.Name);
                if (typeof(Def).IsAssignableFrom(field.FieldType))
                {
                    string defName = child.Value;
                    // A name that resolves to no def throws when the cross-references run in this
                    // stub. The game logs a could-not-resolve error and leaves the field unset.
                    crossRefs.Add(() => field.SetValue(obj, Database(field.FieldType).GetMethod("GetNamedSilentFail").Invoke(null, new object[] { defName })
                        ?? throw new InvalidDataException("Could not resolve " + field.FieldType.Name + " " + defName)));
                }
                else
                {
                    field.SetValue(obj, Parse(child, field.FieldType));
                }
            }

            return obj;
        }
    }
}

namespace RimWorld
{
    public class ThoughtStage
    {
        public string label;
        public float baseMoodEffect;
    }

    public class ThoughtDef : Def
    {
        public List<ThoughtStage> stages = new List<ThoughtStage>();
    }
}

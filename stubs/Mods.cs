/*
 * Stand-in for the game (RimWorld and Unity): mod loading, saved settings, start-up, the settings
 * page's listing and the log, doing the plain work of the members the mod calls.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Xml.Linq;
using UnityEngine;

namespace UnityEngine
{
    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }
}

namespace Verse
{
    public static class GenFilePaths
    {
        /// <summary>Folder the settings files are saved in; the example and tests point it at their own.</summary>
        public static string ConfigFolderPath = Path.Combine(Path.GetTempPath(), "WelveTorConfig");
    }

    public class ModContentPack
    {
        public readonly string RootDir;

        public ModContentPack(string rootDir)
        {
            RootDir = Path.GetFullPath(rootDir);
        }

        public string FolderName => Path.GetFileName(RootDir.TrimEnd('/', '\\'));
    }

    public abstract class Mod
    {
        private ModSettings modSettings;

        public ModContentPack Content { get; }

        protected Mod(ModContentPack content)
        {
            Content = content;
        }

        internal string SettingsPath => Path.Combine(GenFilePaths.ConfigFolderPath, "Mod_" + Content.FolderName + "_" + GetType().Name + ".xml");

        public T GetSettings<T>() where T : ModSettings, new()
        {
            if (modSettings == null)
            {
                modSettings = new T { Mod = this };
                Scribe.Load(SettingsPath, modSettings);
            }

            return (T)modSettings;
        }

        public virtual void DoSettingsWindowContents(Rect inRect)
        {
        }

        public virtual string SettingsCategory()
        {
            return "";
        }
    }

    public abstract class ModSettings
    {
        public Mod Mod;

        public virtual void ExposeData()
        {
        }

        public void Write()
        {
            Scribe.Save(Mod.SettingsPath, this);
        }
    }

    public enum LoadSaveMode
    {
        Inactive,
        Saving,
        LoadingVars
    }

    public static class Scribe
    {
        public static LoadSaveMode mode;
        internal static XElement node;

        internal static void Save(string path, ModSettings settings)
        {
            node = new XElement("SettingsBlock");
            mode = LoadSaveMode.Saving;
            settings.ExposeData();
            mode = LoadSaveMode.Inactive;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            new XDocument(node).Save(path);
        }

        internal static void Load(string path, ModSettings settings)
        {
            if (!File.Exists(path))
            {
                return;
            }

            node = XDocument.Load(path).Root;
            mode = LoadSaveMode.LoadingVars;
            settings.ExposeData();
            mode = LoadSaveMode.Inactive;
        }
    }

    public static class Scribe_Values
    {
        public static void Look<T>(ref T value, string label, T defaultValue = default(T))
        {
            if (Scribe.mode == LoadSaveMode.Saving)
            {
                // This stub writes every value, even one equal to defaultValue. The game leaves
                // such a value out of the file unless saving is forced.
                Scribe.node.Add(new XElement(label, Convert.ToString(value, CultureInfo.InvariantCulture)));
            }
            else if (Scribe.mode == LoadSaveMode.LoadingVars)
            {
                XElement saved = Scribe.node.Element(label);
                value = saved == null ? defaultValue : (T)Convert.ChangeType(saved.Value, typeof(T), CultureInfo.InvariantCulture);
            }
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class StaticConstructorOnStartup : Attribute
    {
    }

    public static class StaticConstructorOnStartupUtility
    {
        /// <summary>Runs the class constructor of every type carrying the attribute; the game does this after defs load.</summary>
        public static void CallAll()
        {
            foreach (Type type in GenTypes.AllTypes.Where(t => t.IsDefined(typeof(StaticConstructorOnStartup), false)))
            {
                RuntimeHelpers.RunClassConstructor(type.TypeHandle);
            }
        }
    }

    public static class LongEventHandler
    {
        private static readonly Queue<Action> toExecuteWhenFinished = new Queue<Action>();

        public static void ExecuteWhenFinished(Action action)
        {
            toExecuteWhenFinished.Enqueue(action);
        }

        /// <summary>Runs what was queued, as the game does when loading finishes.</summary>
        public static void ExecuteToExecuteWhenFinished()
        {
            while (toExecuteWhenFinished.Count > 0)
            {
                toExecuteWhenFinished.Dequeue()();
            }
        }
    }

    public static class GenTypes
    {
        public static IEnumerable<Type> AllTypes => AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).SelectMany(TypesOf);

        public static Type GetTypeInAnyAssembly(string name)
        {
            return AllTypes.FirstOrDefault(t => t.FullName == name) ?? AllTypes.FirstOrDefault(t => t.Name == name && (t.Namespace == "Verse" || t.Namespace == "RimWorld"));
        }

        private static IEnumerable<Type> TypesOf(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }
    }

    /// <summary>
    /// Draws nothing: records each row drawn in <see cref="Drawn"/>, and a checkbox whose label is
    /// <see cref="Click"/> flips its value once, as a click on that row would.
    /// </summary>
    public class Listing_Standard
    {
        public static readonly List<string> Drawn = new List<string>();
        public static string Click;

        public void Begin(Rect rect)
        {
            Drawn.Clear();
        }

        public void End()
        {
            Click = null;
        }

        public void GapLine()
        {
            Drawn.Add("----");
        }

        /// <summary>
        /// The tooltip is ignored in this stub, whereas the game shows it when the row is hovered.
        /// </summary>
        public void CheckboxLabeled(string label, ref bool checkOn, string tooltip = null)
        {
            if (label == Click)
            {
                checkOn = !checkOn;
            }

            Drawn.Add((checkOn ? "[x] " : "[ ] ") + label);
        }
    }

    public static class Log
    {
        public static void Warning(string text)
        {
            Console.WriteLine("Warning: " + text);
        }
    }
}

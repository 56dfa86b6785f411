// Starts the mod as the game does (shipped Defs through the stand-in's loader, the mod, start-up
// classes and the queue) with fresh settings, and builds maps for the tests.
using RimWorld;
using Verse;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WelveTor.Tests
{
    /// <summary>
    /// Base of the test classes. xUnit creates a new instance for each test, so every test gets an
    /// empty map, a wiped settings folder and a fresh mod object, while the defs are loaded only
    /// once.
    /// </summary>
    public abstract class Game
    {
        /// <summary>
        /// A static initializer, so the defs go into the static DefDatabase once per test run
        /// rather than once per test.
        /// </summary>
        private static readonly ModContentPack Content = Load();
        protected readonly Map map = new Map();

        protected Game()
        {
            // The settings folder and DefDatabase are process-wide static state. This is why the
            // assembly attribute turns off parallel tests. Wiping the folder makes every test
            // start from the settings' field defaults.
            GenFilePaths.ConfigFolderPath = Path.Combine(Path.GetTempPath(), "WelveTorTests");
            if (Directory.Exists(GenFilePaths.ConfigFolderPath)) Directory.Delete(GenFilePaths.ConfigFolderPath, true);
            Start();
        }

        private static ModContentPack Load()
        {
            // Walks up from the test output folder to the first parent that holds a Defs folder.
            string root = AppContext.BaseDirectory;
            while (!Directory.Exists(Path.Combine(root, "Defs"))) root = Path.GetDirectoryName(root)!;
            ModContentPack content = new ModContentPack(root);
            PlayDataLoader.LoadAllPlayData(content);
            return content;
        }

        /// <summary>
        /// Tests call this again to imitate a new game start that reads saved settings.
        /// RuntimeHelpers.RunClassConstructor runs each class constructor at most once per process,
        /// so only queued actions repeat on later calls.
        /// </summary>
        protected static WelveTor Start()
        {
            WelveTor mod = new WelveTor(Content);
            StaticConstructorOnStartupUtility.CallAll();
            LongEventHandler.ExecuteToExecuteWhenFinished();
            return mod;
        }

        protected static List<string> Draw(WelveTor mod, string click = null)
        {
            Listing_Standard.Click = click;
            mod.DoSettingsWindowContents(new UnityEngine.Rect());
            // Drawn is a shared list that the next Draw clears, so callers must read it before
            // drawing again.
            return Listing_Standard.Drawn;
        }

        protected static RK_Settings Settings => WelveTor.Settings;

        protected static ThingDef Thing(string defName) => DefDatabase<ThingDef>.GetNamedSilentFail(defName);

        protected static HediffDef Muffin => DefDatabase<HediffDef>.GetNamedSilentFail("RK_MuffinCreativity");

        protected static HediffDef Blessing => DefDatabase<HediffDef>.GetNamedSilentFail("RK_ShubingBlessing");

        protected static ThoughtDef Ugly => DefDatabase<ThoughtDef>.GetNamedSilentFail("RK_MuffinUgly");

        protected static ThoughtDef Skulls => DefDatabase<ThoughtDef>.GetNamedSilentFail("RK_ShubingSkulls");

        protected Thing Put(string defName, int x, int z = 0) => GenSpawn.Spawn(ThingMaker.MakeThing(Thing(defName)), new IntVec3(x, 0, z), map);

        /// <summary>
        /// Skill 12 gives base quality 12 / 3 = 4, which is Excellent.
        /// </summary>
        protected Pawn Colonist(int x, int z = 0, bool colonist = true) =>
            (Pawn)GenSpawn.Spawn(new Pawn { IsFreeColonist = colonist, skillLevel = 12, LabelShort = "P" }, new IntVec3(x, 0, z), map);

        protected static List<Thought_Memory> Memories(Pawn pawn, ThoughtDef def) => pawn.needs.mood.thoughts.memories.Memories.FindAll(m => m.def == def);

        protected static int Count(Pawn pawn, HediffDef def) => pawn.health.hediffSet.hediffs.Count(h => h.def == def);

        /// <summary>A colonist given the muffin hediff by a statue, and one far from it.</summary>
        protected (Pawn inspired, Pawn plain) Workers()
        {
            Put("RK_Muffin", 0);
            Pawn inspired = Colonist(5);
            Pawn plain = Colonist(500);
            // One rare tick lets the statue act on the colonist 5 cells away but not on the one
            // 500 cells away.
            map.TickRare();
            return (inspired, plain);
        }
    }
}

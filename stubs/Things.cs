/*
 * Stand-in for the game (RimWorld): things with comps, the map with what is spawned on it, pawns
 * with their hediffs and mood memories, doing the plain work of the members the mod calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RimWorld;
using Verse;

namespace Verse
{
    public struct IntVec3
    {
        public int x, y, z;

        public IntVec3(int x, int y, int z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static IntVec3 Invalid => new IntVec3(-1000, -1000, -1000);

        public bool IsValid => y >= 0;

        public int DistanceToSquared(IntVec3 b)
        {
            return (x - b.x) * (x - b.x) + (z - b.z) * (z - b.z);
        }

        public override string ToString()
        {
            return "(" + x + ", " + y + ", " + z + ")";
        }
    }

    public class CompProperties
    {
        public Type compClass = typeof(ThingComp);
    }

    public abstract class ThingComp
    {
        public ThingWithComps parent;
        public CompProperties props;

        public virtual void CompTickRare()
        {
        }
    }

    public class Thing
    {
        public ThingDef def;
        public IntVec3 Position;
        public Map Map;
        public bool Destroyed;

        public bool Spawned => Map != null;

        public virtual void TickRare()
        {
        }

        public void DeSpawn()
        {
            Map.spawned.Remove(this);
            Map = null;
        }

        public void Destroy()
        {
            if (Spawned) DeSpawn();
            Destroyed = true;
        }
    }

    public class ThingWithComps : Thing
    {
        public readonly List<ThingComp> comps = new List<ThingComp>();

        public void InitializeComps()
        {
            foreach (CompProperties props in def.comps)
            {
                ThingComp comp = (ThingComp)Activator.CreateInstance(props.compClass);
                comp.parent = this;
                comp.props = props;
                comps.Add(comp);
            }
        }

        public override void TickRare()
        {
            comps.ForEach(c => c.CompTickRare());
        }
    }

    public static class ThingCompUtility
    {
        public static T TryGetComp<T>(this Thing thing) where T : ThingComp
        {
            return (thing as ThingWithComps)?.comps.OfType<T>().FirstOrDefault();
        }
    }

    public static class ThingMaker
    {
        public static Thing MakeThing(ThingDef def)
        {
            // Every def becomes a plain ThingWithComps in this stub, whereas the game creates an
            // instance of the def's thingClass.
            ThingWithComps thing = new ThingWithComps { def = def };
            thing.InitializeComps();
            return thing;
        }
    }

    public static class GenSpawn
    {
        public static Thing Spawn(Thing thing, IntVec3 loc, Map map)
        {
            thing.Position = loc;
            thing.Map = map;
            // Spawning here only sets position and map and lists the thing. The game also runs the
            // thing's SpawnSetup.
            map.spawned.Add(thing);
            return thing;
        }
    }

    public class Map
    {
        internal readonly List<Thing> spawned = new List<Thing>();
        public readonly MapPawns mapPawns;
        public readonly ListerThings listerThings;
        public readonly ThingGrid thingGrid;

        public Map()
        {
            mapPawns = new MapPawns(this);
            listerThings = new ListerThings(this);
            thingGrid = new ThingGrid(this);
        }

        /// <summary>Calls TickRare on every spawned thing whose def ticks rarely.</summary>
        public void TickRare()
        {
            foreach (Thing thing in spawned.ToList())
            {
                if (thing.def?.tickerType == TickerType.Rare) thing.TickRare();
            }
        }
    }

    public class MapPawns
    {
        private readonly Map map;

        public MapPawns(Map map)
        {
            this.map = map;
        }

        public List<Pawn> AllPawnsSpawned => map.spawned.OfType<Pawn>().ToList();

        public List<Pawn> FreeColonistsSpawned => AllPawnsSpawned.Where(p => p.IsFreeColonist).ToList();
    }

    public class ListerThings
    {
        private readonly Map map;

        public ListerThings(Map map)
        {
            this.map = map;
        }

        public List<Thing> ThingsOfDef(ThingDef def)
        {
            return map.spawned.Where(t => t.def == def).ToList();
        }
    }

    public class ThingGrid
    {
        private readonly Map map;

        public ThingGrid(Map map)
        {
            this.map = map;
        }

        public List<Thing> ThingsAt(IntVec3 c)
        {
            return map.spawned.Where(t => t.Position.Equals(c)).ToList();
        }
    }

    public class RaceProperties
    {
        public bool Humanlike = true;
    }

    public class Pawn : ThingWithComps
    {
        public string LabelShort;
        public bool Dead;
        public bool IsFreeColonist;
        /// <summary>The stand-in's single skill level, which sets the quality of the pawn's work.</summary>
        public int skillLevel;
        public readonly RaceProperties RaceProps = new RaceProperties();
        public readonly Pawn_HealthTracker health;
        public readonly Pawn_NeedsTracker needs = new Pawn_NeedsTracker();

        public Pawn()
        {
            health = new Pawn_HealthTracker(this);
        }
    }

    public class Pawn_HealthTracker
    {
        private readonly Pawn pawn;
        public readonly HediffSet hediffSet = new HediffSet();

        public Pawn_HealthTracker(Pawn pawn)
        {
            this.pawn = pawn;
        }

        /// <summary>
        /// Each call appends the hediff and sets its pawn, with no merge. The game first tries to
        /// merge it into a present hediff of the same def and body part, and runs the post-add
        /// hooks.
        /// </summary>
        public void AddHediff(Hediff hediff)
        {
            hediff.pawn = pawn;
            hediffSet.hediffs.Add(hediff);
        }

        public void RemoveHediff(Hediff hediff)
        {
            hediffSet.hediffs.Remove(hediff);
        }
    }

    public class HediffSet
    {
        public readonly List<Hediff> hediffs = new List<Hediff>();

        public bool HasHediff(HediffDef def)
        {
            return GetFirstHediffOfDef(def) != null;
        }

        public Hediff GetFirstHediffOfDef(HediffDef def)
        {
            return hediffs.Find(h => h.def == def);
        }
    }

    public class Hediff
    {
        public HediffDef def;
        public Pawn pawn;

        public virtual string LabelBase => def.label;

        public virtual string LabelInBrackets => null;

        public virtual string Description => def.description;

        /// <summary>The label the game shows: the base label and, when there is one, the bracketed text.</summary>
        public string Label => string.IsNullOrEmpty(LabelInBrackets) ? LabelBase : LabelBase + " (" + LabelInBrackets + ")";
    }

    public static class HediffMaker
    {
        public static Hediff MakeHediff(HediffDef def, Pawn pawn)
        {
            Hediff hediff = (Hediff)Activator.CreateInstance(def.hediffClass);
            hediff.def = def;
            hediff.pawn = pawn;
            return hediff;
        }
    }
}

namespace RimWorld
{
    public class Pawn_NeedsTracker
    {
        public Need_Mood mood = new Need_Mood();
    }

    public class Need_Mood
    {
        public readonly ThoughtHandler thoughts = new ThoughtHandler();
    }

    public class ThoughtHandler
    {
        public readonly MemoryThoughtHandler memories = new MemoryThoughtHandler();
    }

    public class MemoryThoughtHandler
    {
        public readonly List<Thought_Memory> Memories = new List<Thought_Memory>();

        public void TryGainMemory(Thought_Memory newThought)
        {
            // Every call appends here. The game applies the def's stack limit and may renew an
            // existing memory instead of adding another.
            Memories.Add(newThought);
        }

        public void RemoveMemoriesOfDef(ThoughtDef def)
        {
            Memories.RemoveAll(m => m.def == def);
        }
    }

    public class Thought_Memory
    {
        public ThoughtDef def;
        public int CurStageIndex;

        public ThoughtStage CurStage => def.stages[CurStageIndex];
    }

    public static class ThoughtMaker
    {
        public static Thought_Memory MakeThought(ThoughtDef def)
        {
            return new Thought_Memory { def = def };
        }

        public static Thought_Memory MakeThought(ThoughtDef def, int forcedStage)
        {
            return new Thought_Memory { def = def, CurStageIndex = forcedStage };
        }
    }
}

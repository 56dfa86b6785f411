/*
 * Runs two independent effects on every rare tick of each spawned statue, and each effect has its
 * own setting. The blessing gives a hediff to every spawned humanlike pawn of any faction inside
 * the statue's radius. It removes the hediff once no matching statue covers that pawn. The skull
 * mood counts distinct skullspikes near any matching statue on the map and gives every free
 * colonist, wherever they are, a memory whose stage follows that count. Turning a setting off
 * strips its effect from the map on the next tick.
 */
using System.Collections.Generic;
using RimWorld;
using Verse;

namespace WelveTor
{
    public class RK_ShuBingProps : CompProperties
    {
        public HediffDef hediff;
        public ThoughtDef skullThought;
        public float radius = 50f;
        /// <summary>
        /// Looked up by def name. If no such def is loaded, the count is zero and no skull memory
        /// is given.
        /// </summary>
        public string skullspikeDefName = "Skullspike";

        public RK_ShuBingProps()
        {
            compClass = typeof(RK_ShuBingComp);
        }
    }

    public class RK_ShuBingComp : ThingComp
    {
        private RK_ShuBingProps Props => (RK_ShuBingProps)props;

        public override void CompTickRare()
        {
            base.CompTickRare();

            if (!RK_StatueTools.Active(parent))
            {
                return;
            }

            Map map = parent.Map;
            if (WelveTor.Settings.ShubingBlessingEnabled)
            {
                UpdateBlessingHediff(map);
            }
            else
            {
                RemoveBlessingHediffFromMap(map);
            }

            if (WelveTor.Settings.ShubingSkullMoodEnabled)
            {
                UpdateSkullMoodThought(map);
            }
            else
            {
                RemoveSkullMoodThoughtFromColonists(map);
            }
        }

        private void UpdateBlessingHediff(Map map)
        {
            if (Props.hediff == null)
            {
                return;
            }

            // All spawned pawns are included, not only colonists, so visitors and prisoners inside
            // the radius are blessed too.
            List<Pawn> pawns = map.mapPawns.AllPawnsSpawned;
            for (int i = 0; i < pawns.Count; i++)
            {
                TickBlessing(pawns[i], map);
            }
        }

        private void TickBlessing(Pawn pawn, Map map)
        {
            if (!RK_StatueTools.CanReceiveHediff(pawn))
            {
                return;
            }

            Hediff existing = pawn.health.hediffSet.GetFirstHediffOfDef(Props.hediff);
            if (RK_StatueTools.InRange(pawn, parent, Props.radius))
            {
                RK_StatueTools.AddHediffOnce(pawn, Props.hediff);
                return;
            }

            // When the pawn is out of range of this statue, the hediff stays while any other
            // active statue of this def with the same hediff has the pawn inside its own radius.
            if (existing != null && !HasBlessingSource(pawn, map, Props.hediff))
            {
                pawn.health.RemoveHediff(existing);
            }
        }

        private bool HasBlessingSource(Pawn pawn, Map map, HediffDef hediffDef)
        {
            List<Thing> things = map.listerThings.ThingsOfDef(parent.def);
            for (int i = 0; i < things.Count; i++)
            {
                RK_ShuBingComp comp = things[i]?.TryGetComp<RK_ShuBingComp>();
                if (RK_StatueTools.Active(things[i]) && comp != null && comp.Props.hediff == hediffDef && RK_StatueTools.InRange(pawn, things[i], comp.Props.radius))
                {
                    return true;
                }
            }

            return false;
        }

        private void RemoveBlessingHediffFromMap(Map map)
        {
            if (Props.hediff == null)
            {
                return;
            }

            List<Pawn> pawns = map.mapPawns.AllPawnsSpawned;
            for (int i = 0; i < pawns.Count; i++)
            {
                RK_StatueTools.RemoveHediff(pawns[i], Props.hediff);
            }
        }

        private void UpdateSkullMoodThought(Map map)
        {
            if (Props.skullThought == null)
            {
                return;
            }

            // Turns the spike count into a stage index. With 0 spikes the index is -1 and no
            // memory is given; 1 spike gives stage 0, 4 spikes give stage 3, and 15 spikes are
            // capped to stage 9.
            int stage = CountSkullspikesNearShubing(map) - 1;
            if (stage > 9)
            {
                stage = 9;
            }

            List<Pawn> pawns = map.mapPawns.FreeColonistsSpawned;
            for (int i = 0; i < pawns.Count; i++)
            {
                Pawn pawn = pawns[i];
                if (!RK_StatueTools.CanThink(pawn))
                {
                    continue;
                }

                // The old memory is dropped on every tick so the stage tracks the current spike
                // count.
                RK_StatueTools.Forget(pawn, Props.skullThought);

                if (stage >= 0)
                {
                    // The index picks one of the thought's up to ten stages.
                    pawn.needs.mood.thoughts.memories.TryGainMemory(ThoughtMaker.MakeThought(Props.skullThought, stage));
                }
            }
        }

        private void RemoveSkullMoodThoughtFromColonists(Map map)
        {
            if (Props.skullThought == null)
            {
                return;
            }

            List<Pawn> pawns = map.mapPawns.FreeColonistsSpawned;
            for (int i = 0; i < pawns.Count; i++)
            {
                RK_StatueTools.Forget(pawns[i], Props.skullThought);
            }
        }

        /// <summary>
        /// Counts spikes within the radius of each statue of this def that shares this statue's
        /// skull thought. The set makes a spike near two statues count once. For example, with
        /// radius 50 and statues A and B, one spike 30 cells from A and 60 from B and another 40
        /// cells from both give a count of 2.
        /// </summary>
        private int CountSkullspikesNearShubing(Map map)
        {
            ThingDef skullspikeDef = DefDatabase<ThingDef>.GetNamedSilentFail(Props.skullspikeDefName);
            if (skullspikeDef == null)
            {
                return 0;
            }

            List<Thing> skullspikes = map.listerThings.ThingsOfDef(skullspikeDef);
            HashSet<Thing> matched = new HashSet<Thing>();
            List<Thing> shubingList = map.listerThings.ThingsOfDef(parent.def);

            for (int i = 0; i < shubingList.Count; i++)
            {
                RK_ShuBingComp comp = shubingList[i]?.TryGetComp<RK_ShuBingComp>();
                if (comp == null || comp.Props.skullThought != Props.skullThought)
                {
                    continue;
                }

                for (int j = 0; j < skullspikes.Count; j++)
                {
                    Thing skull = skullspikes[j];
                    if (skull == null || !skull.Spawned)
                    {
                        continue;
                    }

                    if (skull.Position.DistanceToSquared(shubingList[i].Position) <= comp.Props.radius * comp.Props.radius)
                    {
                        matched.Add(skull);
                    }
                }
            }

            return matched.Count;
        }
    }
}

/*
 * Gives free colonists a hediff while they are within a statue's range, and a mood memory while
 * they are within a shorter range. Each spawned statue re-evaluates this on its own rare tick.
 * When the creativity setting is off or no hediff is configured, the statue strips both effects
 * from all free colonists instead, so the mood memory is only granted while a hediff is
 * configured. Removal checks every active statue of the same def, so a colonist who leaves one
 * statue's radius keeps the effect while another statue covers them.
 */
using System.Collections.Generic;
using RimWorld;
using Verse;

namespace WelveTor
{
    public class RK_MuffinProps : CompProperties
    {
        public HediffDef hediff;
        public ThoughtDef uglyMoodThought;
        /// <summary>
        /// Default ranges in cells, which the def can override: 50 for the hediff and 10 for the
        /// mood memory.
        /// </summary>
        public float radius = 50f;
        public float uglyMoodRadius = 10f;

        public RK_MuffinProps()
        {
            // Setting compClass here lets a def list these props without naming the comp class.
            compClass = typeof(RK_MuffinComp);
        }
    }

    public class RK_MuffinComp : ThingComp
    {
        private RK_MuffinProps Props => (RK_MuffinProps)props;

        public override void CompTickRare()
        {
            base.CompTickRare();

            if (!RK_StatueTools.Active(parent))
            {
                return;
            }

            Map map = parent.Map;
            if (!WelveTor.Settings.MuffinCreativityEnabled || Props.hediff == null)
            {
                ClearHediff(map);
                ClearMood(map);
                return;
            }

            TickMood(map);

            List<Pawn> pawns = map.mapPawns.FreeColonistsSpawned;
            for (int i = 0; i < pawns.Count; i++)
            {
                TickHediff(pawns[i], map);
            }
        }

        private void TickHediff(Pawn pawn, Map map)
        {
            if (!RK_StatueTools.CanReceiveHediff(pawn))
            {
                return;
            }

            // Read before the range test because the removal branch below needs it.
            Hediff existing = pawn.health.hediffSet.GetFirstHediffOfDef(Props.hediff);
            if (RK_StatueTools.InRange(pawn, parent, Props.radius))
            {
                RK_StatueTools.AddHediffOnce(pawn, Props.hediff);
                return;
            }

            // When the pawn is out of range, the hediff is removed only if no other active statue
            // of this def with the same hediff has the pawn inside its own radius.
            if (existing != null && !HasSourceFor(pawn, map, Props.hediff))
            {
                pawn.health.RemoveHediff(existing);
            }
        }

        private bool HasSourceFor(Pawn pawn, Map map, HediffDef hediffDef)
        {
            List<Thing> things = map.listerThings.ThingsOfDef(parent.def);
            for (int i = 0; i < things.Count; i++)
            {
                RK_MuffinComp comp = things[i]?.TryGetComp<RK_MuffinComp>();
                if (RK_StatueTools.Active(things[i]) && comp != null && comp.Props.hediff == hediffDef && RK_StatueTools.InRange(pawn, things[i], comp.Props.radius))
                {
                    return true;
                }
            }

            return false;
        }

        private void ClearHediff(Map map)
        {
            if (Props.hediff == null)
            {
                return;
            }

            List<Pawn> pawns = map.mapPawns.FreeColonistsSpawned;
            for (int i = 0; i < pawns.Count; i++)
            {
                RK_StatueTools.RemoveHediff(pawns[i], Props.hediff);
            }
        }

        private void TickMood(Map map)
        {
            if (Props.uglyMoodThought == null)
            {
                return;
            }

            List<Pawn> pawns = map.mapPawns.FreeColonistsSpawned;
            for (int i = 0; i < pawns.Count; i++)
            {
                Pawn pawn = pawns[i];
                if (!RK_StatueTools.CanThink(pawn))
                {
                    continue;
                }

                // Forgetting before regaining keeps at most one such memory per colonist, even
                // though every statue on the map repeats this on its own tick.
                RK_StatueTools.Forget(pawn, Props.uglyMoodThought);

                if (HasMoodSource(pawn, map))
                {
                    pawn.needs.mood.thoughts.memories.TryGainMemory(ThoughtMaker.MakeThought(Props.uglyMoodThought));
                }
            }
        }

        private void ClearMood(Map map)
        {
            if (Props.uglyMoodThought == null)
            {
                return;
            }

            List<Pawn> pawns = map.mapPawns.FreeColonistsSpawned;
            for (int i = 0; i < pawns.Count; i++)
            {
                RK_StatueTools.Forget(pawns[i], Props.uglyMoodThought);
            }
        }

        private bool HasMoodSource(Pawn pawn, Map map)
        {
            List<Thing> things = map.listerThings.ThingsOfDef(parent.def);
            for (int i = 0; i < things.Count; i++)
            {
                RK_MuffinComp comp = things[i]?.TryGetComp<RK_MuffinComp>();
                // Each statue is tested with its own mood radius, so statues with different props
                // cover different areas.
                if (RK_StatueTools.Active(things[i]) && comp != null &&
                    comp.Props.uglyMoodThought == Props.uglyMoodThought &&
                    RK_StatueTools.InRange(pawn, things[i], comp.Props.uglyMoodRadius))
                {
                    return true;
                }
            }

            return false;
        }
    }
}

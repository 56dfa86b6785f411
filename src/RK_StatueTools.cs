/*
 * Shared checks used by both statue comps on each rare tick: whether a thing is live on a map,
 * whether a pawn is within a radius, and whether a pawn can hold a hediff or a thought. It also
 * adds a hediff without stacking and removes hediffs and mood memories while tolerating null
 * parts.
 */
using RimWorld;
using Verse;

namespace WelveTor
{
    internal static class RK_StatueTools
    {
        public static bool Active(Thing thing)
        {
            return thing != null && thing.Spawned && thing.Map != null;
        }

        public static bool InRange(Pawn pawn, Thing source, float radius)
        {
            // Compares squared distances so no square root is needed. The edge counts as inside:
            // with radius 50, a pawn 50 cells away (2500 ≤ 2500) is in range.
            return pawn.Position.DistanceToSquared(source.Position) <= radius * radius;
        }

        public static bool CanReceiveHediff(Pawn pawn)
        {
            return pawn != null && !pawn.Dead && !pawn.Destroyed && pawn.RaceProps.Humanlike && pawn.health?.hediffSet != null;
        }

        public static void AddHediffOnce(Pawn pawn, HediffDef hediffDef)
        {
            // Checking first keeps repeated ticks from stacking copies.
            if (pawn.health.hediffSet.HasHediff(hediffDef))
            {
                return;
            }

            pawn.health.AddHediff(HediffMaker.MakeHediff(hediffDef, pawn));
        }

        public static void RemoveHediff(Pawn pawn, HediffDef hediffDef)
        {
            Hediff hediff = pawn?.health?.hediffSet?.GetFirstHediffOfDef(hediffDef);
            if (hediff != null)
            {
                pawn.health.RemoveHediff(hediff);
            }
        }

        public static bool CanThink(Pawn pawn)
        {
            return pawn != null && !pawn.Dead && !pawn.Destroyed && pawn.needs?.mood != null;
        }

        public static void Forget(Pawn pawn, ThoughtDef thoughtDef)
        {
            if (pawn == null)
            {
                return;
            }

            pawn.needs?.mood?.thoughts.memories.RemoveMemoriesOfDef(thoughtDef);
        }
    }
}

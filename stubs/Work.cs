/*
 * Stand-in for the game (RimWorld): work quality, recipe products, construction frames, art and the
 * build designator, doing the plain work of the members the mod patches and calls. Patched methods
 * are kept from inlining so the patches take.
 */
using System;
using System.Runtime.CompilerServices;
using Verse;

namespace RimWorld
{
    public enum QualityCategory : byte
    {
        Awful,
        Poor,
        Normal,
        Good,
        Excellent,
        Masterwork,
        Legendary
    }

    public static class QualityUtility
    {
        /// <summary>One quality step for every three skill levels, up to Legendary.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static QualityCategory GenerateQualityCreatedByPawn(Pawn pawn)
        {
            return (QualityCategory)Math.Min(pawn.skillLevel / 3, (int)QualityCategory.Legendary);
        }
    }

    public static class GenRecipe
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Thing PostProcessProduct(Thing product, Pawn worker)
        {
            product.TryGetComp<CompArt>()?.JustCreatedBy(worker);
            return product;
        }
    }

    public class Frame : ThingWithComps
    {
        public readonly ThingDef BuildDef;

        public Frame(ThingDef buildDef)
        {
            BuildDef = buildDef;
        }

        /// <summary>Removes the frame and spawns the built thing on its cell.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CompleteConstruction(Pawn worker)
        {
            Map map = Map;
            IntVec3 cell = Position;
            Destroy();
            Thing thing = ThingMaker.MakeThing(BuildDef);
            thing.TryGetComp<CompArt>()?.JustCreatedBy(worker);
            GenSpawn.Spawn(thing, cell, map);
        }
    }

    public enum ArtGenerationContext
    {
        Outsider,
        Colony
    }

    public class CompArt : ThingComp
    {
        public string authorName;
        public string title;

        public bool Active => title != null;

        public void JustCreatedBy(Pawn pawn)
        {
            authorName = pawn.LabelShort;
        }

        public void InitializeArt(ArtGenerationContext source)
        {
            title = parent.def.label + " by " + (authorName ?? "unknown") + " (" + source + ")";
        }
    }

    public class Designator_Build
    {
        public readonly BuildableDef PlacingDef;

        public Designator_Build(BuildableDef entDef)
        {
            PlacingDef = entDef;
        }

        public virtual bool Visible
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return true; }
        }
    }
}

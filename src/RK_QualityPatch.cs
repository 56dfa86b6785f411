/*
 * Uses Harmony at startup so that a pawn carrying the muffin hediff makes better work that carries
 * art. Quality rolls from each pawn overload of QualityUtility.GenerateQualityCreatedByPawn rise
 * one step, and finished recipe products and completed buildings get art. For construction, a
 * prefix records the frame's map, cell and build def, and a postfix finds the built thing on that
 * cell; the two share the record through Harmony's __state.
 */
using System.Collections.Generic;
using System.Reflection;
using HarmonyLib;
using RimWorld;
using Verse;

namespace WelveTor
{
    [StaticConstructorOnStartup]
    public static class RK_QualityPatch
    {
        private const string MuffinHediffDef = "RK_MuffinCreativity";
        private static HediffDef muffinHediff;

        static RK_QualityPatch()
        {
            Harmony harmony = new Harmony("WelveTor.MuffinCreativityQualityPatch");

            int patchedCount = 0;
            foreach (MethodInfo method in QualityMethods())
            {
                harmony.Patch(method, postfix: new HarmonyMethod(typeof(RK_QualityPatch), nameof(QualityCreated)));
                patchedCount++;
            }

            if (patchedCount == 0)
            {
                Log.Warning("[RK] quality patch skipped: pawn overload not found");
            }

            PatchArt(harmony);
        }

        /// <summary>
        /// Selects overloads by name, a QualityCategory return type and a Pawn first parameter. If
        /// none match, no quality postfix is applied and a warning is logged.
        /// </summary>
        private static IEnumerable<MethodInfo> QualityMethods()
        {
            foreach (MethodInfo method in AccessTools.GetDeclaredMethods(typeof(QualityUtility)))
            {
                if (method.Name != nameof(QualityUtility.GenerateQualityCreatedByPawn))
                    continue;
                if (method.ReturnType != typeof(QualityCategory))
                    continue;

                ParameterInfo[] parameters = method.GetParameters();
                if (parameters.Length == 0)
                    continue;
                if (parameters[0].ParameterType != typeof(Pawn))
                    continue;

                yield return method;
            }
        }

        /// <summary>
        /// Harmony binds pawn by parameter name and __result to the original method's return value.
        /// The Legendary check stops the enum from stepping past its top value: Excellent becomes
        /// Masterwork, and Legendary stays Legendary.
        /// </summary>
        public static void QualityCreated(Pawn pawn, ref QualityCategory __result)
        {
            if (__result < QualityCategory.Legendary && HasMuffinSpark(pawn))
            {
                __result += 1;
            }
        }

        public static void ProductFinished(Pawn worker, ref Thing __result)
        {
            if (HasMuffinSpark(worker))
            {
                TouchArt(__result, worker);
            }
        }

        /// <summary>
        /// Runs before the original method so the frame's data is read while the frame is still on
        /// the map.
        /// </summary>
        public static void BeforeConstruction(Frame __instance, out RK_BuiltState __state)
        {
            __state = new RK_BuiltState(__instance);
        }

        public static void AfterConstruction(Pawn worker, RK_BuiltState __state)
        {
            if (!HasMuffinSpark(worker) || !__state.IsValid)
            {
                return;
            }

            // Takes the first thing on the recorded cell whose def matches the build def and
            // ignores anything else on that cell.
            List<Thing> built = __state.Map.thingGrid.ThingsAt(__state.Position);
            for (int i = 0; i < built.Count; i++)
            {
                if (built[i] == null || built[i].def != __state.BuildDef)
                {
                    continue;
                }

                TouchArt(built[i], worker);
                break;
            }
        }

        public struct RK_BuiltState
        {
            public readonly Map Map;
            public readonly IntVec3 Position;
            public readonly ThingDef BuildDef;

            public RK_BuiltState(Frame frame)
            {
                Map = frame?.Map;
                // A null frame yields an invalid cell, so IsValid becomes false and the postfix
                // does nothing.
                Position = frame?.Position ?? IntVec3.Invalid;
                BuildDef = frame?.BuildDef;
            }

            public bool IsValid => Map != null && Position.IsValid && BuildDef != null;
        }

        private static bool HasMuffinSpark(Pawn pawn)
        {
            return pawn != null &&
                (WelveTor.Settings == null || WelveTor.Settings.MuffinCreativityEnabled) &&
                MuffinHediff != null &&
                pawn.health?.hediffSet?.HasHediff(MuffinHediff) == true;
        }

        private static HediffDef MuffinHediff
        {
            get
            {
                // The def is fetched by name when first needed and then cached. While it is
                // missing, each call looks it up again and the effects stay off.
                if (muffinHediff == null)
                {
                    muffinHediff = DefDatabase<HediffDef>.GetNamedSilentFail(MuffinHediffDef);
                }

                return muffinHediff;
            }
        }

        private static void PatchArt(Harmony harmony)
        {
            MethodInfo productMethod = AccessTools.Method(typeof(GenRecipe), nameof(GenRecipe.PostProcessProduct));
            if (productMethod != null)
            {
                harmony.Patch(productMethod, postfix: new HarmonyMethod(typeof(RK_QualityPatch), nameof(ProductFinished)));
            }

            // Looked up by a name string. If it is not found, construction is left unpatched while
            // the other hooks still apply.
            MethodInfo completeMethod = AccessTools.Method(typeof(Frame), "CompleteConstruction");
            if (completeMethod != null)
            {
                harmony.Patch(completeMethod,
                    prefix: new HarmonyMethod(typeof(RK_QualityPatch), nameof(BeforeConstruction)),
                    postfix: new HarmonyMethod(typeof(RK_QualityPatch), nameof(AfterConstruction)));
            }
        }

        private static void TouchArt(Thing thing, Pawn worker)
        {
            if (!(thing is ThingWithComps thingWithComps))
            {
                return;
            }

            CompArt art = thingWithComps.TryGetComp<CompArt>();
            if (art == null || art.Active)
            {
                return;
            }

            art.JustCreatedBy(worker);
            if (!art.Active)
            {
                // If recording the creator did not activate art, the art is generated directly, so
                // the inspired worker's piece gets art regardless.
                art.InitializeArt(ArtGenerationContext.Colony);
            }
        }
    }
}

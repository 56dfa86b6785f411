/*
 * Shows or hides the two statues in the build menu according to the master switch. Apply saves
 * each statue def's original designation category, then sets the def to that category or to null.
 * A postfix on Designator_Build.Visible also hides designators for either statue while the switch
 * is off.
 */
using HarmonyLib;
using RimWorld;
using Verse;

namespace WelveTor
{
    [StaticConstructorOnStartup]
    public static class RK_StatueVis
    {
        private static DesignationCategoryDef muffinCategory;
        private static DesignationCategoryDef shubingCategory;

        static RK_StatueVis()
        {
            LongEventHandler.ExecuteWhenFinished(Apply);
        }

        public static void Apply()
        {
            ThingDef muffin = DefDatabase<ThingDef>.GetNamedSilentFail("RK_Muffin");
            ThingDef shubing = DefDatabase<ThingDef>.GetNamedSilentFail("RK_Shubing");

            // The category is captured only once, and before it is cleared, so later calls can
            // restore it even if the first call hid the statue.
            if (muffin != null && muffinCategory == null) muffinCategory = muffin.designationCategory;
            if (shubing != null && shubingCategory == null) shubingCategory = shubing.designationCategory;

            SetCategory(muffin, SpecialStatuesEnabled ? muffinCategory : null);
            SetCategory(shubing, SpecialStatuesEnabled ? shubingCategory : null);
        }

        private static void SetCategory(ThingDef thingDef, DesignationCategoryDef category)
        {
            if (thingDef != null) thingDef.designationCategory = category;
        }

        public static bool SpecialStatuesEnabled
        {
            get { return WelveTor.Settings == null || WelveTor.Settings.StatuesOn; }
        }

        public static bool IsSpecialStatue(BuildableDef buildableDef)
        {
            ThingDef thingDef = buildableDef as ThingDef;
            // Matches by def name only, using the same two names that Apply looks up.
            return thingDef != null && (thingDef.defName == "RK_Muffin" || thingDef.defName == "RK_Shubing");
        }
    }

    [StaticConstructorOnStartup]
    public static class RK_StatuePatch
    {
        static RK_StatuePatch()
        {
            Harmony harmony = new Harmony("WelveTor.SpecialStatueDesignatorPatch");
            harmony.Patch(AccessTools.PropertyGetter(typeof(Designator_Build), "Visible"),
                postfix: new HarmonyMethod(typeof(RK_StatuePatch), nameof(CheckVisible)));
        }

        public static void CheckVisible(Designator_Build __instance, ref bool __result)
        {
            // Only ever turns true to false, and only while the switch is off; other designators
            // are untouched.
            if (!__result || RK_StatueVis.SpecialStatuesEnabled)
            {
                return;
            }

            if (RK_StatueVis.IsSpecialStatue(__instance.PlacingDef))
            {
                __result = false;
            }
        }
    }
}

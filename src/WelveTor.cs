/*
 * Mod entry point that loads the settings into a static field read by the statue comps and
 * patches. It also draws a settings page with a master switch over three effect checkboxes.
 */
using UnityEngine;
using Verse;

namespace WelveTor
{
    public class WelveTor : Mod
    {
        private const string ModName = "RK Commune Expand";
        private const string MainSwitch = "启用特殊雕像";
        private const string MainSwitchTip = "开启后将可建造并启用沙皇雕像和马芬雕像的特殊机制。关闭后将不显示子设置，且沙皇雕像和马芬雕像不会出现在建造菜单中。";
        private const string ShuBless = "沙皇雕像的赐福";
        private const string ShuBlessTip = "开启后，沙皇雕像会为范围内角色添加赐福效果。关闭后会移除已添加的赐福。";
        private const string ShuMood = "沙皇的特殊心情增益";
        private const string ShuMoodTip = "开启后，沙皇雕像会根据范围内枭首数量给殖民者添加特殊心情增益。关闭后会移除该心情增益。";
        private const string MuffinCraft = "马芬雕像的创意";
        private const string MuffinCraftTip = "开启后，马芬雕像会为范围内殖民者添加创意效果。关闭后会移除已添加的效果。";
        /// <summary>
        /// Assigned in the constructor; the visibility and quality code treat a null value as all
        /// enabled.
        /// </summary>
        public static RK_Settings Settings;

        public WelveTor(ModContentPack content) : base(content)
        {
            Settings = GetSettings<RK_Settings>();
            // Deferred until loading finishes so the statue defs exist when their build menu
            // category is set.
            LongEventHandler.ExecuteWhenFinished(RK_StatueVis.Apply);
        }

        public override void DoSettingsWindowContents(Rect inRect)
        {
            Listing_Standard listing = new Listing_Standard();
            listing.Begin(inRect);
            DrawStatueSettings(listing);
            listing.End();
            // Saves and reapplies build menu visibility on every draw of the window, so a toggle
            // takes effect without closing it.
            Settings.Write();
            RK_StatueVis.Apply();
        }

        public override string SettingsCategory()
        {
            return ModName;
        }

        private static void DrawStatueSettings(Listing_Standard listing)
        {
            listing.CheckboxLabeled(MainSwitch, ref Settings.enableSpecialStatues, MainSwitchTip);
            // With the master switch off, the sub-checkboxes are hidden but their stored values
            // are kept.
            if (!Settings.StatuesOn)
            {
                return;
            }

            listing.GapLine();
            listing.CheckboxLabeled(ShuBless, ref Settings.enableShubingBlessing, ShuBlessTip);
            listing.CheckboxLabeled(ShuMood, ref Settings.enableShubingSkullMood, ShuMoodTip);
            listing.CheckboxLabeled(MuffinCraft, ref Settings.enableMuffinCreativity, MuffinCraftTip);
        }
    }
}

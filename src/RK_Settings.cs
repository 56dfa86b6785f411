/*
 * Saved switches for the statue effects; each effect flag only counts while the master switch is
 * on.
 */
using Verse;

namespace WelveTor
{
    public class RK_Settings : ModSettings
    {
        public bool enableSpecialStatues = true;
        public bool enableShubingBlessing = true;
        public bool enableShubingSkullMood = true;
        public bool enableMuffinCreativity = true;
        /// <summary>
        /// A sub-flag left true still reads as disabled while the master switch is off.
        /// </summary>
        public bool ShubingBlessingEnabled => StatuesOn && enableShubingBlessing;
        public bool ShubingSkullMoodEnabled => StatuesOn && enableShubingSkullMood;
        public bool MuffinCreativityEnabled => StatuesOn && enableMuffinCreativity;
        public bool StatuesOn => enableSpecialStatues;

        public override void ExposeData()
        {
            base.ExposeData();
            // Keys are the field names and missing keys load as true, so renaming a field resets
            // its saved value.
            Scribe_Values.Look(ref enableSpecialStatues, nameof(enableSpecialStatues), true);
            Scribe_Values.Look(ref enableShubingBlessing, nameof(enableShubingBlessing), true);
            Scribe_Values.Look(ref enableShubingSkullMood, nameof(enableShubingSkullMood), true);
            Scribe_Values.Look(ref enableMuffinCreativity, nameof(enableMuffinCreativity), true);
        }
    }
}

/*
 * Hediff that only changes how it is displayed: a fixed color-tagged label and description, and no
 * bracketed suffix after the label.
 */
using RimWorld;
using Verse;

namespace WelveTor
{
    /// <summary>
    /// 很丑的马芬的Hediff实现类，标记受雕像影响的角色
    /// </summary>
    public class RK_MuffinHediff : Hediff
    {
        public override string LabelBase => "<color=#8B5A2B>很丑的马芬</color>";

        public override string LabelInBrackets => string.Empty;

        public override string Description => "<color=#D8D8D8>一只大马芬，似乎能给人带来源源不断的灵感。</color>";

    }
}

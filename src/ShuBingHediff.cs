/*
 * Hediff whose label, bracket suffix and description are fixed rich-text strings instead of values
 * from its def.
 */
using RimWorld;
using Verse;

namespace WelveTor
{
    /// <summary>
    /// 沙皇的赐福的Hediff实现类（金鸢尾兰君主.Shubing）
    /// </summary>
    public class ShuBingHediff : Hediff
    {
        public override string LabelBase
        {
            get
            {
                return "<color=#FFD700>金鸢尾兰君主</color>";
            }
        }

        /// <summary>
        /// An empty string leaves no bracketed suffix after the label.
        /// </summary>
        public override string LabelInBrackets
        {
            get
            {
                return string.Empty;
            }
        }

        public override string Description
        {
            get
            {
                return "<color=#FFD700>来自遥远的乌托邦鼠国的君主降下的赐福。</color>";
            }
        }
    }
}

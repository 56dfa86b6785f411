// One test for each job the mod does.
using RimWorld;
using Verse;
using Xunit;

namespace WelveTor.Tests
{
    public class JobTests : Game
    {
        private const string MainSwitch = "启用特殊雕像";

        [Fact]
        public void StartWithSavedMasterSwitchOffHidesBothStatues()
        {
            // Saves the switch off to the settings file, so the following Start reads it. Both
            // statues are then expected to have no build category.
            Settings.enableSpecialStatues = false;
            Settings.Write();
            Start();
            Assert.Null(Thing("RK_Muffin").designationCategory);
            Assert.Null(Thing("RK_Shubing").designationCategory);
        }

        [Fact]
        public void SettingsPageHidesSubRowsAndSavesValues()
        {
            WelveTor mod = Start();
            Assert.Equal("RK Commune Expand", mod.SettingsCategory());
            // With default settings five rows are drawn. Once the main switch is clicked off, only
            // that row remains.
            Assert.Equal(5, Draw(mod).Count);
            Assert.Equal(new[] { "[ ] " + MainSwitch }, Draw(mod, MainSwitch));
            // A new start is expected to read back the saved switch as off, while the creativity
            // setting keeps its default true.
            Start();
            Assert.False(Settings.enableSpecialStatues);
            Assert.True(Settings.enableMuffinCreativity);
        }

        [Fact]
        public void BuildMenuFollowsMasterSwitch()
        {
            WelveTor mod = Start();
            // Switching off is expected to clear both statues' category and hide them, while the
            // plain SculptureSmall stays visible. A second click restores the Art category.
            Draw(mod, MainSwitch);
            Assert.Null(Thing("RK_Muffin").designationCategory);
            Assert.Null(Thing("RK_Shubing").designationCategory);
            Assert.False(new Designator_Build(Thing("RK_Muffin")).Visible);
            Assert.False(new Designator_Build(Thing("RK_Shubing")).Visible);
            Assert.True(new Designator_Build(Thing("SculptureSmall")).Visible);
            Draw(mod, MainSwitch);
            Assert.Equal("Art", Thing("RK_Muffin").designationCategory.defName);
            Assert.True(new Designator_Build(Thing("RK_Shubing")).Visible);
        }

        [Fact]
        public void MuffinCreativityComesGoesAndIsStripped()
        {
            Put("RK_Muffin", 0);
            Pawn pawn = Colonist(30);
            // Two ticks must still leave exactly one hediff, so repeated ticks do not stack it.
            // The pawn keeps it at 30 cells and loses it at 51.
            map.TickRare();
            map.TickRare();
            Assert.Equal(1, Count(pawn, Muffin));
            pawn.Position = new IntVec3(51, 0, 0);
            map.TickRare();
            Assert.Equal(0, Count(pawn, Muffin));
            pawn.Position = new IntVec3(30, 0, 0);
            map.TickRare();
            // The setting is changed in code rather than on the page. The next tick is expected to
            // strip the hediff.
            Settings.enableMuffinCreativity = false;
            map.TickRare();
            Assert.Equal(0, Count(pawn, Muffin));
        }

        [Fact]
        public void MuffinUglyMoodWithinTenCellsOncePerColonist()
        {
            // Statues stand at x 0 and 1. The near colonist is 10 and 9 cells from them, and the
            // far one is 12 and 11 cells away. Despite two statues and two ticks, near is expected
            // to hold exactly one memory and far none.
            Put("RK_Muffin", 0);
            Put("RK_Muffin", 1);
            Pawn near = Colonist(10);
            Pawn far = Colonist(12);
            map.TickRare();
            map.TickRare();
            Assert.Single(Memories(near, Ugly));
            Assert.Empty(Memories(far, Ugly));
        }

        [Fact]
        public void ShubingBlessesVisitorInRangeUntilNoStatueCovers()
        {
            Thing statue = Put("RK_Shubing", 0);
            // A pawn that is not a free colonist, 20 cells from the statue, is expected to be
            // blessed, and to lose the blessing at 80 cells.
            Pawn visitor = Colonist(20, colonist: false);
            map.TickRare();
            Assert.Equal(1, Count(visitor, Blessing));
            visitor.Position = new IntVec3(80, 0, 0);
            map.TickRare();
            Assert.Equal(0, Count(visitor, Blessing));
        }

        [Fact]
        public void SkullMoodStageIsSpikeCountLessOne()
        {
            Put("RK_Shubing", 0);
            Put("Skullspike", 10);
            Put("Skullspike", 20);
            Put("Skullspike", 30);
            // The colonist stands 900 cells away, so the skull memory is expected whatever the
            // distance. Its stage index is 2, for three spikes.
            Pawn farColonist = Colonist(900);
            map.TickRare();
            Assert.Equal(2, Assert.Single(Memories(farColonist, Skulls)).CurStageIndex);
        }

        [Fact]
        public void InspiredPawnMakesOneQualityStepHigher()
        {
            (Pawn inspired, Pawn plain) = Workers();
            // Both pawns have skill 12, giving base quality 12 / 3 = Excellent. The inspired one
            // is expected to reach Masterwork, one step higher.
            Assert.Equal(QualityCategory.Masterwork, QualityUtility.GenerateQualityCreatedByPawn(inspired));
            Assert.Equal(QualityCategory.Excellent, QualityUtility.GenerateQualityCreatedByPawn(plain));
        }

        [Fact]
        public void InspiredWorkersRecipeProductGetsArt()
        {
            (Pawn inspired, Pawn plain) = Workers();
            // Active means a title was set. GenRecipe.PostProcessProduct itself only records the
            // author, so a title is expected only on the inspired worker's product.
            Assert.True(GenRecipe.PostProcessProduct(ThingMaker.MakeThing(Thing("SculptureSmall")), inspired).TryGetComp<CompArt>().Active);
            Assert.False(GenRecipe.PostProcessProduct(ThingMaker.MakeThing(Thing("SculptureSmall")), plain).TryGetComp<CompArt>().Active);
        }

        [Fact]
        public void InspiredWorkersBuildingGetsArt()
        {
            (Pawn inspired, Pawn plain) = Workers();
            Frame frame = (Frame)GenSpawn.Spawn(new Frame(Thing("SculptureSmall")), new IntVec3(3, 0, 3), map);
            frame.CompleteConstruction(inspired);
            // The frame destroys itself on completion, so the single thing left on the cell must
            // be the built sculpture.
            Thing built = Assert.Single(map.thingGrid.ThingsAt(new IntVec3(3, 0, 3)));
            Assert.Equal("SculptureSmall", built.def.defName);
            Assert.True(built.TryGetComp<CompArt>().Active);
        }

        [Fact]
        public void HediffsShowTheirOwnLabelAndDescription()
        {
            // A null pawn is accepted because HediffMaker.MakeHediff only stores it.
            Hediff muffin = HediffMaker.MakeHediff(Muffin, null);
            Hediff blessing = HediffMaker.MakeHediff(Blessing, null);
            // LabelInBrackets is null, so Label is the def's label alone, including its rich-text
            // colour tag.
            Assert.Equal("<color=#8B5A2B>很丑的马芬</color>", muffin.Label);
            Assert.Equal("<color=#D8D8D8>一只大马芬，似乎能给人带来源源不断的灵感。</color>", muffin.Description);
            Assert.Equal("<color=#FFD700>金鸢尾兰君主</color>", blessing.Label);
            Assert.Equal("<color=#FFD700>来自遥远的乌托邦鼠国的君主降下的赐福。</color>", blessing.Description);
        }
    }
}

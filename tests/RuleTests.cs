// The rules and branches the jobs rest on.
using RimWorld;
using Verse;
using Xunit;

namespace WelveTor.Tests
{
    /// <summary>
    /// These tests place things with Put, make pawns with Colonist, advance the map with TickRare
    /// and then check hediff counts and memory stages; all of these helpers come from Game.
    /// </summary>
    public class RuleTests : Game
    {
        [Fact]
        public void EdgeOfRadiusCountsAsInside()
        {
            Put("RK_Muffin", 0);
            Put("RK_Shubing", 0, 300);
            Put("Skullspike", 0, 350);
            Pawn colonist = Colonist(50);
            Pawn visitor = Colonist(50, 300, colonist: false);
            map.TickRare();
            // Exactly one is expected for the colonist, so the distance used in this placement
            // must not leave the pawn outside.
            Assert.Equal(1, Count(colonist, Muffin));
            Assert.Equal(1, Count(visitor, Blessing));
            // One spike should produce one memory at stage index 0.
            Assert.Equal(0, Assert.Single(Memories(colonist, Skulls)).CurStageIndex);
        }

        [Fact]
        public void SecondStatueKeepsTheEffect()
        {
            Put("RK_Muffin", 0);
            Put("RK_Muffin", 100);
            Put("RK_Shubing", 0, 300);
            Put("RK_Shubing", 100, 300);
            Pawn colonist = Colonist(60);
            Pawn visitor = Colonist(60, 300, colonist: false);
            map.TickRare();
            // A second tick with two statues of each kind must still leave one of each effect,
            // neither stacked nor dropped.
            map.TickRare();
            Assert.Equal(1, Count(colonist, Muffin));
            Assert.Equal(1, Count(visitor, Blessing));
        }

        [Fact]
        public void SpikeNearTwoStatuesCountsOnceInOneMemory()
        {
            Put("RK_Shubing", 0);
            Put("RK_Shubing", 100);
            Put("Skullspike", 50);
            Pawn colonist = Colonist(500);
            map.TickRare();
            map.TickRare();
            // Two statues and one spike still give a single memory at stage 0, so the spike counts
            // once and not once per statue.
            Assert.Equal(0, Assert.Single(Memories(colonist, Skulls)).CurStageIndex);
        }

        [Fact]
        public void NoSkullMemoryWithoutSpikesAndStageCappedAtNine()
        {
            Put("RK_Shubing", 0);
            Pawn colonist = Colonist(500);
            map.TickRare();
            // With no spikes placed there is no memory at all, not one at a low stage.
            Assert.Empty(Memories(colonist, Skulls));
            // Fifteen spikes are added, yet stage index 9 is expected below, so the stage stops at
            // 9.
            for (int i = 1; i <= 15; i++) Put("Skullspike", i);
            map.TickRare();
            Assert.Equal(9, Assert.Single(Memories(colonist, Skulls)).CurStageIndex);
        }

        [Fact]
        public void LegendaryStaysLegendary()
        {
            (Pawn inspired, _) = Workers();
            // At skill 20 the first pawn from Workers must still come out Legendary.
            inspired.skillLevel = 20;
            Assert.Equal(QualityCategory.Legendary, QualityUtility.GenerateQualityCreatedByPawn(inspired));
        }

        [Fact]
        public void SubFlagsReadOffWhileMasterSwitchIsOff()
        {
            (Pawn inspired, _) = Workers();
            Put("RK_Shubing", 0, 300);
            Put("Skullspike", 0, 310);
            Pawn visitor = Colonist(0, 300, colonist: false);
            // Only the master switch is cleared, and the next assertion confirms the sub-flags
            // stay true, so every absent effect here comes from this switch.
            Settings.enableSpecialStatues = false;
            map.TickRare();
            Assert.True(Settings.enableShubingBlessing && Settings.enableShubingSkullMood && Settings.enableMuffinCreativity);
            Assert.Equal(0, Count(inspired, Muffin));
            Assert.Equal(0, Count(visitor, Blessing));
            Assert.Empty(Memories(inspired, Skulls));
            Assert.Empty(Memories(inspired, Ugly));
        }

        [Fact]
        public void NonHumanlikeAndDeadPawnsAreSkipped()
        {
            Put("RK_Muffin", 0);
            Put("RK_Shubing", 0);
            Pawn animal = Colonist(5, colonist: false);
            // Both pawns stand near both statue kinds, yet neither may gain hediffs, and the dead
            // one may gain no memories.
            animal.RaceProps.Humanlike = false;
            Pawn dead = Colonist(5);
            dead.Dead = true;
            map.TickRare();
            Assert.Empty(animal.health.hediffSet.hediffs);
            Assert.Empty(dead.health.hediffSet.hediffs);
            Assert.Empty(dead.needs.mood.thoughts.memories.Memories);
        }
    }
}

// Does the game's part for the mod, through the stand-in in stubs/: start, settings page, a map
// with both statues, and work by an inspired colonist.
using RimWorld;
using UnityEngine;
using Verse;

// 1. Start as the game does.
string root = AppContext.BaseDirectory;
while (!Directory.Exists(Path.Combine(root, "Defs"))) root = Path.GetDirectoryName(root)!;
// Deletes the settings folder left by an earlier run, so Scribe.Load finds no file and every
// setting starts at its field default.
GenFilePaths.ConfigFolderPath = Path.Combine(Path.GetTempPath(), "WelveTorExample");
if (Directory.Exists(GenFilePaths.ConfigFolderPath)) Directory.Delete(GenFilePaths.ConfigFolderPath, true);
ModContentPack content = new ModContentPack(root);
// Loads the game's defs and then this folder's Defs/, and resolves def references by name. This
// has to run before the mod and start-up classes, which look defs up in DefDatabase.
PlayDataLoader.LoadAllPlayData(content);
WelveTor.WelveTor mod = new WelveTor.WelveTor(content);
// Runs the start-up class constructors, then drains whatever those and the mod queued through
// LongEventHandler.ExecuteWhenFinished.
StaticConstructorOnStartupUtility.CallAll();
LongEventHandler.ExecuteToExecuteWhenFinished();
// GetNamedSilentFail gives null for an absent defName, so the label reads below would throw if a
// def failed to load.
ThingDef muffin = DefDatabase<ThingDef>.GetNamedSilentFail("RK_Muffin");
ThingDef shubing = DefDatabase<ThingDef>.GetNamedSilentFail("RK_Shubing");
ThingDef sculpture = DefDatabase<ThingDef>.GetNamedSilentFail("SculptureSmall");
Console.WriteLine($"Started; loaded {muffin.label}, {shubing.label}");

// 2. Settings page.
void Draw(string click)
{
    // Listing_Standard flips only the checkbox whose label equals click, and End resets Click, so
    // each call simulates at most one click. A null click just draws the page.
    Listing_Standard.Click = click;
    mod.DoSettingsWindowContents(new Rect(0, 0, 600, 400));
    Console.WriteLine($"{(click == null ? "draw" : "click " + click)}: {string.Join(" | ", Listing_Standard.Drawn)}");
}
void ShowBuildMenu()
{
    foreach (ThingDef def in new[] { muffin, shubing, sculpture })
        Console.WriteLine($"  {def.defName}: category {def.designationCategory?.defName ?? "none"}, visible {new Designator_Build(def).Visible}");
}
Console.WriteLine($"Settings category: {mod.SettingsCategory()}");
Draw(null);
// The same row is clicked twice, with the build menu listed after each click, to show the statues
// leaving and returning.
Draw("启用特殊雕像");
ShowBuildMenu();
Draw("启用特殊雕像");
ShowBuildMenu();
Draw("马芬雕像的创意");
// A second mod object over the same content, with the queue drained again, imitates a new game
// start. The print that follows therefore shows what that start reads back from the saved file.
mod = new WelveTor.WelveTor(content);
LongEventHandler.ExecuteToExecuteWhenFinished();
WelveTor.RK_Settings s = WelveTor.WelveTor.Settings;
Console.WriteLine($"New start reads: statues {s.enableSpecialStatues}, blessing {s.enableShubingBlessing}, skull mood {s.enableShubingSkullMood}, creativity {s.enableMuffinCreativity}");
Draw("马芬雕像的创意");

// 3. A map with two statues of each kind.
Map map = new Map();
// Everything is placed at y = 0; only x and z count for IntVec3.DistanceToSquared.
Thing Spawn(Thing thing, int x, int z) => GenSpawn.Spawn(thing, new IntVec3(x, 0, z), map);
// Skill 12 gives base quality 12 / 3 = 4, which is Excellent in QualityUtility here.
Pawn NewPawn(string name, int x, int z, bool colonist = true) => (Pawn)Spawn(new Pawn { LabelShort = name, IsFreeColonist = colonist, skillLevel = 12 }, x, z);
Spawn(ThingMaker.MakeThing(muffin), 0, 0);
Spawn(ThingMaker.MakeThing(muffin), 100, 0);
// The two shubing statues sit at z = 200, far from the muffin statues at z = 0.
Spawn(ThingMaker.MakeThing(shubing), 0, 200);
Spawn(ThingMaker.MakeThing(shubing), 100, 200);
ThingDef spike = DefDatabase<ThingDef>.GetNamedSilentFail("Skullspike");
// The spike at (50, 200) is 50 cells from each shubing statue. The spikes at (0, 230) and (10,
// 240) are about 30 and 41 cells from the first one.
Spawn(ThingMaker.MakeThing(spike), 50, 200);
Spawn(ThingMaker.MakeThing(spike), 0, 230);
Spawn(ThingMaker.MakeThing(spike), 10, 240);
Pawn ann = NewPawn("Ann", 5, 0);
Pawn bob = NewPawn("Bob", 60, 0);
NewPawn("Cid", 300, 300);
NewPawn("Visitor", 0, 210, colonist: false);
void Tick(string what)
{
    // Map.TickRare ticks only things whose def has tickerType Rare, so the statues act here and
    // the pawns do not.
    map.TickRare();
    Console.WriteLine($"Rare tick ({what}):");
    foreach (Pawn p in map.mapPawns.AllPawnsSpawned)
        Console.WriteLine($"  {p.LabelShort} at {p.Position}: hediffs [{string.Join(", ", p.health.hediffSet.hediffs.Select(h => h.Label))}]"
            + $" memories [{string.Join(", ", p.needs.mood.thoughts.memories.Memories.Select(m => $"{m.def.defName} stage {m.CurStageIndex} {m.CurStage.label}"))}]");
}
Tick("start");
// Distance² to the muffin statue at (0, 0) is 60² + 10² = 3700, about 60.8 cells. To the one at
// (100, 0) it is 40² + 10² = 1700, about 41.2 cells.
ann.Position = new IntVec3(60, 0, 10);
Tick("Ann out of the first muffin statue's range, inside the second's");
ann.Position = new IntVec3(300, 0, 0);
Tick("Ann out of both");
// Turns each of the three rows off in turn and ticks after each one, so the printout shows what
// each switch removes.
foreach (string row in new[] { "马芬雕像的创意", "沙皇雕像的赐福", "沙皇的特殊心情增益" })
{
    Draw(row);
    Tick(row + " off");
}
Draw("马芬雕像的创意");
Tick("creativity on again");

// 4. Work by a colonist with the muffin hediff (Bob) and one without (Ann).
int cell = 20;
foreach (Pawn worker in new[] { bob, ann })
{
    QualityCategory quality = QualityUtility.GenerateQualityCreatedByPawn(worker);
    Thing product = GenRecipe.PostProcessProduct(ThingMaker.MakeThing(sculpture), worker);
    Frame frame = (Frame)Spawn(new Frame(sculpture), cell, cell++);
    frame.CompleteConstruction(worker);
    // CompleteConstruction destroys the frame and spawns the built thing on the same cell, so it
    // is found there by def.
    Thing built = map.thingGrid.ThingsAt(frame.Position).First(t => t.def == sculpture);
    // A null art title prints as "none".
    Console.WriteLine($"{worker.LabelShort} (skill {worker.skillLevel}): quality {quality}, crafted art active {product.TryGetComp<CompArt>().Active}, built art {built.TryGetComp<CompArt>().title ?? "none"}");
}

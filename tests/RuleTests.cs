/*
 * Checks the pure rules behind the plug-in's jobs without the game: boss factor and drop counts,
 * which fights get a buff, the ledger that holds stacks and arms one boss, the chat echo window,
 * the world-change decision, the settings code, shrine spacing and spots, OBJ parsing, chat text
 * and id minting. Each expected value is traced by hand from small inputs.
 */
using System.Collections.Generic;
using MuckShrineOfTheMountain;
using Xunit;

// The rules the jobs rest on, through the plug-in's Unity-free classes.
public class MountainMathTests
{
    [Fact]
    public void FactorGrowsPerStackUpToTheCap()
    {
        // The factor is 1 plus stacks times the per-stack bonus: 3 × 1 gives 4, while 128 × 4 is
        // capped at the default 8, or at 5 when that cap is passed.
        Assert.Equal(4f, MountainMath.Factor(3, 1f));
        Assert.Equal(8f, MountainMath.Factor(128, 4f));
        Assert.Equal(5f, MountainMath.Factor(128, 4f, 5f));
        // A cap below 1 is ignored for the default one.
        Assert.Equal(8f, MountainMath.Factor(128, 4f, 0.5f));
        // No per-stack bonus leaves the factor at 1, and a NaN factor leaves a multiplier of 2
        // unchanged.
        Assert.Equal(1f, MountainMath.Factor(5, 0f));
        Assert.Equal(2f, MountainMath.ScaledMultiplier(2f, float.NaN));
    }

    [Fact]
    public void DropsArePerStackUpToTwelve()
    {
        // Drops are stacks times drops per stack, capped at 12: 5 × 3 = 15 gives 12, int.MaxValue
        // × 6 must also give 12 rather than wrapping, and 0 per stack gives none.
        Assert.Equal(3, MountainMath.BonusDrops(3, 1));
        Assert.Equal(12, MountainMath.BonusDrops(5, 3));
        Assert.Equal(12, MountainMath.BonusDrops(int.MaxValue, 6));
        Assert.Equal(0, MountainMath.BonusDrops(3, 0));
    }

    [Fact]
    public void OnlyAPlainBossOnABossNightWithStacksIsOffered()
    {
        // Two stacks at 1 each give factor 3 and 2 drops; no boss night, a third argument of 0
        // instead of -1, or no stacks leave the offer inactive.
        FightBuff buff = MountainMath.Offer(2, true, -1, 1f, 1);
        Assert.True(buff.Active);
        Assert.Equal(3f, buff.Factor);
        Assert.Equal(2, buff.BonusDrops);
        Assert.False(MountainMath.Offer(2, false, -1, 1f, 1).Active);
        Assert.False(MountainMath.Offer(2, true, 0, 1f, 1).Active);
        Assert.False(MountainMath.Offer(0, true, -1, 1f, 1).Active);
    }
}

public class MountainLedgerTests
{
    static MountainLedger Armed(int mobId)
    {
        var ledger = new MountainLedger();
        ledger.AddStack();
        ledger.AddStack();
        ledger.Commit(mobId, ledger.Peek(true, -1, 1f, 1));
        return ledger;
    }

    [Fact]
    public void CommitArmsTheFirstBossOnly()
    {
        MountainLedger ledger = Armed(5);
        Assert.Equal(0, ledger.Stacks);
        Assert.Equal(5, ledger.ArmedMobId);
        Assert.Equal(2, ledger.ArmedStacks);
        // While a boss is armed, new stacks wait: Peek offers nothing and a commit for mob 6 is
        // ignored.
        ledger.AddStack();
        Assert.False(ledger.Peek(true, -1, 1f, 1).Active);
        ledger.Commit(6, MountainMath.Offer(1, true, -1, 1f, 1));
        Assert.Equal(5, ledger.ArmedMobId);
        Assert.Equal(1, ledger.Stacks);
    }

    [Fact]
    public void AGoneBossGivesItsStacksBack()
    {
        MountainLedger ledger = Armed(5);
        ledger.AddStack();
        // True keeps the armed boss; false releases it, and its 2 stacks join the pending 1 for 3.
        ledger.ReleaseIfGone(true);
        Assert.True(ledger.Armed);
        ledger.ReleaseIfGone(false);
        Assert.False(ledger.Armed);
        Assert.Equal(3, ledger.Stacks);
    }

    [Fact]
    public void OnlyTheArmedBossDyingOnABossNightIsRewarded()
    {
        MountainLedger ledger = Armed(5);
        int drops;
        // No reward off a boss night or for another mob; the armed mob pays 2 drops once and is
        // disarmed, so a second claim fails.
        Assert.False(ledger.TryTakeReward(false, 5, out drops));
        Assert.False(ledger.TryTakeReward(true, 6, out drops));
        Assert.True(ledger.TryTakeReward(true, 5, out drops));
        Assert.Equal(2, drops);
        Assert.False(ledger.Armed);
        Assert.False(ledger.TryTakeReward(true, 5, out drops));
    }

    [Fact]
    public void ANewMapReleasesTheFightAndANewWorldDropsEverything()
    {
        MountainLedger ledger = Armed(5);
        // A new map releases the fight and returns its 2 stacks; a new world clears both the armed
        // fight and the pending stacks.
        ledger.OnNewMap();
        Assert.False(ledger.Armed);
        Assert.Equal(2, ledger.Stacks);
        ledger.Commit(7, ledger.Peek(true, -1, 1f, 1));
        ledger.AddStack();
        ledger.OnNewWorld();
        Assert.False(ledger.Armed);
        Assert.Equal(0, ledger.Stacks);
    }
}

public class GateTests
{
    [Fact]
    public void EchoGateSwallowsTheSameLineInsideItsWindow()
    {
        var gate = new EchoGate();
        // The window is two seconds per line: a at 11 comes 1 second after 10 and is swallowed,
        // while b is a different line.
        Assert.True(gate.Allow("a", 10f));
        Assert.False(gate.Allow("a", 11f));
        Assert.True(gate.Allow("b", 11f));
        // Half-open: at exactly two seconds the line prints again.
        Assert.True(gate.Allow("b", 13f));
        // A clock that went back makes the line new.
        Assert.True(gate.Allow("b", 12f));
        // After Reset, b at 12.5 prints although it comes 0.5 seconds after the last b.
        gate.Reset();
        Assert.True(gate.Allow("b", 12.5f));
    }

    [Theory]
    [InlineData(false, false, false, PlaceKind.MissingManager)]
    [InlineData(false, true, true, PlaceKind.MissingManager)]
    [InlineData(true, true, true, PlaceKind.AlreadyPlaced)]
    [InlineData(true, false, true, PlaceKind.NewWorld)]
    [InlineData(true, true, false, PlaceKind.NewMap)]
    public void WorldGateDecidesByManagerThenSeed(bool alive, bool sameManager, bool sameSeed, object kind)
    {
        // A missing manager wins over both flags; with a live manager, the same manager and seed
        // mean already placed, a new manager means a new world, and a new seed means a new map.
        Assert.Equal(kind, WorldGate.Decide(alive, sameManager, sameSeed));
    }

    [Fact]
    public void ConfigStampIsFixedWidthAndFollowsEachValue()
    {
        // Nine settings give eight uppercase hex digits, the same for equal values, different when
        // the first or last value changes, and still eight digits for negatives.
        string code = ConfigStamp.Code(2, 8000, 2, 1000, 8000, 1, 100, 300, 100);
        Assert.Matches("^[0-9A-F]{8}$", code);
        Assert.Equal(code, ConfigStamp.Code(2, 8000, 2, 1000, 8000, 1, 100, 300, 100));
        Assert.NotEqual(code, ConfigStamp.Code(3, 8000, 2, 1000, 8000, 1, 100, 300, 100));
        Assert.NotEqual(code, ConfigStamp.Code(2, 8000, 2, 1000, 8000, 1, 100, 300, 101));
        Assert.Matches("^[0-9A-F]{8}$", ConfigStamp.Code(-1, -1, -1, -1, -1, -1, -1, -1, -1));
    }
}

public class PlacementTests
{
    [Fact]
    public void SpacingAcceptsExactlyTheMinimumApart()
    {
        var placed = new List<(double x, double z)> { (0, 0) };
        // (3, 4) is exactly 5 from the origin and passes; (3, 3.9) is about 4.92 and fails. Counts
        // clamp to 0 through 16.
        Assert.True(Placement.FarEnough(placed, 3, 4, 5f));
        Assert.False(Placement.FarEnough(placed, 3, 3.9, 5f));
        Assert.Equal(16, Placement.ClampCount(99));
        Assert.Equal(0, Placement.ClampCount(-3));
    }

    [Fact]
    public void CandidatesFollowTheSeedAndStayInsideTheSquare()
    {
        float half = Placement.HalfExtent(400, 1f);
        // 200 is half of the 400 map size at scale 1; every candidate must stay within ±200 and
        // never have x equal to z.
        Assert.Equal(200f, half);
        for (int attempt = 0; attempt < 200; attempt++)
        {
            var (x, z) = Placement.Candidate(-7, attempt, half);
            Assert.InRange(x, -half, half);
            Assert.InRange(z, -half, half);
            Assert.NotEqual(x, z);
        }
        Assert.Equal(Placement.Candidate(4242, 3, half), Placement.Candidate(4242, 3, half));
        Assert.NotEqual(Placement.Candidate(4242, 3, half), Placement.Candidate(4243, 3, half));
    }
}

public class ObjModelTests
{
    [Fact]
    public void FacesAreFannedWithNegativeIndicesCountingBack()
    {
        ObjModel model = ObjModel.Parse("v 0 0 0\nv 1 0 0\nv 1 1 0\nv 0 1 0\nv 0 2 0\r\nf 1 2 3 4 5\nf -3 -2 -1\nf 1 2\n");
        // Five corners fan into three triangles, the negative face adds one, and the two-corner
        // face adds none, for 4 in all; the CRLF line ending must also parse.
        Assert.Equal(4, model.Triangles);
        // Positions are flat, three floats a corner and nine a triangle, so the second triangle
        // starts at 9 and the fourth at 27.
        List<float> p = model.Parts[0].Positions;
        // The fan's second triangle is corners 1, 3, 4.
        Assert.Equal(new float[] { 0, 0, 0, 1, 1, 0, 0, 1, 0 }, p.GetRange(9, 9));
        // -3 is the third vertex from the end: vertex 3.
        Assert.Equal(new float[] { 1, 1, 0 }, p.GetRange(27, 3));
    }

    [Fact]
    public void EachRunOfAMaterialIsItsOwnPart()
    {
        ObjModel model = ObjModel.Parse("v 0 0 0\nv 1 0 0\nv 0 1 0\nf 1 2 3\nusemtl gold\nf 1/1/1 2/2/2 3/3/3\nusemtl stone\nf 1 2 3\n");
        // Faces before any usemtl count as stone, and going back to stone after gold starts a new
        // part.
        Assert.Equal(new[] { "stone", "gold", "stone" }, model.Parts.ConvertAll(part => part.Material));
        Assert.Empty(ObjModel.Parse("").Parts);
    }
}

public class MountainTextTests
{
    [Fact]
    public void UseLinesCountStacksAndUsesLeft()
    {
        Assert.Equal("Shrine of the Mountain: Ann added a stack (1 stack on the next boss). 3 uses left here.",
            MountainText.Activation("Ann", 1, 3));
        Assert.EndsWith("(2 stacks on the next boss). 1 use left here.", MountainText.Activation("Ann", 2, 1));
        Assert.EndsWith("It is spent.", MountainText.Activation("Ann", 2, 0));
        // A 40-character name with 10 stacks and 5 uses is cut to exactly ChatMax characters.
        Assert.Equal(MountainText.ChatMax, MountainText.Activation(new string('x', 40), 10, 5).Length);
        Assert.Equal("", MountainText.Fit(null));
        Assert.Null(MountainText.Payout(0));
        Assert.Equal("The mountain boss falls. An extra powerup spills out.", MountainText.Payout(1));
    }

    [Fact]
    public void PlayerNamesAreCleanedForChat()
    {
        // Blank names fall back to Someone, line breaks become spaces, names are cut to 40
        // characters, and an unknown player id also reads as Someone.
        Assert.Equal("Someone", MountainText.Player(" \n"));
        Assert.Equal("A B", MountainText.Player("A\nB"));
        Assert.Equal(new string('x', 40), MountainText.Player(new string('x', 50)));
        Assert.Equal("Someone", PlayerNames.Of(-12345));
    }

    [Fact]
    public void OnlyLinesStartingWithOurHeadsAreOurs()
    {
        Assert.True(MountainText.IsOurs(MountainText.Activation("Ann", 1, 1)));
        Assert.True(MountainText.IsOurs(MountainText.Payout(2)));
        Assert.False(MountainText.IsOurs("Ann: Shrine of the Mountain: hi"));
        Assert.False(MountainText.IsOurs(null));
    }
}

public class ObjectIdsTests
{
    [Fact]
    public void TakenIdsAreSkippedUntilTheTriesRunOut()
    {
        int next = 0;
        int id, skipped;
        // Ids 0 to 2 are taken, so 3 is minted after 3 skips; then, with every id taken, 5 tries
        // use up 4 to 8 and fail with -1, leaving next at 9.
        Assert.True(ObjectIds.TryMint(() => next++, i => i < 3, 10, out id, out skipped));
        Assert.Equal(3, id);
        Assert.Equal(3, skipped);
        Assert.False(ObjectIds.TryMint(() => next++, i => true, 5, out id, out skipped));
        Assert.Equal(-1, id);
        Assert.Equal(5, skipped);
        Assert.Equal(9, next);
    }
}

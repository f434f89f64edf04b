using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

/// <summary>
/// Tests the kraken sequence on a boat scene from SeaTest. Six big tentacles are spread along x
/// from -7.5 to 7.5, three units apart, each cut through a CutEvent that also counts toward the
/// kraken. Two small tentacles start at y -5, and there is a sailing captain and a hidden happy
/// one. The test checks that KrakenAttack brings up the tentacles one by one on a timed schedule
/// and stops the boat. It then checks that six slashes end the fight, restore the boat and swap in
/// the happy captain.
/// </summary>
public class KrakenTests : SeaTest
{
    [Fact]
    public void TheKrakenRisesInOrderAndSixCutsEndItWithTheHappyCaptain()
    {
        MakeBoat();
        CaptainAI happy = Captain(false), sailing = Captain();
        KrakenManager kraken = Add<KrakenManager>("Kraken", default);
        kraken._cam = kraken.gameObject.AddComponent<Cinemachine.CinemachineVirtualCamera>();
        // Twelve frames each; a box standing from y 0 to 4 once risen; a cut event.
        Tentacle[] big = Enumerable.Range(0, 6).Select(i => Add<Tentacle>("Tentacle", new Vector3(3 * i - 7.5f, 0, 0))).ToArray();
        foreach (Tentacle t in big)
        {
            Set(t, "_refKeeper", k);
            t.frames = Demo.Blank("Rise", 12).frames;
            t.gameObject.AddComponent<MeshRenderer>();
            BoxCollider box = t.gameObject.AddComponent<BoxCollider>();
            box.center = Vector3.up * 2;
            box.size = new Vector3(1, 4, 1);
            CutEvent cut = t.gameObject.AddComponent<CutEvent>();
            cut.OnCut = new UnityEvent();
            // Each slash both cuts the tentacle and adds to the kraken's count, in that order.
            cut.OnCut.AddListener(t.CutTentacle);
            cut.OnCut.AddListener(kraken.IncrementTentaclesCut);
            t.gameObject.SetActive(true);
        }
        // The small tentacles sit at x -3 and 3, below the water line at y -5, set to appear.
        SmallTentacle[] small = new[] { -3f, 3f }.Select(x => Add<SmallTentacle>("Small", new Vector3(x, -5, 0))).ToArray();
        foreach (SmallTentacle s in small)
        {
            s.gameObject.AddComponent<Paper>();
            Set(s, "_appear", true);
            s.gameObject.SetActive(true);
        }
        Set(kraken, "_refKeeper", k);
        Set(kraken, "_bigTentacles", big);
        Set(kraken, "_smallTentacles", small);
        Set(kraken, "_captainSailing", sailing.gameObject);
        Set(kraken, "_captainHappy", happy.gameObject);
        kraken.gameObject.SetActive(true);
        boat.BackToNormalSpeed(0);
        Run(0.1f);

        kraken.KrakenAttack();
        // The attack raises the kraken camera to priority 25 at once.
        Assert.Equal(25, kraken._cam.Priority);
        Run(1.1f);
        Paper sheet = sailing.GetComponentInChildren<Paper>();
        Assert.True(Posted("Play_Capitaine_Krakot") && small.All(s => s.gameObject.activeSelf) && sheet.GetStateId() == sheet.GetId("Talk"));
        for (int n = 0; n < 5; n++)
        {
            // Before wait n, exactly the first n tentacles are visible. The waits are 1, 0.5, 1
            // and 0.5 s, so tentacles 0 and 1 show 1.5 s in.
            Assert.True(big.Select(t => t.GetComponent<MeshRenderer>().enabled).SequenceEqual(big.Select((t, i) => i < n)));
            Run(new[] { 1, 0.5f, 1, 0.5f, 0 }[n]);
        }
        BoxCollider risen = big[3].GetComponent<BoxCollider>();
        // Tentacle 3's collider starts sunk at center y -9, and after 200 frames it stands at 2.
        Assert.Equal(-9, risen.center.y);
        Host.Frames(200);
        Assert.True(risen.center.y == 2 && boat.moveSpeed == 0 && boat.amplitude == 5 && small.All(s => s.transform.position.y > -5.7f));

        for (int i = 0; i < 6; i++)
        {
            // Each slash aims 2 up from a tentacle's base, at the middle of its box. Tentacle 4
            // shows from the second slash, tentacle 5 from the fourth.
            Slash(big[i].transform.position + Vector3.up * 2);
            Assert.Equal(i >= 1, big[4].GetComponent<MeshRenderer>().enabled);
            Assert.Equal(i >= 3, big[5].GetComponent<MeshRenderer>().enabled);
            if (i == 3) Run(1.5f);
        }
        Assert.True(Posted("Play_Puzzle_Success_2") && AkSoundEngine.States["Boat_Music"] == "End" && kraken._cam.Priority == 0);
        Run(3.1f);
        // Three seconds after the last cut: victory sound, a wider and faster boat, small
        // tentacles destroyed, tentacle 3 hidden with its collider off.
        Assert.True(Posted("Play_Capitaine_Victory") && boat.amplitude == 10 && boat.moveSpeed == 4 && small.All(s => s == null));
        Assert.False(big[3].GetComponent<MeshRenderer>().enabled || risen.enabled);
        Run(7.6f);
        // 7.6 s later the boat slows to 2 and the happy captain has replaced the sailing one, also
        // in k.captain.
        Assert.True(boat.moveSpeed == 2 && !sailing.gameObject.activeSelf && happy.gameObject.activeSelf && k.captain == happy);
        NoExceptions();
    }
}

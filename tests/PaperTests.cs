/*
 * Checks the paper-sheet components: mesh and collider sizing, state playback with queued and
 * one-shot animations, bent and noisy meshes, a particle spawner with self-destroying pieces, and
 * a rope that follows a fisherman's frames. Sheet builds an inactive sheet and forces every added
 * state to 10 fps, so Run durations map directly to frame counts. Box reads the collider mesh
 * bounds to measure what each sheet built.
 */
using UnityEngine;
using Xunit;

public class PaperTests : EngineTest
{
    static GameObject Sheet(string name, float size, params PaperState[] states)
    {
        GameObject go = Demo.Sheet(name, default, size);
        foreach (PaperState s in states) s.fps = 10f;
        go.GetComponent<Paper>().states.AddRange(states);
        return go;
    }

    static Bounds Box(Component c) => c.GetComponent<MeshCollider>().sharedMesh.bounds;

    [Fact]
    public void PaperBuildsItsSheetAndPlaysQueuesAndOneShotsItsStates()
    {
        Paper paper = Sheet("Guy", 2f, Demo.Blank("Walk", 4), Demo.Blank("Jump", 2, false), Demo.Blank("Wave", 3, false)).GetComponent<Paper>();
        Paper sign = Sheet("Sign", 2f).GetComponent<Paper>();
        sign.horizontal = true;
        // A 128 by 64 texture has a 2:1 aspect, so the upright sheet of size 2 becomes 4 by 2 and
        // the horizontal sign 2 by 1.
        paper.states[0].frames[0].texture = sign.states[0].frames[0].texture = new Texture2D(128, 64);
        Activate(paper.gameObject, sign.gameObject);
        Assert.Equal(new Vector3(4f, 2f, 0f), Box(paper).size);
        Assert.Equal(new Vector3(2f, 1f, 0f), Box(sign).size);

        void Is(string state, int frame) => Assert.Equal((paper.GetId(state), frame), (paper.GetStateId(), paper.GetFrame()));
        // The sheet's default state sits at index 0, so Walk is states[1].
        paper.SetAnimation("Walk");
        // At 10 fps, 0.25 s reaches frame 2, and setting Walk again does not restart it.
        Run(0.25f);
        paper.SetAnimation("Walk");
        Is("Walk", 2);
        Assert.Same(paper.states[1].frames[2].texture, paper.GetComponent<Renderer>().material.mainTexture);
        // Jump is queued behind Walk's remaining frames: 0.2 s later it is at frame 0, and 0.3 s
        // after that at frame 1.
        paper.SetAnimationAfter("Jump");
        Run(0.2f);
        Is("Jump", 0);
        Run(0.3f);
        Is("Jump", 1);
        // The one-shot Wave plays its three frames and then hands back to Jump at frame 0.
        paper.SetAnimationOneShot("Wave");
        Run(0.25f);
        Is("Wave", 2);
        Run(0.1f);
        Is("Jump", 0);
        NoExceptions();
    }

    [Fact]
    public void BendPaperBendsAlongItsCurveWhenAskedWithItsColliderAndNoiseRipplesASheet()
    {
        GameObject flag = Sheet("Flag", 3f), wall = Sheet("Wall", 3f);
        BendPaper bend = flag.AddComponent<BendPaper>();
        // Reset sets the starting curve; moving p3 to z = 1 gives the collider a depth of 1.
        bend.Reset();
        bend.p3.z = 1f;
        wall.AddComponent<NoiseMesh>();
        Activate(flag, wall);
        Run(0.1f);
        Assert.Equal(new Vector3(3f, 3f, 1f), Box(bend).size);
        // Noise gives the flat wall a small depth, between 0.01 and 0.2.
        Assert.InRange(wall.GetComponent<MeshFilter>().sharedMesh.bounds.size.z, 0.01f, 0.2f);

        bend.p3.z = 2f;
        // With isUpdate on, the new p3 of 2 reaches the collider on the next step.
        bend.isUpdate = true;
        Run(0.1f);
        Assert.Equal(2f, Box(bend).size.z);
        NoExceptions();
    }

    [Fact]
    public void ParticleSystemPopsRandomSizedPiecesAtOnceThenAtItsDelayThatAutoDestroy()
    {
        GameObject prefabs = Make("Prefabs"), tree = Make("Tree");
        Paper leaf = Demo.Sheet("Leaf", default, 1f, prefabs.transform).GetComponent<Paper>();
        // Each piece removes itself 1.5 s after it spawns.
        Set(leaf.gameObject.AddComponent<ParticleAutoDestroy>(), "lifetime", 1.5f);
        GenericParticleSystem leaves = tree.AddComponent<GenericParticleSystem>();
        Set(leaves, "prefab", new[] { leaf });
        Set(leaves, "delay", 1f);
        Set(leaves, "maxSize", 2f);
        Activate(leaf.gameObject, tree);
        void Pieces(float seconds, int count)
        {
            Run(seconds);
            Assert.Equal(count, tree.transform.childCount);
        }
        float Size(int i) => Box(tree.transform.GetChild(i)).size.y;

        // One piece spawns at once and one at the 1 s delay, each sized differently but within
        // maxSize; by 1.7 s the first piece has expired.
        Pieces(1.1f, 2);
        Assert.True(Size(0) != Size(1) && Size(0) <= 2f && Size(1) <= 2f);
        Pieces(0.6f, 1);
        // Switching generation on adds a piece, and once it is off and 2 s pass, every remaining
        // piece has expired.
        leaves.ToggleGeneration(true);
        Pieces(0.5f, 2);
        leaves.ToggleGeneration(false);
        Pieces(2f, 0);
        NoExceptions();
    }

    [Fact]
    public void FishermanRopeTakesThePoseOfTheFishermansFrame()
    {
        Paper fisherman = Sheet("Fisherman", 2f, Demo.Blank("Fish", 6)).GetComponent<Paper>();
        // Removing the default state leaves Fish as the only state, at index 0.
        fisherman.states.RemoveAt(0);
        GameObject rope = Make("Rope", new Vector3(1f, 2f, 3f));
        rope.AddComponent<FishermanRope>().fisherman = fisherman;
        Activate(fisherman.gameObject, rope);

        // Each row gives a time step and the rope's expected offset from its start at (1, 2, 3);
        // the last two rows expect the same offset after successive steps.
        foreach ((float t, float x, float y, float z) in new[] { (0.05f, 0.001f, -0.017f, 0.001f), (0.3f, 0.182f, 0.137f, 0.064f),
            (0.1f, -0.066f, 0.097f, -0.023f), (0.1f, -0.066f, 0.097f, -0.023f) })
        {
            Run(t);
            Assert.True(Vector3.Distance(new Vector3(1f + x, 2f + y, 3f + z), rope.transform.position) < 1e-4f);
        }
        NoExceptions();
    }
}

/*
 * Spawns a random Paper from the prefab array on each tick, either as a child of this object or at
 * its position and rotation. Awake starts or skips the loop according to playOnAwake, and
 * ToggleGeneration restarts or stops it.
 */
using System.Collections;
using UnityEngine;

public class GenericParticleSystem : MonoBehaviour
{
	[SerializeField] private Paper[] prefab;
	[SerializeField] private float delay = 2;
	[SerializeField] private bool randomDelay = false;
	[SerializeField, Range(0f, 10f)] private float minDelay = 2;
	[SerializeField, Range(0f, 10f)] private float maxDelay = 5;
	[SerializeField, Range(0f, 10f)] private float size = 1;
	[SerializeField, Range(0f, 2f)] private float minSize = 0;
	[SerializeField, Range(0f, 2f)] private float maxSize = 0;
	[SerializeField] private bool randomSize = true;
	private bool generate;
	[SerializeField] private bool playOnAwake = true;
	[SerializeField] private bool _attachToThis = true;
	private Coroutine generateRoutine;

	void Awake()
	{
		ToggleGeneration(playOnAwake);
	}

	public void ToggleGeneration(bool active)
	{
		// Stopping the old routine first keeps at most one Generate loop running, even when called
		// with true twice.
		if (generateRoutine != null)
		{
			StopCoroutine(generateRoutine);
			generateRoutine = null;
		}
		generate = active;

		if (generate)
		{
			generateRoutine = StartCoroutine(Generate());
		}
	}

	IEnumerator Generate()
	{
		while (generate)
		{
			Pop();
			// The first Pop happens at once, and the delay is rolled again after each spawn.
			float nextDelay = randomDelay ? Random.Range(minDelay, maxDelay) : delay;
			yield return new WaitForSeconds(nextDelay);
		}
	}

	public void Pop()
	{
        Paper paper;

        if (!_attachToThis)
        {
            paper = Instantiate(prefab[Random.Range(0, prefab.Length)], transform.position, transform.rotation);
        }
        else
        {
            paper = Instantiate(prefab[Random.Range(0, prefab.Length)], transform);
        }
        // With randomSize on, the size comes from minSize to maxSize, both 0 by default; size
        // applies only when randomSize is off.
        paper.size = randomSize ? Random.Range(minSize, maxSize) : size;
		paper.Generate();
	}


}

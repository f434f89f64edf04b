using System.Collections;
using UnityEngine;

/// <summary>
/// The garden cat: when the dog comes by, they become friends. The cat purrs and plays its Friends
/// animation, and counts as helped for the ending.
/// </summary>
public class CatFriend : MonoBehaviour
{
    [SerializeField] private ReferenceKeeper _refKeeper;
    [SerializeField] private float _duration = 10f;

    private bool _playing;

    public void PlayFriends()
    {
        _refKeeper.CatHelped = true;
        // A dog coming back while they play does not restart it.
        if (!_playing)
        {
            StartCoroutine(Friends());
        }
    }

    private IEnumerator Friends()
    {
        _playing = true;
        Paper paper = GetComponentInChildren<Paper>();
        // The route walker would set its own animations, so it rests meanwhile.
        AnimalController walker = GetComponent<AnimalController>();
        bool walkerWasEnabled = walker && walker.enabled;
        if (walker)
        {
            walker.enabled = false;
        }

        _refKeeper.PostEvent("Play_Cat_Pourring", gameObject);
        float timer = _duration;
        while (timer > 0f)
        {
            paper.SetAnimation("Friends");
            timer -= Time.deltaTime;
            yield return null;
        }
        _refKeeper.PostEvent("Stop_Cat_Pourring", gameObject);

        paper.SetAnimation("Idle");
        if (walker)
        {
            walker.enabled = walkerWasEnabled;
        }
        _playing = false;
    }
}

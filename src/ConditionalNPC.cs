/*
 * Swaps an NPC between an initial and a conditional GameObject, driven by story flags read from
 * ReferenceKeeper and by which NPC is watched. UpdateCondition stops the NPC voice and sets the
 * pair according to each case. Update calls it whenever auto checking is on and the flag tuple has
 * changed, and IncrementBarberCount calls it on the third cut. The fisherman case plays a fall
 * animation in a coroutine before opening that NPC's dialogue.
 */
using System.Collections;
using UnityEngine;

public class ConditionalNPC : MonoBehaviour
{
    [SerializeField] private ReferenceKeeper _refKeeper;
    [SerializeField] private ConditionalNPCs _watchedNPC;
    [SerializeField] private GameObject _initialNPC;
    [SerializeField] private GameObject _conditionalNPC;

    [SerializeField] private bool _autoCheck;

    public bool DogSignCut { get; set; }

    private int barberHelpCuts;
    /// <summary>
    /// Nullable, so the first auto-checked Update always runs, because null differs from any tuple.
    /// </summary>
    private (bool, bool, bool)? _checkedState;

    /// <summary>
    /// Checks again only when the story state changes, so the voice stop, the swap and the fall run
    /// once per change rather than every frame.
    /// </summary>
    private void Update()
    {
        (bool, bool, bool) state = (_refKeeper.DogFollowing, _refKeeper.GuyHasRing, DogSignCut);
        if(_autoCheck && _checkedState != state)
        {
            _checkedState = state;
            UpdateCondition((int)_watchedNPC);
        }
    }

    /// <summary>
    /// Takes an int that is cast to ConditionalNPCs, so it can be called with a raw value as well
    /// as the watched enum.
    /// </summary>
    [EnumAction(typeof(ConditionalNPCs))]
    public void UpdateCondition(int watchedNPC)
    {
        switch ((ConditionalNPCs)watchedNPC)
        {
            case ConditionalNPCs.Garcia:
                _refKeeper.PostEvent("Stop_PNJ");
                // The initial Garcia shows when the dog is not following or the sign is cut; the
                // else branch is reached only when the dog follows and the sign is uncut.
                if(!_refKeeper.DogFollowing ||DogSignCut)
                {
                    _initialNPC.SetActive(true);
                    _conditionalNPC.SetActive(false);
                }
                else if(_refKeeper.DogFollowing)
                {
                    _initialNPC.SetActive(false);
                    _conditionalNPC.SetActive(true);
                }
                break;
            case ConditionalNPCs.Barber:
                // The voice stop is posted on the initial NPC's first child, so that child has to
                // exist.
                _refKeeper.PostEvent("Stop_PNJ", _initialNPC.transform.GetChild(0).gameObject);
                _initialNPC.SetActive(false);
                _conditionalNPC.SetActive(true);
                break;
            case ConditionalNPCs.Captain:
                _refKeeper.PostEvent("Stop_PNJ");
                if (_refKeeper.GuyHasRing)
                {
                    _initialNPC.SetActive(false);
                    _conditionalNPC.SetActive(true);
                    _conditionalNPC.GetComponent<CaptainAI>().SetCurrentCaptain();
                }
                else
                {
                    _initialNPC.SetActive(true);
                    _conditionalNPC.SetActive(false);
                    _initialNPC.GetComponent<CaptainAI>().SetCurrentCaptain();
                }
                break;
            case ConditionalNPCs.CaptainSpeech:
                _refKeeper.PostEvent("Stop_PNJ", _initialNPC.transform.GetChild(0).gameObject);

                // Each call flips both objects; activeInHierarchy also reflects inactive parents,
                // so an object under an inactive parent is switched on.
                _initialNPC.SetActive(!_initialNPC.activeInHierarchy);
                _conditionalNPC.SetActive(!_conditionalNPC.activeInHierarchy);
                break;
            case ConditionalNPCs.Fisherman:
                _refKeeper.PostEvent("Stop_PNJ", _initialNPC.transform.GetChild(0).gameObject);
                _initialNPC.SetActive(false);
                StartCoroutine(FishermanFallCoroutine());
                break;
            case ConditionalNPCs.Vendor:
                _refKeeper.PostEvent("Stop_PNJ", _initialNPC.transform.GetChild(0).gameObject);
                _initialNPC.SetActive(false);
                _conditionalNPC.SetActive(true);
                break;
            case ConditionalNPCs.Aurelie:
                _refKeeper.PostEvent("Stop_PNJ", _initialNPC.transform.GetChild(0).gameObject);
                _initialNPC.SetActive(false);
                _conditionalNPC.SetActive(true);
                break;
            case ConditionalNPCs.May:
                _refKeeper.PostEvent("Stop_PNJ", _initialNPC.transform.GetChild(0).gameObject);
                _initialNPC.SetActive(false);
                _conditionalNPC.SetActive(true);
                break;
            case ConditionalNPCs.Jeanne:
                // Jeanne posts no voice stop; the initial object shows while the dog follows, the
                // conditional one otherwise.
                _initialNPC.SetActive(_refKeeper.DogFollowing);
                _conditionalNPC.SetActive(!_refKeeper.DogFollowing);
                break;
        }
    } 

    public void IncrementBarberCount()
    {
        barberHelpCuts++;
        // Fires only on exactly the third cut; later increments do nothing.
        if (barberHelpCuts == 3)
            UpdateCondition((int)_watchedNPC);
    }

    private IEnumerator FishermanFallCoroutine()
    {
        bool soundPlayed = false;

        // Searching inactive children finds the Paper before the conditional object is switched
        // on.
        Paper anim = _conditionalNPC.GetComponentInChildren<Paper>(true);
        anim.SetAnimation("Falling");
        // The NPC ignores enter and cut events during the fall; the flag is set before activation
        // so its first Update already sees it.
        _conditionalNPC.GetComponent<NPC>().desactivate = true;
        _conditionalNPC.SetActive(true);
        
        // Loops while the sheet stays in state 1: at frame 5 the swing sound is posted once, and
        // at frame 11 the loop ends early.
        while (anim.GetStateId() == 1)
        {
            if(anim.GetFrame() == 5 && !soundPlayed)
            {
                _refKeeper.PostEvent("Play_PPG_Fall_Swing", _conditionalNPC.gameObject);
                soundPlayed = true;
            }
            else if (anim.GetFrame() == 11)
                break;
            yield return null;
        }
        // After the fall the NPC returns to Idle, accepts events again, and OnEnter opens its
        // dialogue if it is not optional.
        anim.SetAnimation("Idle");
        _conditionalNPC.GetComponent<NPC>().desactivate = false;
        _conditionalNPC.GetComponent<NPC>().OnEnter();
        _conditionalNPC.GetComponent<BoxCollider>().enabled = true;
    }
}

/*
 * Starts the game when its scene wakes: sets the language, stops all sound, sets the music states,
 * resets shared state through the ReferenceKeeper, then additively loads one set of scenes chosen
 * by inspector flags. Update adds two keyboard shortcuts: R stops all sound and reloads from
 * GLOBAL_Demo alone, and holding K while pressing M puts the paper guy, and the dog if it follows,
 * at fixed spots out of the boat and stops the boat.
 */
using Cinemachine;
using UnityEngine;
using UnityEngine.SceneManagement;


public class Scene : MonoBehaviour
{
    #region Members

    public ReferenceKeeper refKeeper = null;

    public Language startLang;

    public bool isSoutenance;

    public bool captureBuild;

    public bool isBoatCutscene;

    public bool isLogos;
    #endregion Members

    /// <summary>
    /// Target positions used by the K+M shortcut for the paper guy and the dog.
    /// </summary>
    public Transform fixPaperGuy;
    public Transform fixDoggo;

    #region Methods

    #region PublicMethods

    #endregion PublicMethods

    #region PrivateMethods

    private void Awake()
    {
        // The language is set before ResetGame is called.
        refKeeper.lang = startLang;
        refKeeper.PostEvent("Stop_All");
        AkSoundEngine.SetState("Forest_Music", "Forest_Music");
        AkSoundEngine.SetState("Village_Music", "Village_Music");
        AkSoundEngine.SetState("Boat_Music", "Boat_Music");


        refKeeper.ResetGame();

        if (captureBuild)
        {
            // Setting these RTPCs globally to 0 mutes music and ambience when captureBuild is on.
            AkSoundEngine.SetRTPCValue("MUSIC_Volume", 0);
            AkSoundEngine.SetRTPCValue("AMB_Volume", 0);
        }

        // The flags are checked in the order isSoutenance, isBoatCutscene, isLogos, and the first
        // true one wins; with none set, the full game's scenes load.
        if(isSoutenance)
        {
            // Additive mode keeps this scene loaded next to the new one.
            SceneManager.LoadScene("_Soutenance", LoadSceneMode.Additive);
        }
        else if (isBoatCutscene)
        {
            SceneManager.LoadScene("Boat", LoadSceneMode.Additive);
            SceneManager.LoadScene("Sea_Storm", LoadSceneMode.Additive);
            SceneManager.LoadScene("Village_Sea", LoadSceneMode.Additive);
        }
        else if(isLogos)
        {
            SceneManager.LoadScene("Trailer", LoadSceneMode.Additive);
        }
        else
        {
            // Full game: all of these level scenes are loaded together, in the listed order.
            SceneManager.LoadScene("Menu", LoadSceneMode.Additive);
            SceneManager.LoadScene("Intro", LoadSceneMode.Additive);
            SceneManager.LoadScene("Forest_Bridge", LoadSceneMode.Additive);
            SceneManager.LoadScene("Forest_River", LoadSceneMode.Additive);
            SceneManager.LoadScene("Forest_Grove", LoadSceneMode.Additive);
            SceneManager.LoadScene("Hills_Dog", LoadSceneMode.Additive);
            SceneManager.LoadScene("Hills_Windmill", LoadSceneMode.Additive);
            SceneManager.LoadScene("Hills_FisherMan", LoadSceneMode.Additive);
            SceneManager.LoadScene("Village_Entrance", LoadSceneMode.Additive);
            SceneManager.LoadScene("Village_Square", LoadSceneMode.Additive);
            SceneManager.LoadScene("Village_Captain", LoadSceneMode.Additive);
            SceneManager.LoadScene("Village_Shops", LoadSceneMode.Additive);
            SceneManager.LoadScene("Village_Harbour", LoadSceneMode.Additive);
            SceneManager.LoadScene("Village_Sea", LoadSceneMode.Additive);
            SceneManager.LoadScene("Sea_Storm", LoadSceneMode.Additive);
            SceneManager.LoadScene("Island_Credits", LoadSceneMode.Additive);
        }
    }

    private void Update()
    {
        //Switch scene experimental
        if (Input.GetKeyDown(KeyCode.R))
        {
            refKeeper.PostEvent("Stop_All");
            // Single mode unloads every loaded scene, the additive ones included, before loading
            // GLOBAL_Demo.
            SceneManager.LoadScene("GLOBAL_Demo");
        }

        //Boat cutscene move debug
        else if (Input.GetKey(KeyCode.K) && Input.GetKeyDown(KeyCode.M))
        {
            // K is read with GetKey and M with GetKeyDown, so the move fires once for each M press
            // while K is held down.
            refKeeper.guy.transform.position = fixPaperGuy.position;
            refKeeper.PaperGuyInBoat(false);
            // The dog is only moved and unblocked when it is following.
            if (refKeeper.DogFollowing)
            {
                refKeeper.doggo.transform.position = fixDoggo.position;
                refKeeper.DoggoInBoat(false);
                refKeeper.doggo.blocked = false;
            }
            // Stops the boat and drops the KrakenManager camera's priority to 0.
            refKeeper.boat.SetSpeed(0, 1);
            FindObjectOfType<KrakenManager>()._cam.Priority = 0;

        }
    }

    #endregion PrivateMethods

    #endregion Methods
}

using Cinemachine;
using UnityEngine;
using UnityEngine.PostProcessing;
using UnityEngine.UI;

/// <summary>
/// Language of the signs, hints and dialogs.
/// </summary>
public enum Language { FR, EN }

/// <summary>
/// Which build this is; the credits show the logo at this index.
/// </summary>
public enum BuildVersion { Default, Exhibition }

/// <summary>
/// Shared state of the game: one asset that the objects of every additively loaded scene point at.
/// Scene objects register themselves here in Awake; story flags live here between scenes.
/// </summary>
public class ReferenceKeeper : ScriptableObject
{
    #region Members

    // Registered by the scene objects themselves.
    public Character guy;
    public DogAI doggo;
    public CaptainAI captain;
    public Boat boat;
    public CameraCut cut;
    public Camera cam;
    public CameraSettings camSettings;

    // Cameras and focus.
    public CinemachineVirtualCamera camGameplay;
    public CinemachineTrackedDolly dollyCam;
    public GameObject currentFocus;

    // Cutting.
    public GameObject rightObject;
    public GameObject cutObject;
    public GameObject fallenMenu;

    // Interface.
    public Animator cutsceneBars;
    public Animator tuto;
    public Text tutoText;
    public GameObject cutToPlay;
    public GameObject cutToChange;
    public GameObject version;

    // Post processing.
    public PostProcessingProfile profile;
    public DepthOfFieldModel.Settings depth;

    public Language lang;
    public BuildVersion buildVersion;

    public bool inMenu;
    public bool inCutscene;

    // Helped animals, gathered in the ending.
    public bool CatHelped { get; set; }
    public bool RabbitsHelped { get; set; }
    public bool FishHelped { get; set; }
    public bool SquirrelsHelped { get; set; }

    public bool GuyHasRing => guy && guy.HasRing;
    public bool DogFollowing => doggo && doggo.IsFollowing;

    /// <summary>
    /// Animator bools: the cutscene bars, and the tutorial text box.
    /// </summary>
    private const string BarsBool = "Show";
    private const string TutoTextBool = "Text";

    private GameObject _soundObject;
    private bool _blockedBeforeBars;

    #endregion Members

    #region Sound

    /// <summary>
    /// Posts on the main camera, or on an object made for it when there is none.
    /// </summary>
    public uint PostEvent(string eventName)
    {
        if (cam)
        {
            return PostEvent(eventName, cam.gameObject);
        }
        if (!_soundObject)
        {
            _soundObject = new GameObject("ReferenceKeeper Sound");
        }
        return PostEvent(eventName, _soundObject);
    }

    public uint PostEvent(string eventName, GameObject obj)
    {
        return AkSoundEngine.PostEvent(eventName, obj);
    }

    /// <summary>
    /// The callback is called when the event ends.
    /// </summary>
    public uint PostEvent(string eventName, GameObject obj, AkCallbackManager.EventCallback onEnd)
    {
        return AkSoundEngine.PostEvent(eventName, obj, (uint)AkCallbackType.AK_EndOfEvent, onEnd, null);
    }

    /// <summary>
    /// Plays the success cue of puzzle n.
    /// </summary>
    public void PuzzleSuccess(int n)
    {
        PostEvent("Play_Puzzle_Success_" + n);
    }

    #endregion Sound

    #region Interface

    public void ShowTuto(string text)
    {
        tutoText.text = text;
        tuto.SetBool(TutoTextBool, true);
    }

    public void HideTuto()
    {
        tuto.SetBool(TutoTextBool, false);
    }

    /// <summary>
    /// The hero is held still while the bars show, and gets his former state back after.
    /// </summary>
    public void ToggleCutsceneBars(bool show)
    {
        if (cutsceneBars)
        {
            cutsceneBars.SetBool(BarsBool, show);
        }
        if (guy && show != inCutscene)
        {
            if (show)
            {
                _blockedBeforeBars = guy.isBlocked;
            }
            guy.isBlocked = show || _blockedBeforeBars;
        }
        inCutscene = show;
    }

    /// <summary>
    /// Shows or hides the cut cursor; cutting goes with it.
    /// </summary>
    public void ShowCursor(bool show)
    {
        cut.SetCanCut(show);
    }

    public void ShowMenu()
    {
        inMenu = true;
        cutToPlay.SetActive(true);
        cutToChange.SetActive(true);
        if (version)
        {
            version.SetActive(true);
        }
        ShowCursor(true);
    }

    /// <summary>
    /// Leaves the menu; the piece of the title that fell stays as the fallen menu.
    /// </summary>
    public void MenuStartGame(GameObject piece)
    {
        inMenu = false;
        fallenMenu = piece;
        currentFocus = null;
        cutToPlay.SetActive(false);
        cutToChange.SetActive(false);
        if (version)
        {
            version.SetActive(false);
        }
        tuto.SetBool("Mouse", false);
        tuto.SetBool("WiiMote", false);
    }

    public void ToEnglish()
    {
        lang = Language.EN;
        TranslateAll();
    }

    public void ToFrench()
    {
        lang = Language.FR;
        TranslateAll();
    }

    private void TranslateAll()
    {
        foreach (WritingLangSelector writing in Object.FindObjectsOfType<WritingLangSelector>())
        {
            writing.TranslateText();
        }
    }

    #endregion Interface

    #region Cameras

    /// <summary>
    /// The new camera takes over as gameplay camera; its dolly path guides hero and dog, who stand
    /// still when it has none.
    /// </summary>
    public void SwitchCamera(CinemachineVirtualCamera newCam)
    {
        if (camGameplay)
        {
            camGameplay.Priority = 0;
        }
        newCam.Priority = 20;
        camGameplay = newCam;
        dollyCam = newCam.GetCinemachineComponent(CinemachineCore.Stage.Body) as CinemachineTrackedDolly;
    }

    /// <summary>
    /// Focuses the depth of field at the distance from the camera to the focus, the hero by
    /// default.
    /// </summary>
    public void SetDistanceFocus()
    {
        GameObject focus = currentFocus ? currentFocus : (guy ? guy.gameObject : null);
        if (!cam || !profile || !focus)
        {
            return;
        }
        depth.focusDistance = Vector3.Distance(cam.transform.position, focus.transform.position);
        profile.depthOfField.settings = depth;
    }

    #endregion Cameras

    #region Hero and dog

    public void PaperGuyGoto(Transform target)
    {
        guy.targetGoto = target;
        guy.ChangeBehavior(Character.BehaviorType.GOTO);
    }

    public void DoggoGoto(Transform target)
    {
        doggo.Goto(target);
    }

    /// <summary>
    /// Aboard, the hero rides with the boat.
    /// </summary>
    public void PaperGuyInBoat(bool inBoat)
    {
        guy.transform.SetParent(inBoat ? boat.transform : null, true);
    }

    public void DoggoInBoat(bool inBoat)
    {
        doggo.Aboard = inBoat;
        doggo.transform.SetParent(inBoat ? boat.transform : null, true);
    }

    public void ToggleBlockPlayer(bool block)
    {
        guy.isBlocked = block;
    }

    /// <summary>
    /// After the dog puzzle the real dog shows up and follows the hero.
    /// </summary>
    public void ShowTheDoggo()
    {
        doggo.Activate();
    }

    #endregion Hero and dog

    #region Game

    /// <summary>
    /// Story state back to a new game. References the scene objects register in Awake are kept,
    /// and so is the language.
    /// </summary>
    public void ResetGame()
    {
        inMenu = false;
        inCutscene = false;
        _blockedBeforeBars = false;
        CatHelped = false;
        RabbitsHelped = false;
        FishHelped = false;
        SquirrelsHelped = false;
        camGameplay = null;
        dollyCam = null;
        currentFocus = null;
        rightObject = null;
        cutObject = null;
        fallenMenu = null;
        captain = null;
    }

    #endregion Game
}

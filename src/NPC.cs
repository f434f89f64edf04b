/*
 * Runs an NPC's speech: a cuttable prompt that shows while the player is near, and a dialogue
 * bubble that spawns when the prompt is cut or, for a non-optional NPC, when OnEnter is called.
 * Start keeps the scene objects as templates and works on instantiated copies. SpawnDialog raises
 * the camera priority, spins the bubble in, sets its sprite by language, plays Talk and posts the
 * voice event. Cutting the bubble or calling OnExit runs EndDialog, which resets the camera,
 * spawns a fresh prompt and stops the voice. The desactivate flag makes every entry point return
 * at once.
 */
using Cinemachine;
using System.Collections;
using UnityEngine;

[System.Serializable]
public class DialogTranslate
{
    public string id;
    public Sprite FR;
    public Sprite EN;
}
public class NPC : MonoBehaviour
{
    public ReferenceKeeper refKeeper;
    public CinemachineVirtualCamera cam;
    public GameObject dialog;
    public bool changeCam = true;
    public GameObject talking;
    private GameObject saveDialog;
    private GameObject saveTalking;
    public string npcID = "MyForestGuy";
    public string defaultID;

    public DialogTranslate[] dialogs;

    public bool isOptionnal = true;
    public bool becomesOptional = true;
    private bool hasTalking;
    public bool desactivate;

    private bool hasSound = true;

    private Paper paper;
    private Cutable.EventCut startDialog;
    private Cutable.EventCut endDialog;
    private IEnumerator dialogCoroutine;

    private Vector3 r;

    private void Start()
    {

        talking.SetActive(false);
        saveTalking = talking;
        // The inactive original is kept as a template, and a working copy is subscribed to; Update
        // switches the copy on and off by distance.
        talking = Instantiate(saveTalking, saveTalking.transform.parent);
        startDialog = new Cutable.EventCut(OnCutTalking);
        talking.GetComponent<Cutable>().OnCut += startDialog;
        dialog.SetActive(false);
        saveDialog = dialog;
        // A null dialog means no bubble is shown; OnEnter and OnExit test it.
        dialog = null;
        paper = GetComponent<Paper>();

        if (npcID == "No")
        {
            hasSound = false;
        }
    }

    private void Update()
    {
        if (desactivate)
            return;

        if (isOptionnal)
        {
            // A squared distance under 20 means the player is within about 4.47 units.
            if ((transform.position - refKeeper.guy.transform.position).sqrMagnitude < 20)
            {
                talking.SetActive(true);
            }
            else
            {
                talking.SetActive(false);
            }
        }
    }

    public void OnEnter()
    {
        if (desactivate)
            return;

        // Only a non-optional NPC spawns the bubble here, and only when none is shown.
        if (!isOptionnal && !dialog)
        {
            SpawnDialog();
        }
    }

    public void OnExit()
    {
        if (desactivate)
            return;

        if (!dialog)
            return;

        // A bubble carrying FeatherFall is left in the scene instead of being destroyed.
        if (!dialog.GetComponent<FeatherFall>())
            Destroy(dialog);

        if (talking)
            Destroy(talking);

        EndDialog();
    }

    private void OnCutTalking()
    {
        if (desactivate)
            return;

        // Unsubscribing first keeps a cut on this prompt from spawning a second bubble.
        talking.GetComponent<Cutable>().OnCut -= startDialog;
        SpawnDialog();
    }

    private void OnCutDialog()
    {
        if (desactivate)
            return;

        dialog.GetComponent<Cutable>().OnCut -= endDialog;
        // Stops the spin-in and removes LookCamera from the bubble, but the bubble object itself
        // stays in the scene.
        StopCoroutine(dialogCoroutine);
        Destroy(dialog.GetComponent<LookCamera>());
        EndDialog();
    }

    private void SpawnDialog()
    {
        // The coroutine is stored so that OnCutDialog can stop this exact instance.
        dialogCoroutine = ShowDialog();

        if (changeCam)
            cam.Priority = 100;
            
        dialog = Instantiate(saveDialog, saveDialog.transform.parent);

        endDialog = new Cutable.EventCut(OnCutDialog);
        dialog.GetComponent<Cutable>().OnCut += endDialog;

        dialog.SetActive(true);
        StartCoroutine(dialogCoroutine);

        // The bubble shows this NPC's line, else the default one, in the chosen language; the
        // bubble's own sheet is stopped so that its frames do not cover it.
        DialogTranslate line = FindDialog(npcID) ?? FindDialog(defaultID);
        if (line != null)
        {
            dialog.GetComponent<MeshRenderer>().material.mainTexture = (refKeeper.lang == Language.FR ? line.FR : line.EN).texture;
            Paper sheet = dialog.GetComponent<Paper>();
            if (sheet)
                sheet.enabled = false;
        }

        paper.SetAnimation("Talk");

        // The voice posts once per dialogue because EndDialog clears hasTalking; OnAudioEnd
        // switches to Idle when the event ends.
        if (!hasTalking && hasSound)
            refKeeper.PostEvent("Play_" + npcID, gameObject, OnAudioEnd);

        hasTalking = true;
    }

    private void EndDialog()
    {
        if (becomesOptional)
        {
            isOptionnal = true;
        }

        if (changeCam)
            cam.Priority = 0;

        if (!paper.HasNextState())
            paper.SetAnimation("Idle");

        hasTalking = false;
        // A new prompt is made from the template after each dialogue, so the NPC can be talked to
        // again.
        talking = Instantiate(saveTalking, saveTalking.transform.parent);
        startDialog = new Cutable.EventCut(OnCutTalking);
        talking.GetComponent<Cutable>().OnCut += startDialog;

        refKeeper.PostEvent("Stop_PNJ", gameObject);
    }

    private IEnumerator ShowDialog()
    {
        // Spins the bubble from −90° to 0° about z at 300° per second, which takes about 0.3 s;
        // the last applied angle can stop just short of 0.
        r = dialog.transform.localRotation.eulerAngles;
        r.z = -90;
        do
        {
            dialog.transform.localRotation = Quaternion.Euler(r);
            r.z += 300 * Time.deltaTime;
            yield return new WaitForEndOfFrame();
        } while (r.z < 0);
    }

    /// <summary>
    /// Wwise callback; only the end-of-event type returns the NPC to Idle.
    /// </summary>
    void OnAudioEnd(object in_cookie, AkCallbackType in_type, object in_info)
    {
        if (desactivate)
            return;

        if (in_type == AkCallbackType.AK_EndOfEvent)
        {
            paper.SetAnimation("Idle");
        }
    }

    private DialogTranslate FindDialog(string id)
    {
        // Returns the first entry whose id matches, or null when there is none or no array is set.
        return dialogs == null ? null : System.Array.Find(dialogs, d => d.id == id);
    }

    /// <summary>
    /// Takes effect on the next SpawnDialog; a bubble already shown is not replaced.
    /// </summary>
    public void SetDialogBubble(GameObject newBubble)
    {
        saveDialog = newBubble;
    }
}

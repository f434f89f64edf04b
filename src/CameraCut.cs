/*
 * Turns a press, drag and release gesture from the mouse or a Wiimote pointer into a slice through
 * the 3D scene. Each frame Update reads the pointer and moves the cursor image. While the button
 * is held it stretches a line image from the press point and plays a sound every 150 pixels of
 * length. On a long enough release it casts a fan of rays between the two end points, gathers the
 * Cutable, CutEvent and CutEventOneShot components they hit, then cuts the meshes and fires the
 * events. Awake publishes this camera through the shared ReferenceKeeper, and SetCanCut pauses all
 * of it.
 */
using WiimoteApi;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CameraCut : MonoBehaviour
{
    public Image cutImg;
    public Image mouse;

    public bool wiimoteControl;
    public bool nunchukControl;

    public Wiimote wiimote;
    public Vector2 nunchuck;

    /// <summary>
    /// Pointer position in screen pixels. It starts at the screen centre and keeps its last value
    /// while the Wiimote has no pointing position.
    /// </summary>
    Vector3 mousePosition;

    public ReferenceKeeper refKeeper;

    /// <summary>
    /// Screen position where the current drag started.
    /// </summary>
    Vector3 pos;
    bool isCut;

    public float nearDistance;
    /// <summary>
    /// Current length step of the drag line, in units of 150 pixels. The cut sound plays each time
    /// the line crosses a step boundary.
    /// </summary>
    float palier;

    /// <summary>
    /// Set once the title menu has been cut; after that, TitleMenu objects go through the ordinary
    /// Cutable path.
    /// </summary>
    bool titleCut;

    public bool canCut = true;

    /// <summary>
    /// Registers in Awake so other components can read refKeeper.cut and refKeeper.cam from their
    /// Start.
    /// </summary>
    private void Awake()
    {
        refKeeper.cut = this;
        refKeeper.cam = GetComponent<Camera>();
    }

    void Start()
    {
        Cursor.visible = false;
        canCut = true;
		mousePosition = new Vector2(Screen.width / 2f, Screen.height / 2f);
        
        if (wiimoteControl)
        {	
            WiimoteManager.FindWiimotes();
        }
    }

	/// <summary>
	/// Takes the first Wiimote found and starts its setup. Update calls this only while wiimote is
	/// still null.
	/// </summary>
	void SendInit()
	{
        wiimote = WiimoteManager.Wiimotes[0];
		wiimote.SendPlayerLED(true, true, true, true);
		
		 StartCoroutine(Init());
	}

	void OnApplicationQuit()
	{
		if (wiimote != null)
		{
			WiimoteManager.Cleanup(wiimote);
			wiimote = null;
		}
	}

	System.Collections.IEnumerator Init()
	{
		yield return new WaitForSeconds(0.2f);
		wiimote.SendDataReportMode(InputDataType.REPORT_BUTTONS_EXT8);
		yield return new WaitForSeconds(0.5f);
		wiimote.SetupIRCamera(IRDataType.BASIC);
		yield return new WaitForSeconds(0.3f);
		wiimote.SendPlayerLED(true, false, false, false);
	}

    void Update()
    {
		if(!canCut)
			{return;}

        if (wiimoteControl)
        {
            // Nothing is read until a Wiimote has been found, so the cursor stays where it is.
            if (!WiimoteManager.HasWiimote()) { return; }

            if (wiimote == null)
            {
                SendInit();
            }


            // Drains every queued report so the state read below is the newest one.
            int ret;
            do
            {
                ret = wiimote.ReadWiimoteData();
            } while (ret > 0);

            if (nunchukControl && wiimote.current_ext == ExtensionController.NUNCHUCK)
            {
                NunchuckData data = wiimote.Nunchuck;
                // Stick bytes are centred at 128. Dividing by 128 gives roughly -1..1, and the 1.3
                // gain lets near-full deflection reach length 1. For example, a raw x of 228 gives
                // 100/128*1.3 ≈ 1.02, which the next check normalises to 1.
                nunchuck = new Vector2((data.stick[0] - 128.0f) / (128.0f), (data.stick[1] - 128.0f) / (128.0f)) * 1.3f;
                if (nunchuck.SqrMagnitude() > 1)
                {
                    nunchuck.Normalize();
                }

                // Dead zone: lengths under 0.15 count as no input.
                if (nunchuck.magnitude < 0.15f)
                {
                    nunchuck = Vector2.zero;
                }
            }

            float[] pointer = wiimote.Ir.GetPointingPosition();
            // The -1 checks skip frames without a pointing position, keeping the last cursor
            // position.
            if (pointer[0] != -1 && pointer[1] != -1)
            {
                mousePosition = new Vector2(pointer[0] * Screen.width, Screen.height * pointer[1]);
            }
        }
        else
        {
            mousePosition = Input.mousePosition;
        }

        mouse.rectTransform.position = mousePosition;

        // The mouse button works even in Wiimote mode; A and B are checked only when
        // wiimoteControl is set.
        if (Input.GetMouseButton(0) || (wiimoteControl && (wiimote.Button.a || wiimote.Button.b)))
        {
            if (isCut)
            {
                Vector3 offset = mousePosition - pos;

                cutImg.rectTransform.position = pos;
                // The height is the drag length scaled by 1080 over the screen height, so a
                // 400-pixel drag on a 2160-pixel-high screen gives 200. Subtracting 90 degrees
                // turns the image's upward axis toward the pointer.
                cutImg.rectTransform.sizeDelta = new Vector3(5, offset.magnitude * (1080f / Screen.height));
                cutImg.rectTransform.eulerAngles = new Vector3(0, 0, Mathf.Atan2(offset.y, offset.x) * Mathf.Rad2Deg - 90);

                // Both checks leave Cut_Distance at (palier - 1) * 10 after the change. From
                // palier 1, passing 150 pixels sends 10 and makes palier 2, and passing 300 sends
                // 20 and makes it 3. Shrinking back under 300 then sends 30 - 20 = 10 and returns
                // palier to 2.
                if (offset.magnitude > (palier * 150f))
                {
                    AkSoundEngine.SetRTPCValue("Cut_Distance", palier * 10f);
                    AkSoundEngine.PostEvent("Play_Start_Cut", gameObject);
                    palier++;
                }

                if (offset.magnitude < ((palier - 1) * 150f))
                {
                    AkSoundEngine.SetRTPCValue("Cut_Distance", palier * 10f - 20f);
                    AkSoundEngine.PostEvent("Play_Start_Cut", gameObject);
                    palier--;
                }
            }
            else
            {
                // First frame of the press: plays the start sound at distance 0 and anchors a
                // zero-length line at the pointer.
                AkSoundEngine.SetRTPCValue("Cut_Distance", 0f);
                AkSoundEngine.PostEvent("Play_Start_Cut", gameObject);

                pos = mousePosition;

                cutImg.rectTransform.position = pos;
                cutImg.rectTransform.sizeDelta = new Vector3(5, 0);
                cutImg.rectTransform.eulerAngles = new Vector3(0, 0, 0);

                isCut = true;
                palier = 1;
            }
        }
        else
        {
            if (isCut)
            {
                // Only drags longer than about 24.5 pixels (squared length 600) make a cut.
                // Shorter ones just clear the line below.
                if ((pos - mousePosition).sqrMagnitude > 600f)
                {
                    AkSoundEngine.PostEvent("Play_End_Cut", gameObject);

                    // Pixel positions are divided by the screen size to give viewport coordinates
                    // for the rays through the start and end points.
                    Ray r = GetComponent<Camera>().ViewportPointToRay(new Vector3(pos.x / Screen.width, pos.y / Screen.height, 0f));
                    Ray l = GetComponent<Camera>().ViewportPointToRay(new Vector3(mousePosition.x / Screen.width, mousePosition.y / Screen.height, 0f));

                    // Rays start nearDistance ahead so geometry right in front of the camera
                    // is skipped.
                    r.origin += r.direction * nearDistance;
                    l.origin += l.direction * nearDistance;

                    // Step of the 0..1 blend between the two rays: half the inverse of their angle
                    // in degrees. A 10-degree drag gives 0.05 and about 20 rays, and wider drags
                    // get more rays.
                    float raySeparation = (1f / Vector3.Angle(r.direction, l.direction)) / 2f;

                    List<Cutable> objectCut = new List<Cutable>();
                    List<CutEvent> eventCut = new List<CutEvent>();
                    List<CutEventOneShot> eventCutOneShot = new List<CutEventOneShot>();
                    Cutable titleMenu = null;

                    for (float i = 0; i < 1; i += raySeparation)
                    {
                        // Both origin and direction are blended, so the rays sweep the slice
                        // between the two end rays.
                        Ray h = new Ray(Vector3.Lerp(r.origin, l.origin, i), Vector3.Lerp(r.direction, l.direction, i));

                        RaycastHit hit;
                        // Rays ignore layers 2, 11 and 14, reach at most 200 units, and only the
                        // nearest hit counts.
                        int layerMask = ~((1 << 2) | (1 << 11) | (1 << 14));

                        Physics.Raycast(h, out hit, 200f, layerMask);

                        if (hit.collider)
                        {
                            // Before the title is cut, the first TitleMenu hit ends the sweep, and
                            // only that object is cut below.
                            if (!titleCut && hit.collider.GetComponent<TitleMenu>())
                            {
                                titleMenu = hit.collider.GetComponent<Cutable>();
                                break;
                            }
                            else
                            {
                                Cutable cut = hit.collider.GetComponent<Cutable>();
                                // A Cutable hit by several rays is added several times; clearing
                                // isCut lets the cut loop below handle it once. A Cutable that
                                // cannot be cut also hides any events on the same collider.
                                if (cut && cut.canBeCut)
                                {
                                    objectCut.Add(cut);
                                    cut.isCut = false;
                                }
                                else if (cut && !cut.canBeCut) { continue; }
                                CutEvent eCut = hit.collider.GetComponent<CutEvent>();
                                CutEventOneShot eCutOneShot = hit.collider.GetComponent<CutEventOneShot>();
                                if (eCut)
                                {
                                    eventCut.Add(eCut);
                                }

                                if (eCutOneShot)
                                {
                                    eventCutOneShot.Add(eCutOneShot);
                                }
                            }
                        }
                    }

                    if (!titleCut && titleMenu)
                    {
                        // The plane passes through the camera and is perpendicular to both end-ray
                        // directions, so it contains the whole swept slice.
                        GameObject rightPaper = MeshCut.Cut(titleMenu.gameObject, this.transform.position, Vector3.Cross(r.direction, l.direction));
                        // rightObject is overwritten by each cut, so after several cuts it holds
                        // the piece from the last one.
                        refKeeper.rightObject = rightPaper;
                        titleMenu.HandleEvent();
                        titleMenu.isCut = true;
                        titleCut = true;
                    }
                    else
                    {
                        foreach (Cutable cut in objectCut)
                        {
                            // The first entry for an object sets isCut, so its repeated entries
                            // are skipped.
                            if (!cut.isCut)
                            {
                                GameObject rightPaper = MeshCut.Cut(cut.gameObject, this.transform.position, Vector3.Cross(r.direction, l.direction));
                                refKeeper.rightObject = rightPaper;
                                cut.HandleEvent();
                                cut.isCut = true;
                            }
                        }


                        // All HandleEvent calls run before any EndEvent. A CutEvent hit by several
                        // rays therefore fires once per slice and re-arms only afterwards, if it
                        // is not one-shot.
                        foreach (CutEvent eventC in eventCut)
                        {
                            // cutObject holds the event's object while its HandleEvent runs.
                            refKeeper.cutObject = eventC.gameObject;
                            eventC.HandleEvent();
                        }

                        foreach (CutEvent eventC in eventCut)
                        {
                            eventC.EndEvent();
                        }

                        foreach (CutEventOneShot eventC in eventCutOneShot)
                        {
                            refKeeper.cutObject = eventC.gameObject;
                            eventC.HandleEvent();
                        }

                        // EndEvent removes the component (a delayed one once it has fired), so these
                        // events never fire again.
                        foreach (CutEventOneShot eventC in eventCutOneShot)
                        {
                            eventC.EndEvent();
                        }
                    }
                }
            }

            // Every release parks the line image off screen at zero size and ends the drag,
            // whether or not a cut happened.
            cutImg.rectTransform.position = new Vector3(-100, -100);
            cutImg.rectTransform.sizeDelta = new Vector3(0, 0);
            cutImg.rectTransform.eulerAngles = new Vector3(0, 0, 0);

            isCut = false;
        }
    }

    /// <summary>
    /// Also hides the line and cursor images. While canCut is false Update returns at once, so
    /// isCut and pos keep their values until cutting is re-enabled.
    /// </summary>
    public void SetCanCut(bool can)
    {
        canCut = can;
        cutImg.gameObject.SetActive(can);
        mouse.gameObject.SetActive(can);
    }
}

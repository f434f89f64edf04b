/*
 * Runs a language menu with two cuttable flags. EN starts in front and FR sits behind it, grey.
 * Awake selects English, keeps hidden copies of both flags as templates and animates them in.
 * Cutting the front flag destroys it and refKeeper.rightObject after 2 s, brings the back flag
 * forward and makes it cuttable, and puts a grey, uncuttable copy of the cut flag behind it. It
 * then switches language. CutEN and CutFR hand off to each other, so cutting alternates the
 * language.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LangSelector : MonoBehaviour
{
    public ReferenceKeeper refKeeper;
    public GameObject FR;
    public GameObject EN;
    private GameObject savedFR;
    private GameObject savedEN;
    /// <summary>
    /// The handlers are stored as delegate fields so the same instances can be removed with -=.
    /// </summary>
    private Cutable.EventCut FuncCutEN;
    private Cutable.EventCut FuncCutFR;

    private void Awake()
    {
        refKeeper.ToEnglish();
        FuncCutEN = CutEN;
        FuncCutFR = CutFR;
        EN.GetComponent<Cutable>().OnCut += FuncCutEN;
        EN.transform.localPosition = new Vector3(0f, 1.5f, 0f);
        EN.GetComponent<Cutable>().canBeCut = false;
        FR.transform.localPosition = new Vector3(0.1f, 2f, 0.05f);
        FR.GetComponent<MeshRenderer>().material.SetColor("_Diffusecolor", new Color(0.8f, 0.8f, 0.8f));
        FR.GetComponent<Cutable>().canBeCut = false;

        // The copies are made after the start positions and flags are set and are kept inactive.
        // CutEN and CutFR rebuild the cut flag from them.
        savedFR = Instantiate(FR, transform);
        savedFR.SetActive(false);
        savedEN = Instantiate(EN, transform);
        savedEN.SetActive(false);
        StartCoroutine(FirstAppear());
    }

    private IEnumerator FirstAppear()
    {
        // The refKeeper.cutToChange Text starts transparent and fades in during the intro.
        Text text = refKeeper.cutToChange.GetComponent<Text>();
        text.color = new Color(0f, 0f, 0f, 0f);
        FR.transform.localPosition = new Vector3(0.1f, 2f, 0.05f);
        EN.transform.localPosition = new Vector3(0f, 1.5f, 0f);

        yield return new WaitForSeconds(0.1f);
        float t = 0f;
        while (t < 1f)
        {
            // t / 0.5 - 1 stays negative until t reaches 0.5, and Color.Lerp clamps it. The text
            // stays hidden for half a second and then fades in. At t = 0.75 the factor is 0.5.
            text.color = Color.Lerp(new Color(0f, 0f, 0f, 0f), Color.black, t / 0.5f - 1f);
            FR.transform.localPosition = Vector3.Lerp(new Vector3(0.1f, 2f, 0.05f), new Vector3(0.1f, 0.1f, 0.05f), t);
            EN.transform.localPosition = Vector3.Lerp(new Vector3(0f, 1.5f, 0f), new Vector3(0f, 0f, 0f), t);
            t += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        // The end values are set explicitly because the loop can stop before reaching exactly 1.
        text.color = Color.black;
        FR.transform.localPosition = new Vector3(0.1f, 0.1f, 0.05f);
        EN.transform.localPosition = new Vector3(0f, 0f, 0f);
        // Only EN becomes cuttable. FR stays uncuttable until EN has been cut.
        EN.GetComponent<Cutable>().canBeCut = true;
    }

    private void CutEN()
    {
        // Unsubscribing stops a later cut on the dying flag from running this again during the 2 s
        // delay.
        EN.GetComponent<Cutable>().OnCut -= FuncCutEN;
        Destroy(EN, 2f);
        EN.GetComponent<Cutable>().canBeCut = false;
        Destroy(refKeeper.rightObject, 2f);
        refKeeper.rightObject.GetComponent<Cutable>().canBeCut = false;
        StartCoroutine(ToFront(FR));
        FR.GetComponent<Cutable>().OnCut += FuncCutFR;
        FR.GetComponent<Cutable>().canBeCut = true;

        // A new EN goes into the back slot, grey and uncuttable, until FR is cut.
        EN = Instantiate(savedEN, transform);
        EN.transform.localPosition = new Vector3(0.1f, 0.1f, 0.05f);
        EN.SetActive(true);
        EN.GetComponent<Cutable>().canBeCut = false;
        EN.GetComponent<MeshRenderer>().material.SetColor("_Diffusecolor", new Color(0.8f, 0.8f, 0.8f));

        // The language switches after the flags have been swapped.
        refKeeper.ToFrench();
    }

    private void CutFR()
    {
        FR.GetComponent<Cutable>().OnCut -= FuncCutFR;
        Destroy(FR, 2f);
        FR.GetComponent<Cutable>().canBeCut = false;
        Destroy(refKeeper.rightObject, 2f);
        refKeeper.rightObject.GetComponent<Cutable>().canBeCut = false;
        StartCoroutine(ToFront(EN));
        EN.GetComponent<Cutable>().OnCut += FuncCutEN;
        EN.GetComponent<Cutable>().canBeCut = true;

        FR = Instantiate(savedFR, transform);
        FR.transform.localPosition = new Vector3(0.1f, 0.1f, 0.05f);
        FR.SetActive(true);
        FR.GetComponent<Cutable>().canBeCut = false;
        FR.GetComponent<MeshRenderer>().material.SetColor("_Diffusecolor", new Color(0.8f, 0.8f, 0.8f));

        refKeeper.ToEnglish();
    }

    private IEnumerator ToFront(GameObject obj)
    {
        refKeeper.PostEvent("Play_UI_Menu_Flag");
        // Moves the flag from wherever it is to the front position at the origin over about one
        // second, brightening its tint from grey to white.
        Vector3 from = obj.transform.localPosition;
        Vector3 to = Vector3.zero;
        MeshRenderer renderer = obj.GetComponent<MeshRenderer>();
        float t = 0f;
        while (t < 1f)
        {
            obj.transform.localPosition = Vector3.Lerp(from, to, t);
            renderer.material.SetColor("_Diffusecolor", Color.Lerp(new Color(0.8f, 0.8f, 0.8f), Color.white, t));
            t += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        // Snaps to the final values because the last loop pass can leave t just under 1.
        obj.transform.localPosition = to;
        renderer.material.SetColor("_Diffusecolor", Color.white);
    }
}

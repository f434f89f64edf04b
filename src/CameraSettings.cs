/*
 * Registers camera UI and post-processing objects on the shared ReferenceKeeper in Awake. It also
 * blends depth-of-field aperture and focal length toward another profile. Awake seeds the stored
 * depth settings from the default profile, and FixedUpdate has the ReferenceKeeper update the
 * focus distance each physics step. SetPostProcessingProfile stops a blend in progress before
 * starting a new one that lasts transitionTiming seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.PostProcessing;
using UnityEngine.UI;

public class CameraSettings : MonoBehaviour
{
    public ReferenceKeeper refKeeper;
    public float transitionTiming { get; set; }

    public Animator blackBars;
    public GameObject cutToPlay;
    public GameObject cutToChange;
    public GameObject buildVersion;
    public Animator tuto;
    public Text tutoText;

    public PostProcessingProfile defaultProfile;

    void Awake()
    {
        transitionTiming = 1f;
        refKeeper.camSettings = this;
        refKeeper.cutsceneBars = blackBars;
        refKeeper.cutToPlay = cutToPlay;
        refKeeper.cutToChange = cutToChange;
        refKeeper.version = buildVersion;
        refKeeper.tuto = tuto;
        refKeeper.tutoText = tutoText;
        refKeeper.profile = GetComponent<PostProcessingBehaviour>().profile;
        // DepthOfFieldModel.Settings is a struct, so this stores a copy in the ReferenceKeeper,
        // which the next lines then edit.
        refKeeper.depth = refKeeper.profile.depthOfField.settings;
        refKeeper.depth.aperture = defaultProfile.depthOfField.settings.aperture;
        refKeeper.depth.focalLength = defaultProfile.depthOfField.settings.focalLength;
    }

    void FixedUpdate()
    {
        if (refKeeper)
        {
            refKeeper.SetDistanceFocus();
        }
    }

    public void SetPostProcessingProfile(PostProcessingProfile targetProfile)
    {
        // Stops an earlier blend so two coroutines don't write the same values.
        StopAllCoroutines();
        StartCoroutine(LerpBetweenProfiles(targetProfile));
    }

    IEnumerator LerpBetweenProfiles(PostProcessingProfile targetProfile)
    {
        float elapsedTime = 0f;

        //Target values
        DepthOfFieldModel.Settings targetDepth = targetProfile.depthOfField.settings;
        float targetAperture = targetDepth.aperture;
        float targetFocalLength = targetDepth.focalLength;

        // Current values
        DepthOfFieldModel.Settings currentDepth = refKeeper.depth;
        float currentAperture = currentDepth.aperture;
        float currentFocalLength = currentDepth.focalLength;

        while (elapsedTime < transitionTiming)
        {
            refKeeper.depth.aperture = Mathf.Lerp(currentAperture, targetAperture, elapsedTime / transitionTiming);
            refKeeper.depth.focalLength = Mathf.Lerp(currentFocalLength, targetFocalLength, elapsedTime / transitionTiming);

            elapsedTime += Time.deltaTime;
            yield return null;
        }
        // Snaps to the exact targets, since the loop ends before the lerp reaches 1.
        refKeeper.depth.aperture = targetAperture;
        refKeeper.depth.focalLength = targetFocalLength;
    }
}

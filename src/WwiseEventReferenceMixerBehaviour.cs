/*
 * Track mixer that posts each clip's Wwise event through the bound ReferenceKeeper once, when that
 * clip's weight rises above one half, on the clip's object if one is set and globally otherwise.
 */
using UnityEngine;
using UnityEngine.Playables;


public class WwiseEventReferenceMixerBehaviour : PlayableBehaviour
{
    public override void ProcessFrame(Playable playable, FrameData info, object playerData)
    {
        ReferenceKeeper refKeeper = playerData as ReferenceKeeper;

        if (!refKeeper)
            return;

        int inputCount = playable.GetInputCount();

        for (int i = 0; i < inputCount; i++)
        {
            float inputWeight = playable.GetInputWeight(i);

            var inputPlayable = (ScriptPlayable<WwiseEventReferenceBehaviour>)playable.GetInput(i);
            WwiseEventReferenceBehaviour input = inputPlayable.GetBehaviour();

            // isPlayed latches the post: the weight stays above 0.5 across many frames, so the
            // event would otherwise be posted every frame. The latch rearms only when the weight
            // drops below 0.5; exactly 0.5 changes nothing.
            if (inputWeight > 0.5f && !input.isPlayed)
            {
                // Empty names are skipped without setting isPlayed.
                if(input.eventName == null || input.eventName == string.Empty)
                {
                    continue;
                }

                if(input.gameObject)
                {
                    refKeeper.PostEvent(input.eventName, input.gameObject);
                }
                else
                {
                    refKeeper.PostEvent(input.eventName);
                }

                input.isPlayed = true;
            }
            else if(inputWeight < 0.5f)
            {
                input.isPlayed = false;
            }
        }
    }
}

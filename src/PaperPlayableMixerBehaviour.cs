/*
 * Track mixer that, each frame, asks the bound Paper to show the animation of the clip whose
 * weight is above one half, along with that clip's local time.
 */
using UnityEngine;
using UnityEngine.Playables;


public class PaperPlayableMixerBehaviour : PlayableBehaviour
{
    public override void ProcessFrame(Playable playable, FrameData info, object playerData)
    {
        Paper paper = playerData as Paper;

        if (!paper)
            return;

        int inputCount = playable.GetInputCount();

        for (int i = 0; i < inputCount; i++)
        {
            float inputWeight = playable.GetInputWeight(i);

            var inputPlayable = (ScriptPlayable<PaperPlayableBehaviour>)playable.GetInput(i);
            PaperPlayableBehaviour input = inputPlayable.GetBehaviour();

            // With two clips crossfading at 0.7 and 0.3, only the first is sent; at exactly 0.5
            // each, neither is sent that frame.
            if(inputWeight > 0.5f)
            {
                paper.SetAnimationTimeline(input.animationName, (float)inputPlayable.GetTime());
            }
        }
    }
}

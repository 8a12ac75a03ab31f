/*
 * Each time the animator enters this state, writes a SeededRandom value into the "m_random" float
 * parameter.
 */
using CALVAREN.RandomChoice;
using UnityEngine;

public class AnimatorRandomiser : StateMachineBehaviour {
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        animator.SetFloat("m_random", SeededRandom.GetRange(0, 2));
    }
}

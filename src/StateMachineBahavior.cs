/*
 * Animator state callbacks. MotionSpeedSMB sets playback speed from the Speed parameter on each
 * update and resets it to 1 on exit. NPCAttackSMB sends Method1 to the animator's object on entry
 * and clears the DamageTaken trigger on exit.
 */
using UnityEngine;

public class MotionSpeedSMB : StateMachineBehaviour 
{
    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.speed = animator.GetFloat("Speed");
    }
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.speed = 1;
    }
}

public class NPCAttackSMB : StateMachineBehaviour
{
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.SendMessage("Method1");
    }
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.ResetTrigger("DamageTaken");
    }
}

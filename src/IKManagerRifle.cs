/*
 * During the Animator's IK pass, pins only the left hand to leftIKTarget at full position and
 * rotation weight, when ikActive is set and the target exists. The right hand keeps its animated
 * pose.
 */
using UnityEngine;

public class IKManagerRifle : MonoBehaviour
{
    protected Animator animator;
    public UnityEngine.Transform leftIKTarget;

    public bool ikActive = true;

    // Use this for initialization
    void Start()
    {
        // The Animator must be on this same GameObject, and OnAnimatorIK runs only with IK Pass
        // enabled on a layer.
        animator = GetComponent<Animator>();
    }

    void OnAnimatorIK()
    {
        if (animator)
        {
            if (ikActive)
            {
                if (leftIKTarget != null)
                {
                    // Full weight means the target completely overrides the animated left-hand
                    // pose.
                    animator.SetIKPositionWeight(AvatarIKGoal.LeftHand, 1);
                    animator.SetIKRotationWeight(AvatarIKGoal.LeftHand, 1);
                    animator.SetIKPosition(AvatarIKGoal.LeftHand, leftIKTarget.position);
                    animator.SetIKRotation(AvatarIKGoal.LeftHand, leftIKTarget.rotation);
                }

            }
        }
    }
}

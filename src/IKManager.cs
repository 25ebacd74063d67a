/*
 * During the Animator's IK pass, places the left and right hands of the Animator on this
 * GameObject at their target transforms. Each hand is set at full position and rotation weight,
 * each hand only when its target is assigned, and nothing at all when ikActive is false.
 */
using UnityEngine;

public class IKManager : MonoBehaviour
{
    protected Animator animator;
    public UnityEngine.Transform leftIKTarget;
    public UnityEngine.Transform rightIKTarget;

    public bool ikActive = true;

    // Use this for initialization
    void Start()
    {
        // Unity only calls OnAnimatorIK when IK Pass is enabled on an Animator layer.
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
                    // A weight of 1 makes the target fully replace the animated hand position and
                    // rotation.
                    animator.SetIKPositionWeight(AvatarIKGoal.LeftHand, 1);
                    animator.SetIKRotationWeight(AvatarIKGoal.LeftHand, 1);
                    animator.SetIKPosition(AvatarIKGoal.LeftHand, leftIKTarget.position);
                    animator.SetIKRotation(AvatarIKGoal.LeftHand, leftIKTarget.rotation);
                }

                // Like the != null check above, this Unity object test skips a target that is
                // unassigned or destroyed.
                if (rightIKTarget)
                {
                    animator.SetIKPositionWeight(AvatarIKGoal.RightHand, 1);
                    animator.SetIKRotationWeight(AvatarIKGoal.RightHand, 1);
                    animator.SetIKPosition(AvatarIKGoal.RightHand, rightIKTarget.position);
                    animator.SetIKRotation(AvatarIKGoal.RightHand, rightIKTarget.rotation);
                }
            }
        }
    }
}

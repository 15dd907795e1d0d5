/*
 * Makes an object ride a bone. setBone records the object's position and rotation in the bone's
 * local space. Update reapplies them each frame and copies the bone's local scale, so the object
 * moves, turns and scales with the bone.
 */
using UnityEngine;

public class followBone : MonoBehaviour {
    public Transform target;
    public Vector3 offset;
    public Quaternion rotOffset;

    public void setBone(Transform bone)
    {
        target = bone;
        // InverseTransformVector removes the bone's scale, and TransformVector in Update puts it
        // back, so the offset stretches with the bone.
        offset = target.InverseTransformVector(transform.position - target.position);
        rotOffset = Quaternion.Inverse(target.rotation) * transform.rotation;
    }

    void Update()
    {
        if (target)
        {
            transform.rotation = target.rotation * rotOffset;
            transform.position = target.position + target.TransformVector(offset);
            transform.localScale = target.localScale;
        }
    }
}

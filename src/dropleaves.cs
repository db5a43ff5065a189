/*
 * Once a second, clones the leaf prefab at this object's position with a random rotation and a
 * random scale on each axis. It then sets the clone's rigidbody mass to the product of the three
 * scales, so bigger leaves weigh more.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;
using Random = UnityEngine.Random;

[Serializable]
public class dropleaves : MonoBehaviour
{
    public Transform leaf;

    public dropleaves()
    {
    }

    /// <summary>
    /// Runs drop at once and then every second. The method is looked up by its name string, so
    /// renaming drop stops the spawning.
    /// </summary>
    public virtual void Awake() => InvokeRepeating("drop", 0f, 1f);

    public virtual void drop()
    {
        object leafClone = Instantiate(leaf, transform.position, Random.rotation);
        float x = Random.value + 0.05f;
        // localScale is a Vector3 value, so the setter changes a copy. The propagate call writes
        // that copy back to the clone; without it the new x is lost.
        object scale = UnityRuntimeServices.GetProperty(leafClone, "localScale");
        RuntimeServices.SetProperty(scale, "x", x);
        UnityRuntimeServices.PropagateValueTypeChanges(new UnityRuntimeServices.ValueTypeChange[1] {
            new UnityRuntimeServices.MemberValueTypeChange(leafClone, "localScale", scale)
        });
        // y lies between 0.05 and 0.35, so leaves are thinner than they are wide, since x and z
        // each lie between 0.05 and 1.05.
        float y = Random.value * 0.3f + 0.05f;
        scale = UnityRuntimeServices.GetProperty(leafClone, "localScale");
        RuntimeServices.SetProperty(scale, "y", y);
        UnityRuntimeServices.PropagateValueTypeChanges(new UnityRuntimeServices.ValueTypeChange[1] {
            new UnityRuntimeServices.MemberValueTypeChange(leafClone, "localScale", scale)
        });
        float z = Random.value + 0.05f;
        scale = UnityRuntimeServices.GetProperty(leafClone, "localScale");
        RuntimeServices.SetProperty(scale, "z", z);
        UnityRuntimeServices.PropagateValueTypeChanges(new UnityRuntimeServices.ValueTypeChange[1] {
            new UnityRuntimeServices.MemberValueTypeChange(leafClone, "localScale", scale)
        });
        // Mass is the x, y and z scale multiplied, e.g. 0.55 × 0.2 × 0.45 = 0.0495.
        object mass = RuntimeServices.InvokeBinaryOperator("op_Multiply", RuntimeServices.InvokeBinaryOperator("op_Multiply", UnityRuntimeServices.GetProperty(UnityRuntimeServices.GetProperty(leafClone, "localScale"), "x"), UnityRuntimeServices.GetProperty(UnityRuntimeServices.GetProperty(leafClone, "localScale"), "y")), UnityRuntimeServices.GetProperty(UnityRuntimeServices.GetProperty(leafClone, "localScale"), "z"));
        object body = UnityRuntimeServices.GetProperty(leafClone, "rigidbody");
        RuntimeServices.SetProperty(body, "mass", mass);
        UnityRuntimeServices.PropagateValueTypeChanges(new UnityRuntimeServices.ValueTypeChange[1] {
            new UnityRuntimeServices.MemberValueTypeChange(leafClone, "rigidbody", body)
        });
    }

    public virtual void Update()
    {
    }
}

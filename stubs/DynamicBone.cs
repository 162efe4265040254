// Stand-in for the DynamicBone physics asset: plain components that hold the settings they are given.
// The simulation is not rebuilt.
using System.Collections.Generic;
using UnityEngine;

public class DynamicBone : MonoBehaviour
{
    public enum FreezeAxis
    {
        None,
        X,
        Y,
        Z
    }

    public Transform root;
    public float damping;
    public AnimationCurve dampingDistribution;
    public float elasticity;
    public AnimationCurve elasticityDistribution;
    public float stiffness;
    public AnimationCurve stiffnessDistribution;
    public float inert;
    public AnimationCurve inertDistribution;
    public float radius;
    public AnimationCurve radiusDistribution;
    public float endLength;
    public Vector3 endOffset;
    public Vector3 gravity;
    public Vector3 force;
    public List<DynamicBoneCollider> colliders = new List<DynamicBoneCollider>();
    public List<Transform> exclusions = new List<Transform>();
    public FreezeAxis freezeAxis;
}

public class DynamicBoneCollider : MonoBehaviour
{
    public enum Direction
    {
        X,
        Y,
        Z
    }

    public enum Bound
    {
        Outside,
        Inside
    }

    public Direction direction;
    public Vector3 center;
    public Bound bound;
    public float radius;
    public float height;
}

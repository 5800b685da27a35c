using UnityEngine;

// The claw's chain: its children are the links (HingeJoint2D) MachineMain lowers, the last one is the claw end.
public class Chain : MonoBehaviour {}

/*
 * Once at start, finds the rope cursor among its children and the rope on the cursor's object.
 */
using UnityEngine;

public class RopeController : MonoBehaviour
{
    private Obi.ObiRopeCursor _cursor;
    private Obi.ObiRope _rope;

    public float speed = 1;

    void Start() {
        _cursor = GetComponentInChildren<Obi.ObiRopeCursor>();
        _rope = _cursor.GetComponent<Obi.ObiRope>();
    }
    
    void Update() {
    }
}

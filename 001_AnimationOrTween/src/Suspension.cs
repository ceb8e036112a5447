/*
 * Unity component holding only an assignable array of CMWheel references.
 */
using UnityEngine;

public class Suspension: MonoBehaviour {
    public CMWheel[] wheels;

    // Default constructor
    public Suspension() {
    }
}

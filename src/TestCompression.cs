/*
 * Unity component whose Start and Update methods are empty, so attaching it has no effect.
 */
using UnityEngine;

public class TestCompression : MonoBehaviour {
    private void Start() {
    }

    private void Update() {
    }
}

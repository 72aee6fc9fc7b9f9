/*
 * An empty MonoBehaviour with no behaviour of its own.
 */
using UnityEngine;

public class TFIntro : MonoBehaviour {
    public TFIntro() {
    }
    private void Start() {
    }
    private void Update() {
    }
}

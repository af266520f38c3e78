using UnityEngine;

public class Testtt : MonoBehaviour {
    Transform ca;
    public Testtt() {
    }
    void Start () {
        // Found by name under the main camera; null if that child is absent.
        ca = Camera.main.transform.Find("2DSpriteCamera");
    }
	
	// Update is called once per frame
	void Update () {
        transform.LookAt(ca);
	}
}

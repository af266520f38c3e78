using UnityEngine;
/// <summary>
/// Runs in the editor too because of ExecuteInEditMode.
/// </summary>
[ExecuteInEditMode]
public class ShowVector : MonoBehaviour {
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
    void OnDrawGizmos()
    {
      
    }
}

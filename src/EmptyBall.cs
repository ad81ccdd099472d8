using UnityEngine;

/// <summary>
/// Only marks a board cell as empty; Ball checks for "Empty" in the object's name.
/// </summary>
public class EmptyBall : MonoBehaviour
{

	// Use this for initialization
	void Awake () {
		
	}
	void Start () {
		
	}
  void Update()
  {
    
  }
}

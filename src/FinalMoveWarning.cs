/*
 * Shows a warning text that grows in, holds, shrinks away and then destroys itself, while Update
 * blinks its colour back and forth between white and dark grey.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;


public class FinalMoveWarning : MonoBehaviour {
  Color dark;
  bool darkening;
  float lerp;
	// Use this for initialization
	void Start () {
    dark = new Color(0.2f,0.2f,0.2f);
    lerp = 0;
    darkening = false;
    StartCoroutine(scaleSize());
	}
	
	// Update is called once per frame
	void Update () {
    if (darkening)
    {
      gameObject.GetComponent<TextMeshPro>().color = Color.Lerp(Color.white, dark, lerp);
    }
    else {
      gameObject.GetComponent<TextMeshPro>().color = Color.Lerp(dark, Color.white, lerp);
    }
    // Each frame moves lerp on by 0.1; once it passes 1, the fade direction flips and starts again
    // from 0.
    lerp += 0.1f;
    if (lerp > 1)
    {
      darkening = !darkening;
      lerp = 0;
    }
	}
  IEnumerator scaleSize()
  {
    for (int i = 0; i < 30; i++)
    {
      // Scale rises by about 0.033 per frame to roughly 0.97 at i = 29. The shrink starts at 1.0
      // and ends near 0.033, and the two-argument Vector3 leaves the z scale at 0.
      gameObject.transform.localScale = new Vector3(i * 0.033333333f, i * 0.033333333f);
      yield return new WaitForEndOfFrame();
    }
      yield return new WaitForSeconds(0.4f);
    for (int i = 30; i > 0; i--)
    {
      gameObject.transform.localScale = new Vector3(i * 0.033333333f, i * 0.033333333f);
      yield return new WaitForEndOfFrame();
    }
    Destroy(this.gameObject);
  }
}

/*
 * Sweeps a spotlight back and forth, cycles its colour through six fixed colours, and places a
 * circle where its forward ray hits the board. Start measures the distances to two child markers,
 * which later map the hit distance to a circle width. Each Update sways the rotation, starts a new
 * colour fade when none is running, and applies the current faded colour at 0.7 alpha to the
 * circle and cone. The colour coroutine and Update share the helper colour and the colorLerping
 * flag.
 */
using System.Collections;
using UnityEngine;

public class SpotlightScript : MonoBehaviour
{
    private GameObject circle, cone, nearMarker, farMarker;
    private RaycastHit2D rayHit;
    private Color helper;
    private bool goingleft, colorLerping;

    /// <summary>
    /// lengthRange is the distance from the near marker to the far marker; scaleCircle divides by
    /// it.
    /// </summary>
    private float maxLength, nearLength, lengthRange, moveSpeed, colorSpeed;

    /// <summary>
    /// Indices 0 to 5 into getColor.
    /// </summary>
    private int currentColor, nextColor;

    public float originalHueSpeed, originalMoveSpeed, leftRotation, rightRotation;

    /// <summary>
    /// When true the colours step downward (5, 4, … 0) and wrap from 0 to 5; otherwise they step
    /// upward and wrap from 5 to 0.
    /// </summary>
    public bool colorReverse;

    // Start is called before the first frame update
    void Start()
    {
        circle = gameObject.transform.Find("spotlight_circle").gameObject;
        cone = gameObject.transform.Find("spotlight_cone").gameObject;
        nearMarker = gameObject.transform.Find("nearMarker").gameObject;
        farMarker = gameObject.transform.Find("farMarker").gameObject;
        // Distances use only x and y, matching the 2D raycast hit point used later.
        maxLength = ((Vector2)gameObject.transform.position - (Vector2)farMarker.transform.position).magnitude;
        nearLength = ((Vector2)gameObject.transform.position - (Vector2)nearMarker.transform.position).magnitude;
        lengthRange = maxLength - nearLength;
        goingleft = false;
        // Integer Range excludes the upper bound, so this picks one of the six colours, 0 to 5.
        currentColor = UnityEngine.Random.Range(0, 6);
        resetSpotlight();
    }
    private void OnEnable()
    {
        // A coroutine stops when the object is disabled, so the flag is cleared here or no new
        // fade would ever start after re-enabling.
        colorLerping = false;
    }

    // Update is called once per frame
    void Update()
    {
        sway();
        colorChange();
        // The circle only moves and scales when the ray hits an object tagged Board; otherwise it
        // keeps its last place and size.
        rayHit = Physics2D.Raycast(gameObject.transform.position, gameObject.transform.forward);

        if (rayHit.collider != null && rayHit.collider.gameObject.tag == "Board")
        {
            circle.transform.position = rayHit.point;
            circle.transform.rotation = Quaternion.identity;
            scaleCircle();
        }
    }
    public void resetSpotlight()
    {
        colorSpeed = originalHueSpeed;
        moveSpeed = originalMoveSpeed;
    }
    public void accelerateSpotlight()
    {
        // Colour fades speed up fivefold and the sway threefold until resetSpotlight restores the
        // inspector values.
        colorSpeed = 5*originalHueSpeed;
        moveSpeed = originalMoveSpeed*3;
    }
    void sway()
    {

        if (!goingleft)
        {
            // Compares the quaternion's x component, not an angle in degrees, so leftRotation and
            // rightRotation must be given on that scale.
            if(gameObject.transform.rotation.x < rightRotation)
            {
                // Rotates by moveSpeed degrees about local x per frame, so sway speed depends on
                // frame rate.
                gameObject.transform.rotation *= Quaternion.Euler(moveSpeed, 0, 0);
            }
            else
            {
                goingleft = true;
            }
        }
        else
        {
            if (gameObject.transform.rotation.x > leftRotation)
            {
                gameObject.transform.rotation *= Quaternion.Euler(-moveSpeed, 0, 0);
            }
            else
            {
                goingleft = false;
            }
        }

    }
    void scaleCircle()
    {

        float MinSize = 35f;
        float MaxSize = 80f;

        // Distance from the lamp to the hit point in the 2D plane.
        float currentlength = ((Vector2)gameObject.transform.position - (Vector2)rayHit.point).magnitude;

        // value between 0 to 1, where 0 means smallest size, 1 means biggest size
        float progress = 1 - ((maxLength - currentlength) / lengthRange);

        // Nearest marker distance gives progress 0 and width 35; far marker gives 1 and 80;
        // halfway gives 57.5. Progress is not clamped, so hits outside the marker range give
        // widths outside 35 to 80. Height stays 40.
        circle.transform.localScale = new Vector3((MinSize + progress * (MaxSize - MinSize)), 40, 0);
    }
    void colorChange()
    {
        if (!colorLerping)
        {
            // switch to different direction
            if (colorReverse)
            {
                
                if(currentColor == 0)
                {
                    nextColor = 5;

                }

                // The fade starts from the current colour; the indices then advance so the next
                // fade begins where this one ends.
                StartCoroutine(lerpColor(getColor(currentColor), getColor(nextColor)));
                currentColor = nextColor;
                nextColor--;
                
            }
            else
            {
                if(currentColor == 5)
                {
                    nextColor = 0;
                   
                }

                StartCoroutine(lerpColor(getColor(currentColor), getColor(nextColor)));
                currentColor = nextColor;
                nextColor++;
            }   
        }
        // Alpha is forced every frame, since the six colours are fully opaque.
        helper.a = 0.7f;
        circle.GetComponent<SpriteRenderer>().color = helper;
        cone.GetComponent<SpriteRenderer>().color = helper;
    }
    Color getColor(int i)
    {
        switch (i)
        {
            
            case 0:
                return new Color32(255, 126, 0, 255);
            case 1:
                return new Color32(255, 208, 0, 255);
            case 2:
                return new Color32(0, 197, 255, 255);
            case 3:
                return new Color32(0, 254, 255, 255);
            case 4:
                return new Color32(255, 1, 255, 255);
            case 5:
                return new Color32(255, 0, 76, 255);

        }
        // Reached only for an index outside 0 to 5.
        return Color.white;
    }
    IEnumerator lerpColor(Color start, Color end)
    {
        colorLerping = true;
        float lerpAssist = 0;
        // One frame's deltaTime inverted, so the duration rests on the frame time when the fade
        // starts.
        float framesPerSecond = 1 / Time.deltaTime;
        // Reduces to deltaTime / colorSpeed: with deltaTime 0.02 and colorSpeed 0.01 this is 2.
        float targetDuration = 1 / (framesPerSecond * colorSpeed);
        float startTime = Time.time;
        while(lerpAssist < 1)
        {
            helper = Color.Lerp(start, end, lerpAssist);
            // Each frame adds the total time elapsed since the start, not the frame time, so the
            // steps grow and the fade speeds up. With a divisor of 10 (2 × 5), frames at 0.1 s,
            // 0.2 s and 0.3 s add 0.01, 0.02 and 0.03.
            lerpAssist = lerpAssist + (Time.time - startTime) / (targetDuration*5);
            
            yield return null;
        }

        // Lets the next Update begin the next colour step.
        colorLerping = false;
    }
}

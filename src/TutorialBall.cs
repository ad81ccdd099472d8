/*
 * Drives one ball on the tutorial board. Each ball takes its direction from its GameObject name;
 * the ball that moveThisBall renames "Moving" travels that way each physics step. When the moving
 * ball's centre reaches another ball, it takes that ball's direction and sprite, snaps onto its
 * position and destroys it; empty balls are removed without changing course. Trigger entries play
 * sounds through SoundManager, record special-ball times in TutorialManager, and end the turn when
 * the moving ball reaches a "Level" object. It also fades its sprite colour by GM's lives count.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorialBall : MonoBehaviour
{
    public Sprite spriteUp, spriteDown, spriteLeft, spriteRight, normalBackground;

    /// <summary>
    /// Stays empty until moveThisBall, so a ball sits still until it is chosen or a moving ball
    /// passes on a direction.
    /// </summary>
    private string moveDirection = string.Empty;
    private GameObject backgroundGlow;
    /// <summary>
    /// Counts balls passed over by this ball while it is the moving one.
    /// </summary>
    internal int clearedBalls, points;
    private string ballDirection;
    private Transform ballTransform;
    private SpriteRenderer sr;

    private void Awake()
    {
        string name = gameObject.name;

        // Checked in order, so a name with several direction words takes the first match; a name
        // with none falls through to the "blue_initial" test and then to Down.
        if (name.Contains("up"))
        {
            ballDirection = "Up";
        }
        else if (name.Contains("right"))
        {
            ballDirection = "Right";
        }
        else if (name.Contains("down"))
        {
            ballDirection = "Down";
        }
        else if (name.Contains("left"))
        {
            ballDirection = "Left";
        }
        else if (name.Contains("blue_initial"))
        {
            ballDirection = "Right";
        }
        else
        {
            ballDirection = "Down";
        }

        // Only initial balls have the glow, taken from their second child; others leave
        // backgroundGlow null, which Update and moveThisBall check but glow does not.
        if (gameObject.name.Contains("initial"))
        {
            backgroundGlow = gameObject.transform.GetChild(1).gameObject;
        }
    }
    // Start is called before the first frame update
    void Start()
    {
        ballTransform = gameObject.GetComponent<Transform>();
        sr = gameObject.GetComponent<SpriteRenderer>();
        clearedBalls = 0;
        points = 0;
    }
    public void glow(bool state)
    {
        backgroundGlow.SetActive(state);
    }

    /// <summary>
    /// Movement runs in FixedUpdate, where deltaTime gives the fixed step, so speed is 5 units per
    /// second in every case.
    /// </summary>
    void FixedUpdate()
    {
        move();
    }

    void Update()
    {
        if (backgroundGlow != null)
        {
            backgroundGlow.transform.Rotate(0f, 0f, 2f);
        }
    }

    void move()
    {
        if (moveDirection != string.Empty)
        {
            switch (ballDirection)
            {
                case "Up":

                    // Up moves along the transform's up vector; the other three use fixed axis
                    // vectors.
                    ballTransform.Translate((gameObject.transform.up) * 5 * Time.deltaTime);
                    break;
                case "Down":

                    ballTransform.Translate(Vector3.down * 5 * Time.deltaTime);
                    break;
                case "Left":

                    ballTransform.Translate(Vector3.left * 5 * Time.deltaTime);
                    break;
                case "Right":

                    ballTransform.Translate(Vector3.right * 5 * Time.deltaTime);
                    break;
            }
        }
    }
    void OnTriggerEnter2D(Collider2D other)
    {
        // Every branch requires this ball to be the one named "Moving". Order matters: a name with
        // both "Empty" and "Ball" plays only the empty sound.
        if (other.gameObject.name.Contains("Empty") 
            && this.gameObject.name == "Moving")
        {
            SoundManager.instance.playEmpty();
        }
        else if (other.gameObject.name.Contains("Special")
                 && this.gameObject.name == "Moving")
        {
            SoundManager.instance.playSpecial();
            // A zero time means no special ball has been hit yet; every hit after the first
            // overwrites secondSpecialTime.
            if (TutorialManager.instance.firstSpecialTime == 0)
            {
                TutorialManager.instance.firstSpecialTime = Time.time;
            }
            else
            {
                TutorialManager.instance.secondSpecialTime = Time.time;
            }
        }
        else if (other.gameObject.name.Contains("Ball") 
                 && this.gameObject.name == "Moving")
        {
            SoundManager.instance.playNormal();
        }
        else if (other.gameObject.tag == "Level" && this.gameObject.name == "Moving")
        {
            // Reaching a Level-tagged object ends the turn and removes GM's moving ball.
            Destroy(GM.instance.movingBallFinal);
            TutorialManager.instance.turnOver();
        }
    }

    void OnTriggerStay2D(Collider2D other)
    {
        // Acts only once the centres are within 0.1 units (squared distance under 0.01), not on
        // first contact, so the ball turns on the other ball's centre.
        if (this.gameObject.name == "Moving" && V3Equal(other.gameObject.transform.position, this.gameObject.transform.position))
        {
            clearedBalls++;
            // Each cleared ball adds 0.1 to the VFX incrementer.
            VFXManager.instance.VFXincrementer += .1f;
            if (!other.gameObject.name.Contains("Empty"))
            {

                if (!other.gameObject.name.Contains("Special"))
                {
                    GM.instance.spawnVFX(GM.VFXmode.eat, other.gameObject);
                }
                else
                {
                    GM.instance.spawnVFX(GM.VFXmode.specialeat, other.gameObject);
                }

                // Read before the other ball is destroyed below.
                string toDirection = other.GetComponent<TutorialBall>().getBallDirection();

                changeSprite(toDirection);
                // Snaps this ball onto the other's x and y and takes its direction, so the turn
                // happens exactly on the cell.
                moveThisBall(toDirection, other);

            }

            // Moves once at once so the next Stay call does not find the balls still overlapping
            // at their centres.
            move();
            // The coordinate is recorded for every cleared ball, empty ones included.
            TutorialManager.instance.deletedCoords.Add(other.transform.position);
            Destroy(other.gameObject);
        }
    }
    public bool V3Equal(Vector2 a, Vector2 b)
    {
        // Taking Vector2 drops z, so balls at different depths still match on x and y.
        return (Vector2.SqrMagnitude(a - b) < 0.01f);
    }
    public void moveThisBall(string direction, Collider2D otherBall)
    {
        if (backgroundGlow != null && backgroundGlow.activeSelf)
        {
            glow(false);
        }
        moveDirection = direction;
        ballDirection = direction;
        ballTransform = GetComponent<Transform>();
        // A null collider marks the starting ball: it keeps its x and y and records its own cell
        // as cleared.
        if (otherBall == null)
        {
            GetComponent<Transform>().position = new Vector3(ballTransform.position.x, ballTransform.position.y, -0.001f);
            TutorialManager.instance.deletedCoords.Add(gameObject.transform.position);
        }
        else
        {
            Vector3 ot = otherBall.gameObject.GetComponent<Transform>().position;

            // z of -0.001 keeps the moving ball in front of the others.
            GetComponent<Transform>().position = new Vector3(ot.x, ot.y, -0.001f);
        }

        // Disables the board's ball colliders through TutorialManager.
        TutorialManager.instance.disableBallColliders();
        gameObject.GetComponent<SpriteRenderer>().sortingOrder = 2;
        gameObject.transform.GetChild(0).GetComponent<SpriteRenderer>().sortingOrder = 1;
        // Renaming to "Moving" is what lets the trigger handlers above act for this ball.
        name = "Moving";
    }

    public void changeSprite(string toDirection)
    {
         if (toDirection == "Down")
        {
            sr.sprite = spriteDown;
        }
         else if (toDirection == "Left")
        {
            sr.sprite = spriteLeft;
        }
        else if (toDirection == "Right")
        {
            sr.sprite = spriteRight;
        }
        else
        {
            // Any string other than Down, Left or Right, including "Up", gets the up sprite.
            sr.sprite = spriteUp;
        }

    }

    public Color getLivesColor()
    {
        Color colorLFinal;
        // Lives 1 to 5 each map to a fixed colour; 0 keeps the sprite's current colour; any other
        // count uses the default colour.
        switch (GM.instance.lives)
        {
            case 5:
                colorLFinal = new Color32(10, 255, 252, 255);
                break;
            case 4:
                colorLFinal = new Color32(0, 255, 8, 255);
                break;
            case 3:
                colorLFinal = new Color32(255, 224, 23, 255);
                break;
            case 2:
                colorLFinal = new Color32(255, 136, 0, 255);
                break;
            case 1:
                colorLFinal = new Color32(255, 0, 0, 255);
                break;
            case 0:
                colorLFinal = sr.color;
                break;
            default:
                colorLFinal = new Color32(0, 159, 255, 255);
                break;
        }
        return colorLFinal;
    }

    /// <summary>
    /// Does nothing when the sprite already has the target colour.
    /// </summary>
    public IEnumerator getBallColor()
    {
        Color colorLCur = sr.color;

        Color colorLFinal = getLivesColor();

        if (colorLCur != colorLFinal)
        {
            float lerp = 0f;
            // Twenty-one steps of 0.05 over about 0.4 seconds; the last one, at a lerp of 1, reaches
            // the target.
            for (int i = 0; i <= 20; i++)
            {
                // If assigning the colour throws, the loop stops and the fade ends where it was.
                try
                {
                    sr.color = Color.Lerp(colorLCur, colorLFinal, lerp);
                }
                catch
                {
                    break;
                }

                lerp += 0.05f;
                yield return new WaitForSeconds(.02f);
            }
        }
    }
    public string getBallDirection() //returns direction of ball this script is attached to
    {
        return ballDirection;
    }
}

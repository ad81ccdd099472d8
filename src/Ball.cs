/*
 * Drives one grid ball. On spawn it picks a random direction and sprite. Once launched through
 * moveThisBall, it travels in that direction, clears each ball it comes to rest over, takes that
 * ball's direction and scores. The GameObject name carries the state: "Ball_Special" or
 * "Ball_<direction>" for idle balls and "Moving" for the launched one, and the trigger handlers
 * test these names. Clearing feeds GM for score, lives and effects, and LevelManager for removal
 * and achievements; touching a "Level"-tagged collider ends the turn.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Ball : MonoBehaviour
{
    /// <summary>
    /// Assigned only in moveThisBall; move() can rely on it because moveDirection also becomes
    /// non-empty only in that call.
    /// </summary>
    Transform ballTransform;

    public float moveSpeed;
    SpriteRenderer sr;
    Sprite sprite;

    public Sprite spriteUp;
    public Sprite spriteDown;
    public Sprite spriteLeft;
    public Sprite spriteRight;
    public Sprite specialUp;
    public Sprite specialDown;
    public Sprite specialLeft;
    public Sprite specialRight;

    /// <summary>
    /// One of "Up", "Down", "Left" or "Right"; getSprite picks it for an idle ball and moveThisBall
    /// replaces it.
    /// </summary>
    string ballDirection;
    /// <summary>
    /// Stays empty until moveThisBall runs, so idle balls never move.
    /// </summary>
    string moveDirection = string.Empty;

    /// <summary>
    /// A life is granted every time the clear count reaches a multiple of this value; it must be
    /// non-zero because checkExtraLife takes the remainder by it.
    /// </summary>
    public int extraLifeBalls;
    internal int clearedBalls;
    internal int clearedSpecBalls;
    internal int clearedEmptyBalls;

    /// <summary>
    /// Accumulated by this ball while it clears others, then handed to GM when it reaches a level
    /// edge.
    /// </summary>
    internal int points;
    internal bool growing;

    void Awake()
    {
        sr = gameObject.GetComponent<SpriteRenderer>();
        // getSprite runs before the rename, so ballDirection is already set and names come out
        // like "Ball_Left"; the special ball gets a fixed name that OnTriggerStay2D checks for its
        // bonus.
        if (name.Contains("Special"))
        {

            sr.sprite = getSprite(true);
            name = "Ball_Special";
        }
        else if (name.Contains("Ball_Normal"))
        {
            sr.color = getLivesColor();
            sr.sprite = getSprite(false);
            this.name = "Ball_" + ballDirection;
        }
    }
    // Use this for initialization
    void Start()
    {
        growing = false;
        clearedBalls = 0;
        clearedSpecBalls = 0;
        clearedEmptyBalls = 0;
    }
    void FixedUpdate()
    {
        // Movement halts while an achievement animation plays; inside FixedUpdate Time.deltaTime
        // returns the fixed step, so moveSpeed is in units per second.
        if (!VFXManager.instance.achievAnimation)
        {
            move();
        }
    }
    // Update is called once per frame
    void Update()
    {

    }
    void move()
    {
        if (moveDirection != string.Empty)
        {
            switch (this.ballDirection)
            {
                case "Up":
                    ballTransform.Translate(this.transform.up * moveSpeed * Time.deltaTime);
                    break;
                case "Down":
                    ballTransform.Translate(Vector3.down * moveSpeed * Time.deltaTime);
                    break;
                case "Left":
                    ballTransform.Translate(Vector3.left * moveSpeed * Time.deltaTime);
                    break;
                case "Right":
                    ballTransform.Translate(Vector3.right * moveSpeed * Time.deltaTime);
                    break;
                default:
                    break;
            }
        }
    }
    /// <summary>
    /// Only the launched ball reacts. "Special" is tested before "Ball" because "Ball_Special"
    /// contains both words, so a special ball gets its own sound.
    /// </summary>
    void OnTriggerEnter2D(Collider2D other) // KONIEC RUCHU
    {

        if (other.gameObject.name.Contains("Empty") && this.gameObject.name == "Moving")
        {
            SoundManager.instance.playEmpty();

        }
        else if (other.gameObject.name.Contains("Special") && this.gameObject.name == "Moving")
        {
            SoundManager.instance.playSpecial();

        }
        else if (other.gameObject.name.Contains("Ball") && this.gameObject.name == "Moving")
        {
            SoundManager.instance.playNormal();
        }
        else if (other.gameObject.tag == "Level" && this.gameObject.name == "Moving")
        {
            // Reaching a level-tagged collider finishes the run: the ball is removed, its
            // accumulated points are banked and the turn passes.
            LevelManager.instance.destroyMovingBall(GM.instance.movingBallFinal);
            GM.instance.addScore(points);
            GM.instance.turnOver();
        }
    }
    void OnTriggerStay2D(Collider2D other)
    {

        // Clearing waits until the two centres nearly coincide (see V3Equal), so the ball takes
        // over a target only once it has reached it, not when the colliders first overlap.
        if (this.gameObject.name == "Moving" && V3Equal(other.gameObject.transform.position, this.gameObject.transform.position))
        {
            // Counted before checkExtraLife so the ball just reached is included; empty cells are
            // counted here too.
            clearedBalls++;
            moveSpeed += 0.1f;
            checkExtraLife();
            VFXManager.instance.VFXincrementer += 0.1f;
            if (!other.gameObject.name.Contains("Empty"))
            {
                if (other.gameObject.name == "Ball_Special")
                {
                    clearedSpecBalls++;
                    points += 40;
                    GM.instance.spawnVFX(GM.VFXmode.specialeat, other.gameObject);
                }
                else { GM.instance.spawnVFX(GM.VFXmode.eat, other.gameObject); }
                // Each non-empty clear is worth ten per non-empty ball cleared so far: after three
                // clears, one of them empty, this adds (3 - 1) * 10 = 20, on top of the 40 for a
                // special.
                points += (clearedBalls - clearedEmptyBalls) * 10;
                GM.instance.spawnVFX(GM.VFXmode.score, this.gameObject);


                // The direction is read before destroyBall removes the target; moveThisBall then
                // snaps onto the target's x and y and turns that way.
                string toDirection = other.GetComponent<Ball>().getBallDirection();
                changeSprite(toDirection);
                moveThisBall(toDirection, other);
            }
            else {
                clearedEmptyBalls++;
            }
            // Takes one step at once in the new direction, within the same physics tick.
            move();

            LevelManager.instance.destroyBall(other.gameObject);
            LevelManager.instance.checkAchievement(this);
        }
    }
    void checkExtraLife()
    {
        // With extraLifeBalls at 10, lives come on the 10th, 20th, 30th clear and so on.
        if (clearedBalls % extraLifeBalls == 0)
        {
            SoundManager.instance.playExtraLife();
            GM.instance.spawnVFX(GM.VFXmode.life, this.gameObject);
            GM.instance.lifeAdd();
        }
    }
    public bool V3Equal(Vector3 a, Vector3 b)
    {
        // Squared distance under 0.05 means the centres are closer than about 0.22 units.
        return Vector3.SqrMagnitude(a - b) < 0.05;
    }
    public string getBallDirection()
    {
        return this.ballDirection;
    }
    public void moveThisBall(string direction, Collider2D otherBall)
    {
        moveDirection = direction;
        ballDirection = direction;
        ballTransform = GetComponent<Transform>();

        // With no target the ball keeps its own x and y; either way z becomes -0.001.
        if (otherBall == null)
        {
            GetComponent<Transform>().position = new Vector3(ballTransform.position.x, ballTransform.position.y, -0.001f);
        }
        else
        {
            Vector3 otherVector = otherBall.gameObject.GetComponent<Transform>().position;
            GetComponent<Transform>().position = new Vector3(otherVector.x, otherVector.y, -0.001f);
        }
        LevelManager.instance.disableBallColliders();
        gameObject.GetComponent<SpriteRenderer>().sortingOrder = 2;
        gameObject.transform.GetChild(0).GetComponent<SpriteRenderer>().sortingOrder = 1;
        // This rename is what lets OnTriggerEnter2D and OnTriggerStay2D act on this ball.
        this.name = "Moving";

    }
    public void changeSprite(string toDirection)
    {
        sr = GetComponent<SpriteRenderer>();
        // Anything other than "Down", "Left" or "Right" falls back to the up sprite. Only normal
        // sprites are chosen here, so a launched special ball takes the normal art.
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
            sr.sprite = spriteUp;
        }
    }
    private Sprite getSprite(bool special)
    {
        // The integer overload excludes the upper bound, so i is 1 to 4 and the default branch is
        // never taken.
        int i = Random.Range(1, 5);
        switch (i)
        {
            case 1:
                if (!special)
                {
                    sprite = spriteUp;
                }
                else
                {
                    sprite = specialUp;
                }
                ballDirection = "Up";
                break;
            case 2:
                if (!special)
                {
                    sprite = spriteDown;
                }
                else
                {
                    sprite = specialDown;
                }
                ballDirection = "Down";
                break;
            case 3:
                if (!special)
                {
                    sprite = spriteLeft;
                }
                else
                {
                    sprite = specialLeft;
                }
                ballDirection = "Left";
                break;
            case 4:
                if (!special)
                {
                    sprite = spriteRight;
                }
                else
                {
                    sprite = specialRight;
                }
                ballDirection = "Right";
                break;
            default:
                break;

        }
        return sprite;
    }
    public Color getLivesColor()
    {
        Color final;
        // Each count from five down to one lives maps to its own fixed colour; zero keeps the
        // current colour, and any other count uses one further fixed colour.
        switch (GM.instance.lives)
        {
            case (5):
                final = new Color32(10, 255, 252, 255);
                break;
            case (4):
                final = new Color32(0, 255, 8, 255);
                break;
            case (3):
                final = new Color32(255, 224, 23, 255);
                break;
            case (2):
                final = new Color32(255, 136, 0, 255);
                break;
            case (1):
                final = new Color32(255, 0, 0, 255);
                break;
            case (0):
                final = sr.color;
                break;
            default:
                final = new Color32(0, 159, 255, 255);
                break;
        }
        return final;
    }
    /// <summary>
    /// Fades to the lives colour over 21 steps of 0.015 s each; the last, at a lerp of 1, reaches
    /// the target.
    /// </summary>
    public IEnumerator getBallColor()
    {
        Color oldColor = sr.color;
        Color newColor = getLivesColor();
        if (oldColor != newColor)
        {
            float lerp = 0;
            for (int i = 0; i <= 20; i++)
            {
                // Any exception while setting the colour stops the fade early instead of leaving
                // the coroutine.
                try
                {
                    sr.color = Color.Lerp(oldColor, newColor, lerp);
                }
                catch { break; }
                lerp += 0.05f;
                yield return new WaitForSeconds(0.015f);
            }
        }
    }
}

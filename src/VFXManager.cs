/*
 * Drives the game's visual effects from one persistent instance reached through the static
 * instance field: level-clear fireworks and spotlights, the dancing cat's Spine animations,
 * particle bursts, floating score, achievement and extra-life text, fades, pulses and a flash wave
 * across the ball grid. Most effects are coroutines that the caller must start with
 * StartCoroutine. Many of them instantiate a prefab, animate it over scaled or unscaled time, then
 * destroy it. The spotlights, fireshooters, flashlights, catAnimation and titleSprite references
 * must be set from outside before Start runs, because Start already loops over them and toggles
 * them. Cat dancing shares knownMoves and the catIdling flag between addCatMove, catLoop and
 * catDoLastMove.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using FlipWebApps.BeautifulTransitions.Scripts.Transitions;

public class VFXManager : MonoBehaviour
{
    public static VFXManager instance;

    internal float VFXincrementer;
    internal GameObject[] spotlights;
    internal GameObject[] fireshooters;
    /// <summary>
    /// Set while displayAchievement is playing, so that later achievement coroutines wait their
    /// turn instead of overlapping.
    /// </summary>
    internal bool achievAnimation;
    /// <summary>
    /// While this is false, catLoop keeps picking dances; catIdle sets it to true, which ends
    /// catLoop at its next check.
    /// </summary>
    internal bool catIdling;

    public GameObject eatVFX;
    public GameObject specialEatVFX;
    public GameObject fastPinkParticles;
    public GameObject fastGreenParticles;
    public GameObject lifeIndicator;
    public GameObject achievementEffect;
    public GameObject scoreText;
    public GameObject extraLife;
    public GameObject lastMoveWarning;
    public GameObject splashCanvas;
    public GameObject starTransition;

    internal GameObject catAnimation;
    internal GameObject titleSprite;
    internal GameObject flashlights;
    internal GameObject splashPanel;

    private Coroutine fireworksRoutine;
    private string[] danceMoves = new string[] { "armflail", "armflailmoonwalk", "armworm", "backanim",  "backanim2", "beatit", "bounce", "dougie", "gangnam", "locking", "moonwalk", "shuffle", "sideanim"};
    private string[] idleMoves = new string[] {"idle","idle2", "pointing"};
    /// <summary>
    /// Moves learned so far, a duplicate-free subset of danceMoves kept in the order learned, so
    /// the last entry is always the newest.
    /// </summary>
    private List<string> knownMoves;

    private void Awake()
    {
        Debug.Log("VFXM awake");
        // A second copy destroys its own GameObject and returns before DontDestroyOnLoad and the
        // splash instantiation, so only the surviving instance persists across scenes and creates
        // splashPanel.
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
            return;
        }
        
        DontDestroyOnLoad(gameObject);
        splashPanel = Instantiate(splashCanvas);
    }

    // Start is called before the first frame update
    void Start()
    {
        VFXincrementer = 0;
        catIdling = true;
        resetSpotlights();
        // No fireworks routine exists yet at this point, which is why disableLevelClearVFX checks
        // its handle for null.
        disableLevelClearVFX();
        achievAnimation = false;
        knownMoves = new List<string>();
        // The cat starts with two distinct moves, which keeps knownMoves non-empty for catLoop and
        // catDoLastMove.
        for(int i=0; i< 2; i++)
        {
            addCatMove();
        }
    }

    //Ciclo de spawn de fireworks durante Level Clear
    private IEnumerator playFireworks()
    {
        // Loops until disableLevelClearVFX stops it with StopCoroutine; every 2 scaled seconds it
        // replays the first two entries of GM.instance.fireworks.
        while (true)
        {
            yield return new WaitForSeconds(2f);
            for (int j = 0; j < 2; j++)
            {
                GM.instance.fireworks[j].GetComponent<ParticleSystem>().Play();
            }

        }
    }

    //Activacion VFX Level Clear
    public void enableLevelClearVFX()
    {
        for (int i = 0; i < fireshooters.Length; i++)
        {
            fireshooters[i].SetActive(true);
        }

        flashlights.SetActive(true);
        // The handle is kept so that disableLevelClearVFX can stop this endless loop.
        fireworksRoutine = StartCoroutine(playFireworks());

        
    }

    //Desactivar VFX level clear
    public void disableLevelClearVFX()
    {
        for (int i = 0; i < fireshooters.Length; i++)
        {
            fireshooters[i].SetActive(false);
        }

        flashlights.SetActive(false);
        if (fireworksRoutine != null)
        {
            StopCoroutine(fireworksRoutine);
        }
    }

    //Gato baile en medio en aciones
    public void moveCatAction()
    {
        // Both cat placements use the same height of -562 and hide titleSprite; action mode
        // centres the cat horizontally, while tutorial mode shifts it 315 units to the left.
        catAnimation.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -562f);
        titleSprite.SetActive(false);
    }

    //Gato baile esquina en tutorial
    public void moveCatTutorial()
    {
        catAnimation.GetComponent<RectTransform>().anchoredPosition = new Vector2(-315, -562f);
        titleSprite.SetActive(false);
    }

    //Control de spotlghts activadas
    public void accelerateSpotlights()
    {
        for (int i = 0; i < spotlights.Length; i++)
        {
            spotlights[i].GetComponent<SpotlightScript>().accelerateSpotlight();
        }
    }

    public void resetSpotlights()
    {

        // In tutorial mode the spotlights are left exactly as they are, neither reactivated nor
        // reset.
        if (GM.tutorial)
        {
            return;
        }

        // Every spotlight ends up active, including the Middle ones that enableSpotlights skips,
        // and each one has resetSpotlight called on it.
        for (int i = 0; i < spotlights.Length; i++)
        {
            //Activar las que estan desactivadas
            if (!spotlights[i].activeInHierarchy)
            {
                spotlights[i].SetActive(true);
            }
            //Reset velocidad
            spotlights[i].GetComponent<SpotlightScript>().resetSpotlight();
        }
    }

    public void disableSpotlights()
    {
        for (int i = 0; i < spotlights.Length; i++)
        {
            spotlights[i].SetActive(false);
        }
    }

    public void enableSpotlights()
    {
        for (int i = 0; i < spotlights.Length; i++)
        {
            // Spotlights whose name contains "Middle" are left in their current state, so after
            // disableSpotlights they stay off.
            if (!spotlights[i].name.Contains("Middle"))
            {
                spotlights[i].SetActive(true);
            }
        }
    }

    

    /// <summary>
    /// Spawns a pink and a green particle prefab as a mirrored pair at x -403 and 403 under the art
    /// panel, keeps them running until GM.instance.turnover becomes true, then lets them wind down.
    /// The waits use unscaled time, so a changed Time.timeScale does not stretch the 0.15 s delay
    /// or the 3 s tail.
    /// </summary>
    public IEnumerator increaseParticles()
    {
        GameObject pinkParticles = Instantiate(fastPinkParticles);
        GameObject greenParticles = Instantiate(fastGreenParticles);

        var pinkMain = pinkParticles.GetComponent<ParticleSystem>().main;
        var greenMain = greenParticles.GetComponent<ParticleSystem>().main;
        pinkParticles.transform.SetParent(GM.instance.artPanel.transform);
        greenParticles.transform.SetParent(GM.instance.artPanel.transform);


        // SetParent keeps world scale by default, so local scale is set back to one to keep the
        // prefab's own size inside the panel.
        pinkParticles.transform.localScale = new Vector3(1, 1, 1);
        greenParticles.transform.localScale = new Vector3(1, 1, 1);


        pinkParticles.GetComponent<RectTransform>().anchoredPosition = new Vector2(-403f, -553f);
        greenParticles.GetComponent<RectTransform>().anchoredPosition = new Vector2(403f, -553f);
        yield return new WaitForSecondsRealtime(.15f);

        while (!GM.instance.turnover)
        {
            yield return null;
        }

        // Turning looping off lets each system finish its current cycle without restarting, and
        // the 3 second wait gives the remaining particles time to die out before both objects are
        // destroyed.
        pinkMain.loop = false;
        greenMain.loop = false;

        yield return new WaitForSecondsRealtime(3f);

        Destroy(pinkParticles);
        Destroy(greenParticles);
    }

    public void catIdle()
    {
        catIdling = true;
        // Range with int bounds excludes the upper bound, so rand is 0, 1 or 2, which indexes one
        // of the three idle moves.
        int rand = UnityEngine.Random.Range(0, 3);
        catDance(idleMoves[rand]);
    }

    public void addCatMove()
    {
        // Once all 13 moves are known, nothing more is added, which also keeps the retry loop
        // below from spinning forever.
        if(knownMoves.Count == danceMoves.Length)
        {
            return;
        }
        int rand = UnityEngine.Random.Range(0, danceMoves.Length);
        // Redraws until it hits a move that is not yet known; at least one remains, so the loop
        // ends.
        while (knownMoves.Contains(danceMoves[rand]))
        {
            rand = UnityEngine.Random.Range(0, danceMoves.Length);
        }
        knownMoves.Add(danceMoves[rand]);
    }

    /// <summary>
    /// The caller must set catIdling to false before starting this, or the loop exits at once.
    /// Every 3.5 scaled seconds it switches to a random known move, which may be the same one
    /// again.
    /// </summary>
    public IEnumerator catLoop()
    {
        while (!catIdling)
        {
            int rand = UnityEngine.Random.Range(0, knownMoves.Count);
            catDance(knownMoves[rand]);
            yield return new WaitForSeconds(3.5f);
        }
    }

    public void catDoLastMove()
    {
        // While moves remain to be learned, the last entry is the newest one from addCatMove, so
        // that move is shown; once all moves are known, a random one is played instead.
        if (knownMoves.Count < danceMoves.Length)
        {
            catDance(knownMoves[knownMoves.Count - 1]);
        }
        else
        {
            int rand = UnityEngine.Random.Range(0, knownMoves.Count);
            catDance(knownMoves[rand]);
        }
    }

    public void catDance(string state)
    {
        // Replaces whatever is playing on track 0 and loops the new animation until another call
        // changes it; state must name an animation in the skeleton.
        catAnimation.GetComponent<SkeletonAnimation>().AnimationState.SetAnimation(0, state, true);
    }

    public IEnumerator playEatVFX(GameObject VFX, Transform parent, Transform pos, Color color)
    {
        // Spawns a copy of VFX under parent at pos's world position, plays it, and destroys it
        // after the particle start lifetime (read as a constant) in unscaled seconds.
        GameObject eatenVFX = Instantiate(VFX, parent);
        var main = eatenVFX.GetComponent<ParticleSystem>().main;
        eatenVFX.transform.position = pos.position;
        eatenVFX.GetComponent<ParticleSystem>().Play();
        yield return new WaitForSecondsRealtime(main.startLifetime.constant);
        Destroy(eatenVFX);
    }

    /// <summary>
    /// Performs one frame of a pulse: call it every frame and pass the returned value back as
    /// growing; the value flips when the scale passes a bound. Shrinking ends below size times
    /// initialScale and returns true, while growing ends above initialScale and returns false. size
    /// is a fraction below 1; only x is checked, and only x and y are changed.
    /// </summary>
    public bool pulseSize(GameObject target, float initialScale, float speed,  float size, bool growing)
    {
        if (!growing)
        {
            if (target.transform.localScale.x < size * initialScale)
            {
                return true;
            }

            // Speed follows a sine over the shrink range. x maps the shrunk fraction 0..(1-size)
            // onto 0..π, so motion is slowest at both ends, and the 0.2 added to the sine keeps it
            // from stalling. Example: initialScale 1, size 0.8 and current scale 0.9 give fraction
            // 0.1 and x = π/2, so the rate is speed × 1.2 per second.
            float differenceScale = (initialScale - target.transform.localScale.x) / initialScale;
            float x = differenceScale / (1-size) * Mathf.PI;
            if (x > Mathf.PI)
            {
                x = Mathf.PI;
            }
            else if (x < 0)
            {
                x = 0;
            }

            target.transform.localScale -= new Vector3(speed * (Mathf.Sin(x) + .2f), speed * (Mathf.Sin(x) + .2f), 0f) * Time.deltaTime;
            return false;
        }
        else
        {
            if (target.transform.localScale.x > initialScale)
            {
                return false;
            }

            // The same easing applies on the way back up, but at four times the speed, so the
            // growing half of the pulse is quicker.
            float differenceScale = (initialScale -target.transform.localScale.x) / initialScale;
            float x = differenceScale / (1-size) * Mathf.PI;
            if (x > Mathf.PI)
            {
                x = Mathf.PI;
            }
            else if (x < 0)
            {
                x = 0;
            }

            target.transform.localScale += new Vector3(speed *4f * (Mathf.Sin(x) + .2f), speed * 4f * (Mathf.Sin(x) + .2f), 0f) * Time.deltaTime;
            return true;
        }

    }

    public IEnumerator displayAchievement(int achievement, int score)
    {
        string message;
        string name;
        // Queues behind any achievement still showing. The check and the set happen in the same
        // frame with no yield between them, so only one waiting coroutine can claim the flag.
        while (achievAnimation)
        {
            yield return null;
        }
        achievAnimation = true;

        // Ids 1 to 15 map to a caption and a name for the text object; any other id shows "No
        // message".
        switch (achievement)
        {
            case 1:
                message = "Moon Walk!";
                name = "ColumnAchiev";
                break;
            case 2:
                message = "Slide Bonus!";
                name = "RowAchiev";
                break;
            case 3:
                message = "Dance Diva!";
                name = "HalfBallsAchiev";
                break;
            case 4:
                message = "Purrrfect!";
                name = "OneMove";
                break;
            case 5:
                message = "Double Reaction!";
                name = "DoubleReaction";
                break;
            case 6:
                message = "Triple Reaction!";
                name = "TripleReaction";
                break;
            case 7:
                message = "Three Style!";
                name = "3by3square";
                break;
            case 8:
                message = "Four Step!";
                name = "4by4square";
                break;
            case 9:
                message = "Five x Five!";
                name = "5by5square";
                break;
            case 10:
                message = "Super Six!";
                name = "6by6square";
                break;
            case 11:
                message = "Kriss Kross!";
                name = "ConnectAllSides";
                break;
            case 12:
                message = "Double empty!";
                name = "DoubleEmpty";
                break;
            case 13:
                message = "Triple empty!";
                name = "TripleEmpty";
                break;
            case 14:
                message = "Quad empty!";
                name = "QuadEmpty";
                break;
            case 15:
                message = "Quad reaction!";
                name = "QuadReaction";
                break;
            default:
                message = "No message";
                name = "InvalidAchievement";
                break;
        }
        // The bonus is score scaled by 10% per level above the first: a score of 100 at level 3
        // gives 100 × 1.2 = 120.
        message = message + "\n+" + (score * (1+ .1f * (GM.instance.level-1))).ToString() +" points!";
        GameObject achievementEffectInstance = Instantiate(achievementEffect);
        SoundManager.instance.playBonus();

        // The prefab's child order matters: child 0 is the text, child 1 holds the particles, and
        // children 1 to 3 are transitioned out at the end.
        GameObject textobj = achievementEffectInstance.transform.GetChild(0).gameObject;
        GameObject particles = achievementEffectInstance.transform.GetChild(1).gameObject;
        var particleColors = particles.GetComponent<ParticleSystem>().colorOverLifetime;

        achievementEffectInstance.GetComponent<Canvas>().worldCamera = GM.instance.mainCamera.GetComponent<Camera>();
        textobj.name = name;
        textobj.GetComponent<TextMeshPro>().text = message;
        Color helper = Color.white;
        float alpha = 0;
        // Fades the text in over 20 steps of 0.05 alpha, each waiting at least 0.01 unscaled
        // seconds, then holds it for 0.4 s.
        for(int i=0; i< 20; i++)
        {
            helper.a = alpha;
            alpha += .05f;
            textobj.GetComponent<TextMeshPro>().color = helper;
            yield return new WaitForSecondsRealtime(.01f);
        }

        yield return new WaitForSecondsRealtime(.4f);

        TransitionHelper.TransitionOut(achievementEffectInstance.transform.GetChild(1).gameObject);
        TransitionHelper.TransitionOut(achievementEffectInstance.transform.GetChild(2).gameObject);
        TransitionHelper.TransitionOut(achievementEffectInstance.transform.GetChild(3).gameObject);
        for (int i = 0; i < 20; i++)
        {
            alpha -= .05f;
            helper.a = alpha;
            // Setting the colour-over-lifetime gradient to clear hides particles that are still
            // alive, while the text fades back down to zero alpha.
            particleColors.enabled = true;
            particleColors.color = Color.clear;
            textobj.GetComponent<TextMeshPro>().color = helper;
            yield return new WaitForSecondsRealtime(.01f);
        }

        // Cleared before the destroy so that the next queued achievement can start.
        achievAnimation = false;

        Destroy(achievementEffectInstance); 
    }

    public void displayLastMoveWarning()
    {
        Instantiate(lastMoveWarning, GM.instance.artPanel.transform);
    }

    public IEnumerator displayScore(GameObject target)
    {
        GameObject scoreTextClone = Instantiate(scoreText);
        scoreTextClone.tag = "point100";
        scoreTextClone.GetComponent<RectTransform>().position = target.transform.position;
        GameObject textObj = scoreTextClone.transform.GetChild(0).gameObject;

        // Each cleared ball that is neither special nor empty is worth 10 points, each special one
        // 50, and empty ones nothing, all scaled by the level factor. Example: 5 cleared with 1
        // special and 1 empty at level 2 gives (3×10 + 50) × 1.1 = 88.
        string text =
            (((target.GetComponent<Ball>().clearedBalls - target.GetComponent<Ball>().clearedSpecBalls - target.GetComponent<Ball>().clearedEmptyBalls) * 10 +
            target.GetComponent<Ball>().clearedSpecBalls * 50) * (1+ .1f * (GM.instance.level-1))).ToString();

        textObj.GetComponent<TextMeshPro>().text = text;

        TransitionHelper.TransitionOut(textObj);

        yield return new WaitForSeconds(.1f);

        // The text object may already be gone after the 0.1 s wait, in which case the fade is
        // skipped.
        if (textObj != null)
        {
            // The clone is destroyed only once the fade has ended.
            yield return StartCoroutine(fadeTextOut(textObj,.1f));
        }

        Destroy(scoreTextClone);
    }

    /// <summary>
    /// Lowers alpha by 0.1 ten times from its current value, spreading duration across the ten
    /// waits; starting from full alpha it ends at zero.
    /// </summary>
    public IEnumerator fadeScoreOut(GameObject target, float duration)
    {
        TextMeshPro targetText = target.GetComponent<TextMeshPro>();
        Color helper = targetText.color;
        for(int i=0; i< 10; i++)
        {
            helper.a -= .1f;
            targetText.color = helper;
            yield return new WaitForSeconds(duration / 10);
        }

        
    }

    /// <summary>
    /// Thirty steps of 1/30 take a fully opaque text to zero alpha over roughly duration scaled
    /// seconds.
    /// </summary>
    public IEnumerator fadeTextOut(GameObject target, float duration)
    {
        TextMeshPro targetText = target.GetComponent<TextMeshPro>();
        Color helper = targetText.color;
        for (int i = 0; i < 30; i++)
        {
            helper.a -= 1f /30f;
            targetText.color = helper;
            yield return new WaitForSeconds(duration / 30);
        }


    }

    /// <summary>
    /// Forces alpha to zero first, then raises it by 0.1 ten times, so the text ends opaque
    /// whatever alpha it started with.
    /// </summary>
    public IEnumerator fadeTextIn(GameObject target, float duration)
    {
        TextMeshPro targetText = target.GetComponent<TextMeshPro>();
        Color helper = targetText.color;
        helper.a = 0;
        targetText.color = helper;
        for (int i = 0; i < 10; i++)
        {
            helper.a += .1f;
            targetText.color = helper;
            yield return new WaitForSeconds(duration / 10);
        }


    }


    /// <summary>
    /// Blinks a UI Text for 60 steps of at least 0.01 s each: alpha drops by 0.05 until it is below
    /// 0.2, then rises until it is above 1, and so on. Starting from 1, it takes 17 steps to reach
    /// 0.15 and turn around. Alpha is forced to 1 at the end so the text never stays dimmed.
    /// </summary>
    public IEnumerator flashText(Text target)
    {
        Color color = target.color;
        bool fading = true;
        for(int i=0; i< 60; i++)
        {
            if (fading)
            {
                color.a -= .05f;
                if (color.a < .2f)
                {
                    fading = false;
                }
            }
            else
            {
                color.a += .05f;
                if (color.a > 1f)
                {
                    fading = true;
                }
            }
            target.color = color;
            yield return new WaitForSeconds(.01f);
        }
        color.a = 1;
        target.color = color;
    }

    public IEnumerator displayExtraLife(GameObject target)
    {
        
        GameObject extraLifeClone = Instantiate(extraLife);
        // The text must start white because flashExtraLife toggles by comparing against exact
        // white. The 0.8 s wait below outlasts the 0.7 s of flashing before the clone is
        // destroyed.
        extraLifeClone.GetComponentInChildren<TextMeshPro>().color = Color.white;
        extraLifeClone.tag = "point100";
        extraLifeClone.GetComponent<RectTransform>().position = target.GetComponent<Transform>().position;
        TransitionHelper.TransitionOut(extraLifeClone);

        // The flash coroutine runs on this manager rather than on the clone.
        StartCoroutine(flashExtraLife(extraLifeClone.transform.GetChild(0).gameObject, .7f));

        yield return new WaitForSeconds(.8f);

        Destroy(extraLifeClone);
    }

    /// <summary>
    /// Image alpha drops by 0.05 twenty times, reaching zero from full opacity over about duration
    /// seconds.
    /// </summary>
    public IEnumerator fadeOutButton(GameObject target, float duration)
    {
        Image targetImage = target.GetComponent<Image>();
        Color helper = targetImage.color;
        for (int i = 0; i < 20; i++)
        {
            helper.a -= .05f;
            targetImage.color = helper;
            yield return new WaitForSeconds(duration / 20);
        }


    }

    IEnumerator flashExtraLife(GameObject target, float duration)
    {
        var text = target.GetComponent<TextMeshPro>();
        // Four toggles spaced duration/4 apart: starting from white it goes red, white, red,
        // white, so it ends where it started. Any starting colour other than exact white turns
        // white first.
        for(int i=0; i< 4; i++)
        {
            yield return new WaitForSeconds(duration / 4);

            if (text.color == Color.white)
            {
                text.color = Color.red;
            }else{
        
                text.color = Color.white;
            }
        }
        
    }

    /// <summary>
    /// Sweeps a flash across a 49-cell grid indexed row by row, seven cells per row, starting at
    /// index 6, the last cell of the first row. Each step moves the wave one cell left along each
    /// row and, from the last column, one row down (+7). Every cell is therefore reached by exactly
    /// one path and flashed once, and 13 steps reach the farthest cell, index 42. Steps are 0.07
    /// scaled seconds apart.
    /// </summary>
    public IEnumerator ballFlashWave()
    {
        int maxIndex = 48, minIndex = 0;

        int startIndex = 6;
        List<int> currentIndexs = new List<int>();
        List<Vector3> currentFlashing = new List<Vector3>();
        List<int> nextIndexs = new List<int>();
        List<Vector3> nextFlashing = new List<Vector3>();
        currentIndexs.Add(startIndex);
        Vector3 startPosition = LevelManager.instance.gridPositions[currentIndexs[0]];
        currentFlashing.Add(startPosition);
        

        // Trace of the wave front: step 0 is {6}, step 1 is {5, 13}, step 2 is {4, 12, 20}.
        for(int i=0; i< 13; i++)
        {
            for(int j=0; j < currentIndexs.Count; j++)
            {
                //if flashable did not reach extremes and are not empty, flash
                if (currentIndexs[j] > minIndex && currentIndexs[j] % 7 != 0)
                {
                    nextFlashing.Add(LevelManager.instance.gridPositions[currentIndexs[j] - 1]);
                    nextIndexs.Add(currentIndexs[j] - 1);
                }
                if(currentIndexs[j] % 7 == 6 && currentIndexs[j] < maxIndex)
                {
                    nextFlashing.Add(LevelManager.instance.gridPositions[currentIndexs[j] + 7]);
                    nextIndexs.Add(currentIndexs[j] + 7);
                }

                LevelManager.instance.getAllBalls();

                // Balls are matched by exact equality between their world position and the grid
                // position. If no plain ball sits there (none at all, or one whose name marks it
                // Special or Empty), GM.instance.movingBallFinal is flashed instead, and any
                // exception from that attempt is ignored.
                GameObject findObject = LevelManager.instance.instantiatedBalls.FirstOrDefault(val => val.transform.position == currentFlashing[j]);

                if (findObject != null && !findObject.name.Contains("Special") && !findObject.name.Contains("Empty"))
                {
                    StartCoroutine(findObject.GetComponent<Ball>().getBallColor());

                }
                else
                {
                    try
                    {
                        StartCoroutine(GM.instance.movingBallFinal.GetComponent<Ball>().getBallColor());
                    }
                    catch { }

                }
            }
            
            // Copies are taken before clearing, since assigning the next lists directly would make
            // the following Clear empty the current wave too.
            currentIndexs = nextIndexs.GetRange(0, nextIndexs.Count);
            currentFlashing = nextFlashing.GetRange(0, nextFlashing.Count);
            nextIndexs.Clear();
            nextFlashing.Clear();
            yield return new WaitForSeconds(.07f);

        }
    }

    /// <summary>
    /// Shows the star transition prefab for 1.5 scaled seconds, then destroys it.
    /// </summary>
    public IEnumerator screenTransition()
    {
        GameObject stars = Instantiate(starTransition);
        yield return new WaitForSeconds(1.5f);
        Destroy(stars);
    }

}

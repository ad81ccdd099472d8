/*
 * Builds the scene through Engine.Load, whose callback creates every object before any Awake runs.
 * The main camera carries a Loader whose fields receive the manager prefabs. The board,
 * spotlights, particle emitters and UI panels are given the exact names and tags that GM and the
 * other managers look up. make, text, toggle and button create objects and wire listeners; ball
 * and boardBall build the ball prefabs that LevelManager and the tutorial use.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Spine.Unity;

/// <summary>
/// What the engine would load, made in code: the objects that the scripts look up or instantiate,
/// with blank placeholder art. Nothing awakes before the whole scene is built.
/// </summary>
public static class Scene
{
    public static void load()
    {
        // A 1080 × 1920 portrait screen, in full screen.
        Screen.SetResolution(1080, 1920, true);
        Engine.Load(build);
    }

    static void build()
    {
        // The camera sits at z -2, in front of everything placed at z 0.
        GameObject camera = make("Main Camera", null, 0, 0, typeof(Camera), typeof(Loader));
        camera.tag = "MainCamera";
        camera.transform.position = new Vector3(0, 0, -2);
        Loader loader = camera.GetComponent<Loader>();
        loader.gameManager = Engine.Prefab("gameManager", typeof(GM));
        loader.soundManager = soundManager();
        // One Empty ball prefab is shared by LevelManager and TutorialManager.
        GameObject emptyBall = ball("Ball_Empty", 1, typeof(EmptyBall));
        loader.levelManager = levelManager(emptyBall);
        loader.menuManager = Engine.Prefab("menuManager", typeof(TutorialManager));
        loader.menuManager.GetComponent<TutorialManager>().howToPlayCanvas = howToPlayCanvas();
        loader.menuManager.GetComponent<TutorialManager>().emptyBall = emptyBall;
        loader.vfxManager = vfxManager();

        // Pixel heights: the board gets the space between the spacer and the bottom.
        make("ArtCanvasTop", null, 0, 1700, typeof(RectTransform));
        make("ArtCanvasSpacer", null, 0, 1300, typeof(RectTransform));
        make("ArtCanvasBottom", null, 0, 300, typeof(RectTransform));

        // The spotlights stand between the board's lower border and the Board collider they shine on.
        GameObject board = make("Board", null, 0, -4.85f, typeof(BoxCollider2D));
        board.tag = "Board";
        // A thin collider 5.6 units wide and 0.1 units tall.
        board.GetComponent<BoxCollider2D>().size = new Vector2(5.6f, .1f);
        string[] spotlights = { "Spotlight_Left", "Spotlight_Middle", "Spotlight_Right" };
        for (int i = 0; i < spotlights.Length; i++)
        {
            // x = i × 1.5 - 1.5 places the three spotlights at -1.5, 0 and 1.5.
            GameObject spotlight = make(spotlights[i], null, i * 1.5f - 1.5f, -4.75f, typeof(SpotlightScript));
            spotlight.tag = "Spotlight";
            SpotlightScript script = spotlight.GetComponent<SpotlightScript>();
            script.originalHueSpeed = .5f;
            script.originalMoveSpeed = .5f;
            script.leftRotation = .05f;
            script.rightRotation = .3f;
            // Only the middle spotlight, i = 1, reverses its colour.
            script.colorReverse = i % 2 == 1;
            make("spotlight_circle", spotlight, 0, 0, typeof(SpriteRenderer));
            make("spotlight_cone", spotlight, 0, 0, typeof(SpriteRenderer));
            make("nearMarker", spotlight, 0, -.05f);
            make("farMarker", spotlight, 0, -.3f);
        }
        // These tags are what GM.Start searches for.
        make("Fireshooter_Left", null, -2, -4, typeof(ParticleSystem)).tag = "Fireshooter";
        make("Fireshooter_Right", null, 2, -4, typeof(ParticleSystem)).tag = "Fireshooter";
        make("Fireworks_Left", null, -2, 3, typeof(ParticleSystem)).tag = "Firework";
        make("Fireworks_Right", null, 2, 3, typeof(ParticleSystem)).tag = "Firework";
        make("Flashlights", null, 0, 0);
        make("Cat", null, 0, 0, typeof(RectTransform), typeof(SkeletonAnimation));
        make("Title", null, 0, 3, typeof(SpriteRenderer));
        make("GoogleAnalytics", null, 0, 0, typeof(GoogleAnalyticsV3));

        // The ArtPanel children carry the names that GM.Start looks up with transform.Find, which
        // also finds inactive children.
        GameObject artPanel = make("ArtPanel", null, 0, 0, typeof(RectTransform));
        toggle("LevelSoundToggle", artPanel, () => SoundManager.instance.levelSoundToggle());
        GameObject clearPanel = make("ClearPanel", artPanel, 0, 0, typeof(RectTransform));
        text("ClearScoreTitle", clearPanel, "SCORE");
        text("ClearScoreTotal", clearPanel, "");
        text("ClearLevelText", clearPanel, "");
        text("ClearExtraLives", clearPanel, "");
        toggle("LevelClearSoundToggle", clearPanel, () => SoundManager.instance.clearSoundToggle());
        button("NextLevelButton", clearPanel, () => GM.instance.nextLevel());
        // Hidden until levelCleared shows it.
        clearPanel.SetActive(false);
        GameObject gameOverPanel = make("GameOverPanel", artPanel, 0, 0, typeof(RectTransform));
        for (int i = 0; i < 10; i++)
        {
            // Places are labelled "1." to "10."; the score texts start empty.
            make("Place" + i, gameOverPanel, 0, 0, typeof(RectTransform), typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>().text = (i + 1) + ".";
            make("Score" + i, gameOverPanel, 0, 0, typeof(RectTransform), typeof(TextMeshProUGUI));
        }
        button("RestartButton", gameOverPanel, () => GM.instance.restart());
        gameOverPanel.SetActive(false);
    }

    static GameObject soundManager()
    {
        // Builds the SoundManager prefab with one child AudioSource for each sound field.
        GameObject prefab = Engine.Prefab("soundManager", typeof(SoundManager));
        SoundManager manager = prefab.GetComponent<SoundManager>();
        // The nine sources, each on a child of its name playing a clip of that name, as the inspector would set them.
        foreach (string source in new[] { "sfxSource", "initialBackgroundMusic", "groovyBackgroundMusic", "extraLife", "normalBall", "emptyBall", "button", "specialBall", "bonusSfx" })
        {
            AudioSource audio = make(source, prefab, 0, 0, typeof(AudioSource)).GetComponent<AudioSource>();
            audio.clip = new AudioClip(source);
            // The field is found by name through reflection, so each listed name must be a public
            // SoundManager field, or this line throws.
            typeof(SoundManager).GetField(source).SetValue(manager, audio);
        }
        manager.specialBallDenySound = new AudioClip("specialBallDeny");
        manager.emptyBallDenySound = new AudioClip("emptyBallDeny");
        manager.gameOverSound = new AudioClip("gameOver");
        manager.levelClearSound = new AudioClip("levelClear");
        return prefab;
    }

    static GameObject levelManager(GameObject emptyBall)
    {
        GameObject prefab = Engine.Prefab("levelManager", typeof(LevelManager));
        LevelManager manager = prefab.GetComponent<LevelManager>();
        // A 7 × 7 board with a gap of 0.05 between balls.
        manager.columns = 7;
        manager.rows = 7;
        manager.ballGap = .05f;
        manager.balls = new[] { boardBall("Ball_Normal", 1, "") };
        manager.emptyBalls = new[] { emptyBall };
        // Coins are drawn 1.65 times larger, so their colliders are that much smaller.
        manager.specialBalls = new[] { boardBall("Ball_Special", 1 / 1.65f, "special") };
        return prefab;
    }

    /// <summary>
    /// Makes a board ball prefab with speed 5, extraLifeBalls set to 10 and its direction sprites
    /// for both normal and special looks.
    /// </summary>
    static GameObject boardBall(string name, float size, string sprites)
    {
        GameObject prefab = ball(name, size, typeof(Ball));
        Ball script = prefab.GetComponent<Ball>();
        script.moveSpeed = 5;
        script.extraLifeBalls = 10;
        script.spriteUp = new Sprite("ball_up");
        script.spriteDown = new Sprite("ball_down");
        script.spriteLeft = new Sprite("ball_left");
        script.spriteRight = new Sprite("ball_right");
        script.specialUp = new Sprite("special_up");
        script.specialDown = new Sprite("special_down");
        script.specialLeft = new Sprite("special_left");
        script.specialRight = new Sprite("special_right");
        return prefab;
    }

    /// <summary>
    /// A ball with a collider to tap and a smaller trigger, at one unit a cell; child 0 is its shadow.
    /// </summary>
    static GameObject ball(string name, float size, Type script)
    {
        GameObject prefab = Engine.Prefab(name, typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(CircleCollider2D), script);
        prefab.tag = "Ball";
        prefab.GetComponent<SpriteRenderer>().sprite = new Sprite(name);
        // The box collider, 0.9 units across at size 1, is what taps hit; the circle, with radius
        // 0.3, is a trigger only.
        prefab.GetComponent<BoxCollider2D>().size = new Vector2(.9f * size, .9f * size);
        prefab.GetComponent<CircleCollider2D>().radius = .3f * size;
        prefab.GetComponent<CircleCollider2D>().isTrigger = true;
        // Made first, so the shadow is always child 0 and any later child, such as Glow, comes
        // after it.
        make("Shadow", prefab, 0, 0, typeof(SpriteRenderer));
        return prefab;
    }

    /// <summary>
    /// The tutorial: the blue ball clears the blue coin in one move and the green ball the green coin
    /// in another; the red balls leave the board without touching a coin.
    /// </summary>
    static GameObject howToPlayCanvas()
    {
        GameObject canvas = Engine.Prefab("HowToPlayCanvas", typeof(Canvas));
        toggle("FTUE_SoundToggle", canvas, () => SoundManager.instance.ftueSoundToggle());
        GameObject holder = make("FTUE_BallHolder", canvas, 0, 0);
        // The three arrays run in parallel: ball i stands at (xs[i], ys[i]). For example,
        // Ball_blue_initial stands at (-2, 1).
        string[] balls = { "Ball_green_initial", "Ball_blue_initial", "Ball_Empty", "Ball_blue_Special_right", "Ball_Empty", "Ball_red_up",
            "Ball_red_left", "Ball_green_Special_left", "Ball_red_right", "Ball_red_down", "Ball_red_down" };
        float[] xs = { -1, -2, -1, 0, 1, 2, -2, -1, 2, -2, 0 };
        float[] ys = { 2, 1, 1, 1, 1, 1, 0, -1, -1, -2, -2 };
        for (int i = 0; i < balls.Length; i++)
        {
            // Names containing "Empty" get EmptyBall; every other name gets TutorialBall.
            GameObject tutorialBall = ball(balls[i], 1, balls[i].Contains("Empty") ? typeof(EmptyBall) : typeof(TutorialBall));
            tutorialBall.transform.SetParent(holder.transform);
            tutorialBall.transform.position = new Vector3(xs[i], ys[i], 0);
            // Only the two initial balls get a Glow, as child 1, starting hidden.
            if (balls[i].Contains("initial"))
            {
                make("Glow", tutorialBall, 0, 0, typeof(SpriteRenderer)).SetActive(false);
            }
            // Null for empty balls, which get no sprites.
            TutorialBall script = tutorialBall.GetComponent<TutorialBall>();
            if (script != null)
            {
                script.spriteUp = new Sprite("ball_up");
                script.spriteDown = new Sprite("ball_down");
                script.spriteLeft = new Sprite("ball_left");
                script.spriteRight = new Sprite("ball_right");
            }
        }
        // Sides 0 and 1 are vertical 1 × 7 triggers at x -3 and 3; sides 2 and 3 are horizontal 7
        // × 1 triggers at y -3 and 3. For example, side 2 sits at (0, -3). Together they frame the
        // -2 to 2 area that the balls fill, tagged Level.
        for (int side = 0; side < 4; side++)
        {
            bool vertical = side < 2;
            float place = side % 2 == 0 ? -3 : 3;
            GameObject border = make("FTUE_Border" + side, holder, vertical ? place : 0, vertical ? 0 : place, typeof(BoxCollider2D));
            border.tag = "Level";
            border.GetComponent<BoxCollider2D>().size = vertical ? new Vector2(1, 7) : new Vector2(7, 1);
            border.GetComponent<BoxCollider2D>().isTrigger = true;
        }
        make("IntroObjects", canvas, 0, 0);
        GameObject bubble = make("SpeechBubble", canvas, 0, 0);
        text("InitialText", bubble, "Tap the glowing ball: it clears the balls in its way and takes their arrows. Clear both coins!");
        // Hidden until the tutorial runs out of moves.
        text("OutOfLivesText", bubble, "Out of moves! Let's try again.").SetActive(false);
        text("FTUE_LivesText", canvas, "");
        return canvas;
    }

    /// <summary>
    /// Builds the VFXManager prefab and its effect prefabs: particle bursts, the achievement
    /// banner, the score and extra-move pop-ups, the last-move warning, the splash and the star
    /// transition.
    /// </summary>
    static GameObject vfxManager()
    {
        GameObject prefab = Engine.Prefab("vfxManager", typeof(VFXManager));
        VFXManager manager = prefab.GetComponent<VFXManager>();
        manager.eatVFX = particles("EatVFX");
        manager.specialEatVFX = particles("SpecialEatVFX");
        manager.fastPinkParticles = particles("FastPinkParticles");
        manager.fastGreenParticles = particles("FastGreenParticles");

        manager.achievementEffect = Engine.Prefab("AchievementEffect", typeof(Canvas));
        make("AchievementText", manager.achievementEffect, 0, 0, typeof(TextMeshPro));
        make("AchievementParticles", manager.achievementEffect, 0, 0, typeof(ParticleSystem));
        make("StarLeft", manager.achievementEffect, 0, 0);
        make("StarRight", manager.achievementEffect, 0, 0);

        manager.scoreText = Engine.Prefab("ScoreText", typeof(RectTransform));
        make("Points", manager.scoreText, 0, 0, typeof(TextMeshPro));
        manager.extraLife = Engine.Prefab("ExtraLife", typeof(RectTransform));
        make("ExtraLifeText", manager.extraLife, 0, 0, typeof(TextMeshPro)).GetComponent<TextMeshPro>().text = "+1 MOVE";
        manager.lastMoveWarning = Engine.Prefab("LastMoveWarning", typeof(TextMeshPro), typeof(FinalMoveWarning));
        manager.lastMoveWarning.GetComponent<TextMeshPro>().text = "LAST MOVE!";
        manager.splashCanvas = Engine.Prefab("SplashCanvas", typeof(Canvas));
        manager.starTransition = Engine.Prefab("StarTransition");
        return prefab;
    }

    static GameObject particles(string name)
    {
        GameObject prefab = Engine.Prefab(name, typeof(RectTransform), typeof(ParticleSystem));
        ParticleSystem.MainModule main = prefab.GetComponent<ParticleSystem>().main;
        // Each particle prefab gets a start lifetime of 0.5 s.
        main.startLifetime = .5f;
        return prefab;
    }

    /// <summary>
    /// x and y are offsets from the parent's world position. The position is set before parenting,
    /// and SetParent keeps the world position, so a child at (0, -0.05) of a spotlight at (-1.5,
    /// -4.75) ends at (-1.5, -4.8).
    /// </summary>
    static GameObject make(string name, GameObject parent, float x, float y, params Type[] components)
    {
        var created = new GameObject(name, components);
        created.transform.position = new Vector3(x, y, 0) + (parent == null ? new Vector3(0, 0, 0) : parent.transform.position);
        if (parent != null)
        {
            created.transform.SetParent(parent.transform);
        }
        return created;
    }

    static GameObject text(string name, GameObject parent, string value)
    {
        GameObject created = make(name, parent, 0, 0, typeof(RectTransform), typeof(Text));
        created.GetComponent<Text>().text = value;
        return created;
    }

    static void toggle(string name, GameObject parent, Action changed)
    {
        // The listener ignores the new value and only runs the given action.
        make(name, parent, 0, 0, typeof(RectTransform), typeof(Toggle)).GetComponent<Toggle>().onValueChanged.AddListener(isOn => changed());
    }

    static void button(string name, GameObject parent, Action clicked)
    {
        // Every button plays the button sound before its own action.
        make(name, parent, 0, 0, typeof(RectTransform), typeof(Button)).GetComponent<Button>().onClick.AddListener(() => { SoundManager.instance.playButton(); clicked(); });
    }
}

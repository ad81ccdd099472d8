/*
 * Central audio singleton that other scripts reach through the static instance, and that persists
 * across scene loads. Start applies the saved mute flag to all nine sources and sets the starting
 * music volumes. Three toggle handlers copy a UI toggle's state onto every source and save it as
 * the setting. The normal, empty and special ball sounds share one pitch that rises with each play
 * until resetBallPitches. The deny and transition clips all go through sfxSource, so starting one
 * replaces whichever clip was playing.
 */
using System.Collections;
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    public AudioSource sfxSource, initialBackgroundMusic, groovyBackgroundMusic, extraLife, normalBall, emptyBall, button, specialBall, bonusSfx;

    public AudioClip specialBallDenySound, emptyBallDenySound, gameOverSound, levelClearSound;

    /// <summary>
    /// Set by the first Awake to run; later copies destroy their own GameObject so calls through
    /// instance reach one object.
    /// </summary>
    public static SoundManager instance = null;

    /// <summary>
    /// Shared pitch for the three ball-eat sources, so consecutive eats in one run climb together.
    /// </summary>
    private float eatPitch;
    public enum Transitions
    {
        GameOver,
        LevelClear,
    }
    void Awake()
    {
        Debug.Log("SoundM awake");
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }
        // first time setup
        DontDestroyOnLoad(gameObject);
    }
    /// <summary>
    /// Groovy music starts silent and the initial track at 0.4, so both can play at once and only
    /// one is heard until the groovy fade changes that.
    /// </summary>
    private void Start()
    {
        // sound settings from save file
        applySoundSettings();
        // sound volume setup
        groovyBackgroundMusic.volume = 0;
        initialBackgroundMusic.volume = 0.4f;
        eatPitch = 1f;
    }
    /// <summary>
    /// Called only from Start, so the mute state comes from the saved settings once per object
    /// lifetime; later changes come through the toggle handlers.
    /// </summary>
    private void applySoundSettings()
    {
        initialBackgroundMusic.mute = FileHandler.settings.soundMute;
        groovyBackgroundMusic.mute = FileHandler.settings.soundMute;
        sfxSource.mute = FileHandler.settings.soundMute;
        extraLife.mute = FileHandler.settings.soundMute;
        normalBall.mute = FileHandler.settings.soundMute;
        emptyBall.mute = FileHandler.settings.soundMute;
        button.mute = FileHandler.settings.soundMute;
        bonusSfx.mute = FileHandler.settings.soundMute;
        specialBall.mute = FileHandler.settings.soundMute;
    }
    // Level Clear Menu Sound options dealing with toggle states.
    public void clearSoundToggle()
    {
        // Toggle on means sound on, so mute is the inverse; the same value is then saved, keeping
        // the runtime state and the file in step.
        instance.initialBackgroundMusic.mute = !GM.instance.levelClearSoundToggle.isOn;
        instance.groovyBackgroundMusic.mute = !GM.instance.levelClearSoundToggle.isOn;
        instance.sfxSource.mute = !GM.instance.levelClearSoundToggle.isOn;
        instance.extraLife.mute = !GM.instance.levelClearSoundToggle.isOn;
        instance.normalBall.mute = !GM.instance.levelClearSoundToggle.isOn;
        instance.emptyBall.mute = !GM.instance.levelClearSoundToggle.isOn;
        instance.button.mute = !GM.instance.levelClearSoundToggle.isOn;
        instance.bonusSfx.mute = !GM.instance.levelClearSoundToggle.isOn;
        instance.specialBall.mute = !GM.instance.levelClearSoundToggle.isOn;
        FileHandler.settings.soundMute = !GM.instance.levelClearSoundToggle.isOn;
        FileHandler.writeSettings();
    }
    // Level Menu Sound options dealing with toggle states.
    public void levelSoundToggle()
    {
        // Same pattern as clearSoundToggle but reads the level menu toggle; each source and the
        // saved flag get the inverted isOn.
        instance.initialBackgroundMusic.mute = !GM.instance.levelSoundToggle.isOn;
        instance.groovyBackgroundMusic.mute = !GM.instance.levelSoundToggle.isOn;
        instance.sfxSource.mute = !GM.instance.levelSoundToggle.isOn;
        instance.extraLife.mute = !GM.instance.levelSoundToggle.isOn;
        instance.normalBall.mute = !GM.instance.levelSoundToggle.isOn;
        instance.emptyBall.mute = !GM.instance.levelSoundToggle.isOn;
        instance.button.mute = !GM.instance.levelSoundToggle.isOn;
        instance.bonusSfx.mute = !GM.instance.levelSoundToggle.isOn;
        instance.specialBall.mute = !GM.instance.levelSoundToggle.isOn;
        FileHandler.settings.soundMute = !GM.instance.levelSoundToggle.isOn;
        FileHandler.writeSettings();
    }
    // FTUE Sound options dealing with toggle states.
    public void ftueSoundToggle()
    {
        // Reads the tutorial's toggle through TutorialManager.instance.
        instance.initialBackgroundMusic.mute = !TutorialManager.instance.soundToggle.isOn;
        instance.groovyBackgroundMusic.mute = !TutorialManager.instance.soundToggle.isOn;
        instance.sfxSource.mute = !TutorialManager.instance.soundToggle.isOn;
        instance.extraLife.mute = !TutorialManager.instance.soundToggle.isOn;
        instance.normalBall.mute = !TutorialManager.instance.soundToggle.isOn;
        instance.emptyBall.mute = !TutorialManager.instance.soundToggle.isOn;
        instance.button.mute = !TutorialManager.instance.soundToggle.isOn;
        instance.bonusSfx.mute = !TutorialManager.instance.soundToggle.isOn;
        instance.specialBall.mute = !TutorialManager.instance.soundToggle.isOn;
        FileHandler.settings.soundMute = !TutorialManager.instance.soundToggle.isOn;
        FileHandler.writeSettings();
    }
    // prep music for playing
    public void playInitialBGMusic()
    {
        // Lowers the groovy track's volume by 0.4; the initial track's volume is not touched.
        StartCoroutine(fadeMusic(false));
    }
    /// <summary>
    /// up=true raises the groovy volume and up=false lowers it. Twenty steps of 0.02 change it by
    /// 0.4 over about 0.6 seconds.
    /// </summary>
    IEnumerator fadeMusic(bool up)
    {
        // Volume changes are relative, so starting overlapping fades adds their steps together.
        for (int i = 0; i < 20; i++)
        {
            if (up)
            {
                groovyBackgroundMusic.volume += 0.02f;
            }
            else
            {
                groovyBackgroundMusic.volume -= 0.02f;
            }
            yield return new WaitForSeconds(.03f);
        }
    }
    public void playGroovyBGMusic()
    {
        // From the 0 set in Start this brings the groovy track to 0.4, matching the initial track.
        StartCoroutine(fadeMusic(true));
    }
    /// <summary>
    /// Starts both tracks together so the fades only change which one is audible while they stay in
    /// sync.
    /// </summary>
    public void playMusics()
    {
        initialBackgroundMusic.Play();
        groovyBackgroundMusic.Play();
    }
    public void playExtraLife()
    {
        extraLife.Play();
    }
    public void playNormal()
    {
        // Pitch is applied before the increment: the first eat plays at 1.0, the next at 1.1, the
        // third at 1.2, and so on.
        normalBall.pitch = eatPitch;
        normalBall.Play();
        eatPitch += 0.1f;
    }
    public void playEmpty()
    {
        emptyBall.pitch = eatPitch;
        emptyBall.Play();
        eatPitch += 0.1f;
    }
    public void playSpecial()     
    {
        specialBall.pitch = eatPitch;
        specialBall.Play();
        eatPitch += 0.1f;
    }
    /// <summary>
    /// Puts the shared pitch back to 1 so the next eat plays at normal pitch.
    /// </summary>
    public void resetBallPitches()
    {
        eatPitch = 1f;
    }
    public void playSpecialDeny()
    {
        // Swapping the clip on sfxSource stops any other clip that source was playing.
        sfxSource.clip = specialBallDenySound;
        sfxSource.Play();

    }
    public void playEmptyDeny()
    {
        sfxSource.clip = emptyBallDenySound;
        sfxSource.Play();
    }
    public void playButton()
    {
        button.Play();
    }
    public void playBonus()
    {
        bonusSfx.Play();
    }
    public void playTransition(Transitions choice)
    {
        // Also leaves sfxSource at 0.6 for the deny sounds played after it.
        sfxSource.volume = 0.6f;
        if (choice == Transitions.GameOver)
        {
            sfxSource.clip = gameOverSound;
        }
        else
        {
            sfxSource.clip = levelClearSound;
            // Only the level clear case stops the initial music; on game over both tracks keep
            // playing under the clip.
            initialBackgroundMusic.Stop();
        }
        sfxSource.Play();
    }
}

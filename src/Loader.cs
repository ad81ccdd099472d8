/*
 * Instantiates each manager prefab only when its matching static instance is still null, so
 * loading this scene again does not create duplicate managers.
 */
using UnityEngine;

public class Loader : MonoBehaviour
{
    public GameObject gameManager;
    public GameObject soundManager;
    public GameObject levelManager;
    public GameObject menuManager;
    public GameObject vfxManager;

    void Awake()
    {
        if (GM.instance == null)
        {
            Instantiate(gameManager);
            // Needs GM.instance to be set as the prefab is instantiated, and runs only when GM is
            // newly created.
            GM.instance.mainCamera = gameObject;
        }
        if (SoundManager.instance == null)
            Instantiate(soundManager);
        if (LevelManager.instance == null)
            Instantiate(levelManager);
        if (TutorialManager.instance == null)
            Instantiate(menuManager);
        if (VFXManager.instance == null)
            Instantiate(vfxManager);
    }
}

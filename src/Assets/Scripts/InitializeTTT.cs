using System.Collections.Generic;
using E7.Native;
using UnityEngine;

/// <summary>
/// The game's boot object: made in the first scene and kept across scenes. It starts the loading of the game
/// (GameLoad), plays the sounds, hands out the hero's sprites and runs the coroutines of static code.
/// </summary>
public class InitializeTTT : MonoBehaviour
{
    public static InitializeTTT Instance;

    /// <summary>
    /// The closeable window on top; when it changes, the menu redraws its hero.
    /// </summary>
    public static int currentCloseableId = 0;

    /// <summary>
    /// The canvases shown at the end of the last frame, with the frame each was shown in (ExtensionCloseable).
    /// </summary>
    public static Dictionary<Canvas, int> shownCanvases = new Dictionary<Canvas, int>();

    public AudioSource shieldSound;

    private const string climberSprites = "Textures/Players/Climber/";

    private void Awake()
    {
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);
        GameLoad.Load();
    }

    private void LateUpdate()
    {
        ExtensionCloseable.RememberShownWindows();
    }

    public static NativeAudioController PlaySound(string path)
    {
        if (!GameConstants.Settings.isSfxOn)
        {
            return null;
        }
        return new NativeAudioController();
    }

    public void PlayShieldSound()
    {
        if (GameConstants.Settings.isSfxOn && !shieldSound.isPlaying)
        {
            shieldSound.Play();
        }
    }

    public void StopShieldSound()
    {
        shieldSound.Stop();
    }

    public Sprite GetArmSpriteAttack(int index)
    {
        return Resources.Load<Sprite>(climberSprites + "arm_attack_" + index);
    }

    public Sprite GetArmSpriteIdle(int index)
    {
        return Resources.Load<Sprite>(climberSprites + "arm_idle_" + index);
    }

    public Sprite GetClimberBody(int index)
    {
        return Resources.Load<Sprite>(climberSprites + "body_" + index);
    }

    public Sprite GetFootprintSprite(int index)
    {
        return Resources.Load<Sprite>("Textures/Blood/Footprint/footprint_" + index);
    }

    public Sprite GetGamePlayersSprite(string name)
    {
        return Resources.Load<Sprite>("Textures/Players/" + name);
    }
}
